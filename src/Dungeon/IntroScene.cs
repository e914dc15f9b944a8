/*
 * Runs a timed intro: a join panel shows first, a skip button appears after m_minSeconds, then
 * after m_joinSeconds a scrolling story panel replaces the join panel. The story scrolls from top
 * to bottom over m_scrollTime seconds and then moves on to m_nextScene. Awake sets the panel
 * states and text, and Start records the start time and publishes s_instance, which Update waits
 * for. Both delays are measured from that one start time, and Update does nothing during interface
 * transitions. ButtonSkip is the exit for both the button and the finished scroll.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using QuareVia;

namespace Dungeon
{
	/*
	 * Intro Scene
	 * 
	 * display game intro
	 * 
	 */
	
	public class IntroScene : MonoBehaviour
	{
		[SerializeField, Header("UI")]
		private SceneModel		m_sceneModel = null;
		[SerializeField]
		private RectTransform	m_joinRect = null;
		[SerializeField]
		private RectTransform	m_storyRect = null;
		[SerializeField, TextArea(2, 5)]
		private string			m_storyText;
		[SerializeField]
		private Text			m_storyDisplay = null;
		[SerializeField]
		private Scrollbar		m_scrollBar = null;
		[SerializeField]
		private InputButton		m_skipButton = null;
		[SerializeField]
		private int				m_minSeconds;
		[SerializeField]
		private int				m_joinSeconds;
		[SerializeField]
		private float			m_scrollTime;
		[SerializeField]
		private string			m_nextScene;
		
		// Intro scene
		private static IntroScene	s_instance = null;
		
		// Member data
		DateTime	m_startupTime;
		bool		m_showSkip;
		bool		m_showStory;
		float		m_scrollValue;
		
		public static bool initialized
		{
			get { return s_instance != null; }
		}
		
		public static IntroScene instance
		{
			get { return s_instance; }
		}
		
		// MonoBehaviour

		void Awake()
		{
			m_sceneModel.Initialize(ShutdownHandler);
			
			m_joinRect.gameObject.SetActive(true);
			m_storyRect.gameObject.SetActive(false);
			m_storyDisplay.text = m_storyText;
			m_skipButton.gameObject.SetActive(false);
		}
		
		void Start()
		{
			m_startupTime = System.DateTime.Now;
			m_showStory   = false;
			s_instance    = this;
		}
		
		void Update()
		{
			if (!initialized || InterfaceStack.inTransition)
				return;
				
			// display skip
			if (!m_showSkip)
			{
				TimeSpan since = DateTime.Now - m_startupTime;
				if (	since.TotalSeconds >= m_minSeconds)
				{
					m_skipButton.gameObject.SetActive(true);
					m_showSkip = true;
					// Returning here means the story switch is checked no earlier than the next
					// frame, even when both delays are already met.
					return;
				}
			}
			
			// display story
			if (!m_showStory)
			{
				TimeSpan since = DateTime.Now - m_startupTime;
				if (since.TotalSeconds >= m_joinSeconds)
				{
					m_joinRect.gameObject.SetActive(false);
					m_storyRect.gameObject.SetActive(true);
					
					m_scrollBar.value = m_scrollValue = 1.0f;
					
					m_showStory = true;
				}
			}
			
			// scroll story
			else
			{
				// The bar drains at 1/m_scrollTime per second, so with m_scrollTime 20 the value
				// falls from 1.0 to 0 in 20 seconds whatever the frame rate.
				m_scrollValue -= Time.deltaTime / m_scrollTime;
				if (m_scrollValue <= 0.0f)
				{
					m_scrollValue = 0.0f;
					
					ButtonSkip();
				}
				
				m_scrollBar.value = m_scrollValue;
			}
		}
		
		// Button Handlers
		
		public void ButtonSkip()
		{
			Master.instance.StopTheme();
			InterfaceStack.ReplaceScene(m_nextScene);
		}
		
		// Delegate handlers
		
		private void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene)
		{
		}
	}
}
