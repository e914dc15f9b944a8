/*
 * Shows the logo, starts the theme and loads game saves, then moves on to m_nextScene once loading
 * has finished and at least m_minSeconds have passed since Start. Update starts the loading
 * coroutine on its first frame with s_instance set. The static initialized flag stays false until
 * that coroutine sets m_initialized a frame later.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using QuareVia;
using FunSound;

namespace Dungeon
{
	/*
	 * Logo Scene
	 * 
	 * display studio logo
	 * 
	 */
	
	public class LogoScene : MonoBehaviour
	{
		[SerializeField, Header("UI")]
		private SceneModel		m_sceneModel = null;
		[SerializeField]
		private Image			m_trialsLogo = null;
		[SerializeField]
		private int				m_minSeconds;
		[SerializeField]
		private string			m_nextScene;
		[SerializeField, Header("Audio")]
		private SoundClip		m_themeSound = null;
		
		// Logo scene
		private static LogoScene	s_instance = null;
		
		// Member data
		private bool		m_initializing = false;
		private bool		m_initialized = false;
		private DateTime	m_startupTime;
		
		public static bool initialized
		{
			get { return s_instance != null && s_instance.m_initialized; }
		}
		
		// MonoBehaviour

		void Awake()
		{
			m_sceneModel.Initialize(ShutdownHandler);
			
			m_trialsLogo.gameObject.SetActive(Master.instance.billingEnabled);
		}
		
		void Start()
		{
			m_initializing = false;
			m_initialized  = false;
			m_startupTime  = System.DateTime.Now;
			s_instance     = this;
			
			Master.instance.PlayTheme(m_themeSound);
		}
		
		void Update()
		{
			if (s_instance == null)
				return;
			
			if (!m_initializing)
			{
				m_initializing = true;
				// m_initializing guards this so the routine starts once; later frames fall through
				// to the readiness check.
				StartCoroutine("InitializationRoutine");
			}
			
			else if (initialized)
			{
				if (!InterfaceStack.inTransition && (System.DateTime.Now - m_startupTime).TotalSeconds >= m_minSeconds)
				{
					InterfaceStack.ReplaceScene(m_nextScene);
				}
			}
		}
		
		// Coroutines
		
		private IEnumerator InitializationRoutine()
		{
			// initialize Master save
			Master.instance.LoadGameSaves();
			
			// wait till after initialization
			yield return null;
			
			// Set only after the yield, so initialized turns true no sooner than the frame after
			// LoadGameSaves returns.
			m_initialized = true;
		}
		
		// Delegate handlers
		
		private void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene)
		{
		}
	}
}
