/*
 * Keeps the inspector list of tutorials behind a static instance that Awake sets only when the
 * list is non-empty. StartTutorial finds the first tutorial whose name matches exactly and hands
 * it to InterfaceStack. It returns false with a logged error when there is no instance, no name or
 * no match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuareVia
{
	public class TutorialDataModel : MonoBehaviour
	{
		[SerializeField]
		private List<TutorialData> m_tutorials;


		private static TutorialDataModel s_instance = null;


		public bool initialized { get { return s_instance != null; } }


		private void Awake()
		{
			if (m_tutorials.Count > 0)
			{
				s_instance = this;
			}
			else
			{
				Debug.LogError("TutorialDataModel list empty");
			}
		}

		public static bool StartTutorial(string tutorialName, TutorialModel.ExitHandler exitHandler = null)
		{
			if (s_instance == null)
			{
				Debug.LogError("TutorialDataModel uninitialized");
				return false;
			}

			if (string.IsNullOrEmpty(tutorialName))
			{
				Debug.LogError("TutorialDataModel tutorial name empty");
				return false;
			}

			foreach (TutorialData tutorial in s_instance.m_tutorials)
			{
				if (tutorialName == tutorial.name)
				{
					return InterfaceStack.StartTutorial(tutorial, exitHandler);
				}
			}

			Debug.LogError("TutorialDataModel tutorial missing: "+tutorialName);
			return false;
		}
	}
}
