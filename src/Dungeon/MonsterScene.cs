/*
 * Builds a scrollable folio of monsters from m_list and shows a 3D model and details for the
 * selected one. Start places the floor and rig at the world point under m_unknownObject, measures
 * row spacing, fills the list and selects the first monster. SetList sorts, labels and lays out
 * rows through a reusable pool of items. Selecting a row rebuilds the model under the rig and
 * fills the detail panel, withholding facts about rare monsters not yet seen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using QuareVia;
using FunSound;

namespace Dungeon
{
	/*
	 * MonsterScene
	 * 
	 * spells, monsters, treasures play-book
	 * 
	 */
	
	public class MonsterScene : MonoBehaviour
	{
		[SerializeField, Header("UI")]
		private Camera					m_menuCamera = null;
		[SerializeField]
		private SceneModel				m_sceneModel = null;
		[SerializeField]
		private SceneHeadingModel		m_headingModel = null;
		[SerializeField, Header("Items")]
		private RectTransform			m_itemContainer = null;
		[SerializeField]
		private Scrollbar				m_itemScrollbar = null;
		[SerializeField]
		private MonsterItemModel		m_itemPrefab;
		[SerializeField]
		private SlotDetailModel			m_detailModel;
		[SerializeField]
		private RectTransform			m_unknownObject;
		[SerializeField]
		private GameObject				m_floorObject;
		[SerializeField]
		private GameObject				m_rigObject;
		[SerializeField, Header("Lists")]
		private ScriptableObject 		m_list;
		[SerializeField, Header("Audio")]
		private SoundClip				m_themeSound = null;
		
		// Controls
		AnimationModel					m_animationModel = null;
		float							m_nextItemY;
		
		// dynamic levels
		private List<MonsterItemModel> 	m_monsterItems = new List<MonsterItemModel>();
		
		// MonoBehaviour
		
		void Awake()
		{
			m_sceneModel.Initialize(ShutdownHandler);
		}
		
		void Start()
		{
			// initialize heading
			m_headingModel.Initialize("Monster Encounter Folio");
			
			// adjust for menu camera
			Vector3		screenCross = m_unknownObject.position;
			Vector3		worldCross = m_menuCamera.ScreenToWorldPoint(screenCross);
			
			// The floor sits 50 units deeper than the rig, both on the same screen point, so the
			// model stands in front of it.
			worldCross.z = 50.0f;
			m_floorObject.transform.position = worldCross;
			
			worldCross.z = 0.0f;
			m_rigObject.transform.position = worldCross;
			
			// measure list item height
			RectTransform item = m_itemPrefab.GetComponent<RectTransform>();
			// Row spacing is the prefab height less 8, so rows overlap by 8; a 108 high prefab
			// gives 100 per row.
			m_nextItemY = item.rect.height - 8.0f;
			
			// set list to slots
			SetList(m_list as MonsterListInterface);
			
			// set theme
			Master.instance.PlayTheme(m_themeSound);
		}
		
		void Update()
		{
			if (InterfaceStack.inTransition)
				return;
		}
		
		// SceneModel handler delegate
		
		private void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene)
		{
			// turn off theme
			Master.instance.StopTheme();
		}
		
		// SLOTS LIST
		
		private void SetList(MonsterListInterface list)
		{
			// initialize
			MonsterInterface initial = null;
			int indexItem = 0;
			
			// create each list item
			if (list != null)
			{
				List<MonsterInterface>	monsters = list.GetListItems();
				MonsterList				masterList = Master.instance.monsterList; 
				
				// Orders by level ascending, then by name, so level 1 monsters come before level 2
				// and ties sort alphabetically; a null first item throws.
				monsters.Sort( (MonsterInterface itemA, MonsterInterface itemB) => 
								{
									if (itemA == null)
										throw new ArgumentNullException("slotA");
									
									if (itemA.data.level < itemB.data.level)
										return -1;
									if (itemA.data.level > itemB.data.level)
										return 1;
									
									return itemA.name.CompareTo(itemB.name);
								});
				
				// for each monster
				foreach (MonsterInterface monster in monsters)
				{
					// look up monster pool
					int pool = masterList.GetExperience(monster.data.level);
					
					// get or create list item
					MonsterItemModel	item = GetMonsterItem(indexItem);
					
					// seen in folio, enable label
					if (Master.instance.CheckFolioMonster(monster))
					{
						// Seen or common monsters get a visible label; a rare, unseen one is
						// listed with its label hidden. pool is the experience value for the
						// monster's level.
						item.RefreshLabel(BoolVisible.SHOW, monster, OnSlotSelect, "Seen", pool);
					}
					else if (!monster.scarce)
					{
						item.RefreshLabel(BoolVisible.SHOW, monster, OnSlotSelect, "Common", pool);
					}
					else
					{
						item.RefreshLabel(BoolVisible.HIDE, monster, OnSlotSelect, "Rare", pool);
					}
					
					// if first item, save to select
					if (initial == null)
						initial = monster;
					
					indexItem++;
				}
			}
			
			// record number of items
			SetListSize(indexItem);
			
			// select first slot
			OnSlotSelect(initial);
			
			// reset scrollbar to top
			m_itemScrollbar.value = 1.0f;
		}
		
		/// <summary>
		/// Rows are never destroyed: an index below the pool size reactivates an existing row,
		/// otherwise a new one is made at y = -index * spacing, so with spacing 100 row 3 sits at
		/// -300. Indices must arrive in order 0, 1, 2 and onward, as SetList gives them, for new
		/// rows to land at their index.
		/// </summary>
		private MonsterItemModel	GetMonsterItem(int index)
		{
			MonsterItemModel	item;
			
			// reuse pool item
			if (index < m_monsterItems.Count)
			{
				item = m_monsterItems[index];
				item.gameObject.SetActive(true);
			}
			
			// no pool item, create new
			else
			{
				item = Instantiate<MonsterItemModel>(m_itemPrefab);
				item.Initialize(m_itemContainer, index * -m_nextItemY);
				m_monsterItems.Add(item);
			}
			
			// record selected item
			return item;
		}
		
		private void SetListSize(int index)
		{
			// Container height is rows times spacing plus 8, so five rows at 100 give 508. Rows
			// from index onward stay pooled but hidden.
			m_itemContainer.sizeDelta = new Vector2(0.0f, index * m_nextItemY + 8.0f);
			
			// disable unused slots
			for ( ; index < m_monsterItems.Count; index++)
			{
				m_monsterItems[index].gameObject.SetActive(false);
			}
		}

		// handle new item selection
		private void OnSlotSelect(MonsterInterface monster)
		{
			// SKIP means clicking the already outlined row does nothing.
			DoSlotSelect(monster, BoolReset.SKIP);
		}
		
		private void DoSlotSelect(MonsterInterface monster, BoolReset reset)
		{
			// detect change monster selection
			bool changed = true;
			
			// enable selection and upgrade mode
			foreach (MonsterItemModel item in m_monsterItems)
			{
				// changed is false only when the matching row was already outlined; every other
				// row loses its outline.
				if (monster == item.monster)
				{
					if (!item.outlined)
					{
						item.SetOutline(true);
					}
					else
						changed = false;
				}
				else
				{
					item.SetOutline(false);
				}
			}
			
			// handle any changes
			if (monster != null && (changed || reset == BoolReset.RESET))
			{
				// destroy and old model
				if (m_animationModel != null)
				{
					// Destroyed at once so the old model is gone before the new one is placed
					// under the same rig.
					DestroyImmediate(m_animationModel.gameObject);
					m_animationModel = null;
				}
				
				// set art if any
				m_animationModel = monster.InstantiateModel();
				if (m_animationModel != null)
				{
					m_animationModel.transform.parent = m_rigObject.transform;
					m_animationModel.transform.localPosition = Vector3.zero;
					m_animationModel.transform.eulerAngles = Vector3.zero;
				
					m_animationModel.Initialize(monster.data.scale, monster.data.breadth, HandleAnimationEvent);
				}
				
				// check unknown monster
				MonsterFolioSave	save = Master.instance.GetFolioMonster(monster);
				// Full details show for common monsters or any with a folio save; only a rare
				// monster with no save gets the blacked-out model and the placeholder text.
				if (!monster.scarce || save != null)
				{
					m_unknownObject.gameObject.SetActive(false);
					m_detailModel.Initialize(monster, save);
				}
				
				// unknown scarce
				else
				{
					// blackout model
					if (m_animationModel != null)
					{
						m_animationModel.Blackout();
					}
					
					// handle unknown monster
					m_unknownObject.gameObject.SetActive(true);
					SlotDetail	detail = new SlotDetail("UNKNOWN NAME");
					
					detail.SetParagraph("No information", Color.white);
					
					m_detailModel.Initialize(detail.text);
				}
			}
		}
		
		// SlotControl delegate
		
		private void HandleAnimationEvent(String eventName)
		{
			// Events are matched by name; each branch is empty, so they cause no action here.
			if (eventName == "Step")
			{
			}
			else if (eventName == "AttackStart")
			{
			}
			else if (eventName == "AttackPeak")
			{
			}
			else if (eventName == "AttackEnd")
			{
			}
		}
	}
}
