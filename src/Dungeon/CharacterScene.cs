using UnityEngine;
using System.Collections.Generic;
using QuareVia;

namespace Dungeon
{
	/// <summary>
	/// Character creation scene. TitleScene hands it the empty save slot before pushing it. Accept
	/// creates and writes the save in that slot and replaces this scene with the save's map; the
	/// heading's exit pops back to the title.
	/// </summary>
	public class CharacterScene : MonoBehaviour
	{
		[Header("UI")]
		[SerializeField]
		private SceneModel m_sceneModel;
		[SerializeField]
		private SceneHeadingModel m_headingModel;
		[Header("Pickers")]
		[SerializeField]
		private CharacteristicListModel m_lineageList;
		[SerializeField]
		private CharacteristicListModel m_vocationList;
		[SerializeField]
		private CharacteristicListModel m_sexList;
		[SerializeField]
		private CharacteristicListModel m_handList;
		/// <summary>
		/// One entry a BipedModel.Sex and BipedModel.Hand value, in the enum's order, so a picker's
		/// selection is the value.
		/// </summary>
		[SerializeField]
		private CharacteristicData[] m_sexes;
		[SerializeField]
		private CharacteristicData[] m_hands;
		[Header("New character")]
		[SerializeField]
		private int m_startGold;
		private static int s_saveSlot;
		private List<LineageData> m_lineages;
		private List<VocationData> m_vocations;
		private string m_name;

		public static void SetSaveSlot(int saveSlot)
		{
			s_saveSlot = saveSlot;
		}

		private void Awake()
		{
			m_sceneModel.Initialize(ShutdownHandler);
		}

		private void Start()
		{
			m_headingModel.Initialize("New Character");

			m_lineages = LineageData.GetLineages(LineageData.Scope.PLAYER);
			m_vocations = VocationData.GetVocations();
			SetupList(m_lineageList, "Lineage", m_lineages.ConvertAll(lineage => lineage.characteristic));
			SetupList(m_vocationList, "Vocation", m_vocations.ConvertAll(vocation => vocation.characteristic));
			SetupList(m_sexList, "Sex", m_sexes);
			SetupList(m_handList, "Hand", m_hands);
		}

		/// <summary>
		/// The name field's end of edit. A name left empty is named by PlayerSave.Create.
		/// </summary>
		public void InputName(string name)
		{
			m_name = name;
		}

		public void ButtonAccept()
		{
			// A new character starts at level 0, before the academy, with the scene's starting gold.
			if (Master.instance.CreateGameSave(s_saveSlot, m_name, 0, m_lineages[m_lineageList.selection], m_vocations[m_vocationList.selection],
			                                   (BipedModel.Sex)m_sexList.selection, (BipedModel.Hand)m_handList.selection, m_startGold))
			{
				Master.instance.WriteGameSave();
				InterfaceStack.ReplaceScene(Master.instance.GetLastMapSave());
			}
		}

		private static void SetupList(CharacteristicListModel list, string heading, IEnumerable<CharacteristicData> items)
		{
			list.Initialize(heading, null);
			foreach (CharacteristicData item in items)
			{
				list.AddItem(item);
			}
		}

		private void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene)
		{
		}
	}
}
