using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using QuareVia;

namespace Dungeon
{
	/*
	 * Map Scene
	 * 
	 * present map of available actions, load dungeons
	 * 
	 */
	
	public class MapScene : MonoBehaviour
	{
		[SerializeField, Header("UI")]
		private SceneModel				m_sceneModel = null;
		[SerializeField]
		private Text					m_playerName = null;
		[SerializeField]
		private Text					m_tipText = null;
		[SerializeField]
		private List<NavigateModel>		m_navigates;
		[SerializeField]
		private List<DungeonModel>		m_dungeons;
		[SerializeField, Header("Popups")]
		private GraduationModel			m_graduationModel = null;
		[SerializeField]
		private PopupOneModel			m_warningPopup;
		[SerializeField]
		private PopupWaitModel			m_waitingPopup;
		[SerializeField]
		private PopupTwoModel			m_connectPopup;
		[SerializeField, Header("Audio")]
		private AudioClip				m_themeClip = null;
		[SerializeField, Header("Tutorials")]
		private MapTutorialData			m_mapTutorials = null;
		
		// theme override for next use of this scene
		private static AudioClip	s_lastThemeClip = null;
		
		// for tracking connection prompt
		private static bool			s_gameServicesUpdated = false;
		private static bool			s_dismissedDisconnect = false;
		
		// tracking popup check
		private static bool			s_storeChecked = false;
		private static bool			s_tutorialsChecked = false;
		
        // MonoBehaviour

		void Awake()
		{
			m_sceneModel.Initialize(ShutdownHandler);
		}
		
		void Start()
		{
			// check for graduation popup
			AudioClip	theme = m_themeClip;
			bool		hasDiploma;
			bool		graduationSeen = Master.instance.IsAcademySaveComplete(out hasDiploma);
			// A finished academy save whose diploma is not yet handed out shows the graduation
			// popup, which later runs store checks through GraduatedHandler.
			if (graduationSeen && !hasDiploma)
			{
				m_graduationModel.Initialize(GraduatedHandler);
				InterfaceStack.PushPopup(m_graduationModel);
				theme = Master.instance.graduationTheme;
			}
			
			// set game save to map
			Master.instance.SetLastMapSave(SceneManager.GetActiveScene().name);
			// Written before the player lookup, so the map save is kept even if the scene pops
			// below.
			Master.instance.WriteGameSave();
			
			// find player
			PlayerSave save = Master.instance.GetPlayerSave();
			
			// pop player was erased
			if (save == null)
			{
				InterfaceStack.PopScene();
				return;
			}
			
			// disable unlocked dungeons without levels
			int playerLevel = save.CalculateLevel();
			
			// display name
			m_playerName.text = save.playerName;
			m_tipText.text = TipText.GetRandomTip();
			
			// set dungeon avaiablities, check locked warning
			bool warningSeen = false;
			foreach (DungeonModel dungeon in m_dungeons)
			{
				// warningSeen is passed by reference and shared across all dungeons, so each one
				// sees whether an earlier one already raised the locked warning.
				dungeon.Initialize(playerLevel, graduationSeen, OnLoadDungeon, ref warningSeen);
			}
			
			// set navigate buttons
			foreach (NavigateModel navigate in m_navigates)
			{
				navigate.Initialize(graduationSeen, OnLoadMap);
			}
			
			// start theme - only update theme if different clip or not overridden by start
			if (s_lastThemeClip == null || s_lastThemeClip != theme)
				Master.instance.PlayTheme(theme);
			
			// clear override local, for next landing player expectation
			s_lastThemeClip = null;
			
			// check for store warnings, run tutorial after handling warnings
			if (!graduationSeen || hasDiploma)
			{
				CheckStoreWarnings();
			}
			
			// attempt to connect to game services
			if (!s_gameServicesUpdated)
			{
				// Set before connecting so that only one prompt is shown until ShutdownHandler
				// clears the flag.
				s_gameServicesUpdated = true;
				if (Master.instance.gameServicesEnabled)
				{
					ConnectGameServices();
				}
			}
		}
		
		void Update()
		{
		}
		
		// BUTTONS
		
		public void ButtonStore()
		{
			InterfaceStack.PushScene(Master.instance.storeScene);
		}
		
		// Delegate handlers
		
		private void GraduatedHandler()
		{
			// retheam with normal theme
			Master.instance.PlayTheme(m_themeClip);
			
			// check for store warnings, run tutorial after warnings handled
			CheckStoreWarnings();
		}
		
		private void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene)
		{
			// clear slots used while in game
			if (mode == InterfaceStack.StackMode.POP)
			{
				GameScene.ClearGame();
			}
			
			// clear overridable detect when returning to map or loading dungeons
			if (mode == InterfaceStack.StackMode.POP || nextScene == Master.instance.settingScene || nextScene == Master.instance.gameScene)
			{
				s_tutorialsChecked = s_storeChecked = s_gameServicesUpdated = false;
			}
			
			// return map doesn't change theme
			if (mode == InterfaceStack.StackMode.POP || nextScene == Master.instance.settingScene || 
						nextScene == Master.instance.storeScene || nextScene == Master.instance.gameScene)
				Master.instance.StopTheme();
			else
				s_lastThemeClip = m_themeClip;
		}
		
