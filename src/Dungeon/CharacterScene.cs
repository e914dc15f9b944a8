using UnityEngine;

namespace Dungeon
{
	/// <summary>
	/// Character creation scene. TitleScene hands it the empty save slot before pushing it.
	/// </summary>
	public class CharacterScene : MonoBehaviour
	{
		private static int s_saveSlot;

		public static void SetSaveSlot(int saveSlot)
		{
			s_saveSlot = saveSlot;
		}
	}
}
