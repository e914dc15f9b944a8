/*
 * Exposes four tutorial strings, set in the inspector, as read-only properties for other code to
 * read.
 */
using UnityEngine;

namespace Dungeon
{
	public class MapTutorialData : MonoBehaviour 
	{
		[SerializeField] string m_firstDungeonTutorial = null;
		[SerializeField] string m_randomDungeonTutorial = null;
		[SerializeField] string m_graduationTutorial = null;
		[SerializeField] string m_toAcademyTutorial = null;

		public string firstDungeonTutorial { get { return m_firstDungeonTutorial; } }
		public string randomDungeonTutorial { get { return m_randomDungeonTutorial; } }
		public string graduationTutorial { get { return m_graduationTutorial; } }
		public string toAcademyTutorial { get { return m_toAcademyTutorial; } }
	}
}