		// handle store issues and optionally go to store
		
		private void CheckStoreWarnings()
		{
			// set if not checked this visit
			if (s_storeChecked)
			{
				CheckTutorials();
				return;
			}
			
			s_storeChecked = true;
			
			PopupModel.PopupHandler	handler1 = WarningCancelled;
			PopupModel.Close		pop1 = PopupModel.Close.YES;
			string heading = string.Empty;
			string text = string.Empty;
			
			int potionWarning = SettingScene.GetPotionWarning();
			int repairWarning = SettingScene.GetRepairWarning();
			bool hasMaximum, isEmpty, belowMinimum, aboveMaximum;
			
			if (StoreScene.CheckWarnings(out hasMaximum, potionWarning, out isEmpty, out belowMinimum, repairWarning, out aboveMaximum))
			{
				heading = "Warning!";
				if (hasMaximum)
				{
					heading = "Too Many Items!";
					text = "You have more than " + Inventory.SLOT_MAXIMUM + " of at least one item type. You must sell extras at the store.";
					
					// With no cancel handler and a close that stays open, the only way out of the
					// too-many-items popup is going to the store.
					handler1 = null;
					pop1 = PopupModel.Close.NO;
				}
				else if (belowMinimum || aboveMaximum)
				{
					// build text as order either or both clauses for flow
					string	fires = string.Empty;
					if (belowMinimum)
						fires += "minimum potion";
					if (aboveMaximum)
					{
						if (belowMinimum)
							fires += " and ";
						fires += "maximum degradation";
					}
					
					text = "You have exceeded your " + fires + " limit. Do you wish to go to the store?";
				}
				else if (isEmpty)
				{
					text = "You have zero potions. It is recommended you go to the store?";
				}
				else
					Debug.LogError("Warning triggered without potion or repair set");
			}
			
			// Heading is only set when a warning was found, so an empty heading means nothing to
			// show and tutorials start at once.
			if (!String.IsNullOrEmpty(heading) && !String.IsNullOrEmpty(text))
			{
				m_warningPopup.Initialize(heading, text, ButtonStore, Color.green, "Go To Store", PopupModel.Close.YES, handler1, pop1);
				InterfaceStack.PushPopup(m_warningPopup);
			}
			else
			{
				CheckTutorials();
			}
		}
		
		private void WarningCancelled()
		{
			// start any tutorials in deck
			CheckTutorials();
		}
		
		private void CheckTutorials()
		{
			// handle any tutorials
			if (!s_tutorialsChecked)
			{
				s_tutorialsChecked = true;
				if (m_mapTutorials != null && !InterfaceStack.tutorialDisabled && !InterfaceStack.tutorialInProgress)
				{
					// start first time tutorials
					bool	hasDiploma;
					bool	graduationSeen = Master.instance.IsAcademySaveComplete(out hasDiploma);
					
					if (!graduationSeen)
					{
						if (!String.IsNullOrEmpty(m_mapTutorials.firstDungeonTutorial) && 
										!TutorialSave.CheckCompleted(m_mapTutorials.firstDungeonTutorial))
						{
							TutorialDataModel.StartTutorial(m_mapTutorials.firstDungeonTutorial);
						}
						else if (!String.IsNullOrEmpty(m_mapTutorials.randomDungeonTutorial) && 
										!TutorialSave.CheckCompleted(m_mapTutorials.randomDungeonTutorial))
						{
							TutorialDataModel.StartTutorial(m_mapTutorials.randomDungeonTutorial);
						}
					}
					else if (!String.IsNullOrEmpty(m_mapTutorials.graduationTutorial) && 
										!TutorialSave.CheckCompleted(m_mapTutorials.graduationTutorial))
					{
						TutorialDataModel.StartTutorial(m_mapTutorials.graduationTutorial);
					}
				}
			}
			
			// Runs after the block above; tutorialInProgress keeps it from starting over a
			// tutorial begun just now.
			if (m_mapTutorials != null && !InterfaceStack.tutorialDisabled && !InterfaceStack.tutorialInProgress && 
				!String.IsNullOrEmpty(m_mapTutorials.toAcademyTutorial) && 
											!TutorialSave.CheckCompleted(m_mapTutorials.toAcademyTutorial))
			{
				TutorialDataModel.StartTutorial(m_mapTutorials.toAcademyTutorial);
			}
		}
		
		// Map and dungeon events
		
		private void OnLoadMap(string map)
		{
			if (!String.IsNullOrEmpty(map))
			{
				// Unlocked apps switch maps directly; otherwise the popup either offers purchase
				// or says billing is not ready.
				if (Master.instance.appUnlocked)
				{
					InterfaceStack.ReplaceScene(map);
				}
				else if (!Master.instance.billingReady)
				{
					// purchase not available
					m_warningPopup.Initialize("Unlock App", "Purchase of the full version unlock is currently unavailable. Please try again later.", 
										OnPopupClose, Color.green, "Continue", PopupModel.Close.YES, OnPopupClose, PopupModel.Close.YES);
					InterfaceStack.PushPopup(m_warningPopup);
				}
				else
				{
					// try offering purchase of product
					m_warningPopup.Initialize("Unlock App", "You must purchase a one time full version unlock for " + Master.instance.appUnlockPrice + " to continue your travels.", 
										OnPurchaseUnlock, Color.green, "Purchase", PopupModel.Close.YES, OnPopupClose, PopupModel.Close.YES);
					InterfaceStack.PushPopup(m_warningPopup);
				}
			}
		}
		
		private void OnPurchaseUnlock()
		{
			m_waitingPopup.Initialize("Purchasing the full version unlock, allowing travel beyond the academy map.", "Purchase in progress...");
			InterfaceStack.PushPopup(m_waitingPopup);
			
			Master.instance.PurchaseUnlockApp(OnPurchaseUnlockResult);
		}
		
		private void OnPurchaseUnlockResult(Master.PurchaseResult result)
		{
			// Removes the waiting popup before the result popup is pushed in its place.
			InterfaceStack.PopPopup();
			if (result == Master.PurchaseResult.SUCCESS)
			{
				m_warningPopup.Initialize("Unlock App", "You have unlocked the full version and may travel now.", 
										OnPopupClose, Color.green, "Continue", PopupModel.Close.YES, OnPopupClose, PopupModel.Close.YES);
			}
			else
			{
				m_warningPopup.Initialize("Unlock App", "Your purchase could not be completed. Please try again later.", 
										OnPopupClose, Color.red, "Continue", PopupModel.Close.YES, OnPopupClose, PopupModel.Close.YES);
			}
			InterfaceStack.PushPopup(m_warningPopup);
		}
		
		private void OnPopupClose()
		{
		}


		public delegate void LoadDungeon(DungeonData dungeon);

		private void OnLoadDungeon(int needLevel, DungeonData dungeon)
		{
			// level shorted, warn
			if (needLevel > 0)
			{
				m_warningPopup.Initialize("Need Level", "You must reach level " + needLevel + " before you can access this dungeon.\n\nMonsters and treasure are best suited to the level range appearing below each dungeon door.", 
										null, Color.green, "Continue", PopupModel.Close.YES, null, PopupModel.Close.YES);
				InterfaceStack.PushPopup(m_warningPopup);
			}
			// academy dungeon needs completion
			else if (needLevel == 0)
			{
				m_warningPopup.Initialize("Finish Lessons", "Complete prior dungeon lessons with at least one star to access this dungeon.\n\nFind the dungeon key and exit, saving progress, for a star.", 
										null, Color.green, "Continue", PopupModel.Close.YES, null, PopupModel.Close.YES);
				InterfaceStack.PushPopup(m_warningPopup);
			}
			else if (dungeon != null)
			{
				// save dungeon
				GameScene.SetDungeon(dungeon);
				
				// leave map
				InterfaceStack.PushScene(Master.instance.gameScene);
			}
			else
				Debug.LogError("Dungeon load data missing");
		}

		// GAME SERVICES
		
		private void ConnectGameServices()
		{
			// if already connected, no worries
			if (Master.instance.gameServicesConnected)
			{
				// An existing connection goes straight to updating achievements and leaderboards
				// with no prompt.
				ConnectResult(Master.ConnectResult.SUCCESS);
				return;
			}
			
			// if not connected and user dismissed, skip this time
			if (s_dismissedDisconnect)
			{
				Debug.LogWarning("Disconnect ignored due to user dismissal");
				return;
			}
			
			// check for subsequent popup
			m_connectPopup.Initialize("Disconnected!", "Do you wish to try connecting to update leaderboards and achievements?\nChoose Dismiss to ignore this warning this session.", ConnectAccepted, 
														Color.green, "Connect", PopupModel.Close.YES, ConnectDismissed, Color.red, 
														"Dismiss", PopupModel.Close.YES, ConnectCancelled, PopupModel.Close.YES);
			InterfaceStack.PushPopup(m_connectPopup);
		}
		
		private void ConnectAccepted()
		{
			Master.instance.StartGameServiceConnection(ConnectResult);
		}
		
		private void ConnectDismissed()
		{
			s_dismissedDisconnect = true;
		}
		
		private void ConnectResult(Master.ConnectResult result)
		{
			// if connected, update achievements and leaderboards
			if (result == Master.ConnectResult.SUCCESS)
			{
				Master.instance.UpdateGameServices();
			}
			// otherwise messge that we couldn't connect and to try subsequent times
			else
			{
				m_warningPopup.Initialize("Connect failed!", "A connection could not be made. Leaderboards and achievements updates will be tried again later.", 
											ConnectCancelled, Color.green, "OK", PopupModel.Close.YES, ConnectCancelled, PopupModel.Close.YES);
				InterfaceStack.PushPopup(m_warningPopup);
			}
		}

		private void ConnectCancelled()
		{
		}
	}
}
