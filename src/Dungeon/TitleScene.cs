using UnityEngine;
using UnityEngine.UI;
using QuareVia;
using FunSound;

// dungeon required using -
#if INTERFACE_ADVERTS
using FunAdvert;
#endif
// - dungeon required using

namespace Dungeon
{
	public class TitleScene : MonoBehaviour
	{
		public const string SAVE_ROOT = "Dungeon/Save/";
		[Header("UI")]
		[SerializeField]
		private SceneModel m_sceneModel;
		[SerializeField]
		private SaveModel[] m_saveModels;
		[SerializeField]
		private Text m_version;
		[SerializeField]
		private Image m_trialsLogo;
		[SerializeField]
		private InputButton m_trialsBuyInput;
		[SerializeField]
		private InputButton m_leaderboardsInput;
		[SerializeField]
		private InputButton m_achievementsInput;
		[Header("Popups")]
		[SerializeField]
		private PopupTwoModel m_warningPopup;
		[SerializeField]
		private PopupWaitModel m_waitingPopup;
		[SerializeField]
		private PopupOneModel m_connectPopup;
		[Header("Scenes")]
		[SerializeField]
		private string m_characterScene;
		[SerializeField]
		private string m_plunderScene;
		[SerializeField]
		private string m_monsterScene;
		[Header("Tutorials")]
		[SerializeField]
		private string m_newCharacterTutorial;
		[SerializeField]
		private string m_replayCharacterTutorial;
		[SerializeField]
		private string m_deleteCharacterTutorial;
		[SerializeField]
		private string m_gameServicesTutorial;
		[SerializeField]
		private string m_rateUsTutorial;
		[Header("Audio")]
		[SerializeField]
		private SoundClip m_themeSound;
		private static TitleScene s_instance;
		private int m_deleteSlot = -1;
		
		public static bool initialized
		{
			get
			{
				return (s_instance != null);
			}
		}
		
		private void Awake()
		{
			m_sceneModel.Initialize(ShutdownHandler);
			
			InterfaceStack.SetAppQuitHandler(AppQuitHandler);
			
			m_trialsLogo.gameObject.SetActive(Master.instance.billingEnabled);
			m_trialsBuyInput.gameObject.SetActive(Master.instance.billingEnabled && !Master.instance.appUnlocked);
			
			if (Master.instance.gameServicesEnabled)
			{
				m_leaderboardsInput.gameObject.SetActive(true);
				m_leaderboardsInput.targetInteractable = true;
				m_achievementsInput.gameObject.SetActive(true);
				m_achievementsInput.targetInteractable = true;
			}
			else
			{
				m_leaderboardsInput.gameObject.SetActive(false);
				m_achievementsInput.gameObject.SetActive(false);
			}
			
			// dungeon required code -
			Master.instance.GetRateUrl();
			// - dungeon required code
		}
		
		private void Start()
		{
			s_instance = this;
			
			m_version.text = "v1.1.0";
			
			Master.instance.PlayTheme(m_themeSound);
			Master.instance.ClearGameSave();
			
			bool graduated;
			int savesLoaded = RefreshGameSaves(out graduated);
			
			if (!InterfaceStack.tutorialDisabled && !InterfaceStack.tutorialInProgress)
			{
				if (savesLoaded < 1 && !TutorialSave.CheckCompleted(m_newCharacterTutorial))
				{
					TutorialDataModel.StartTutorial(m_newCharacterTutorial);
				}
				else if (Master.instance.shouldShowNativeRating)
				{
					Master.instance.ShowNativeRating();
				}
				else if (graduated && !TutorialSave.CheckCompleted(m_rateUsTutorial))
				{
					TutorialDataModel.StartTutorial(m_rateUsTutorial);
				}
				else if (InterfaceStack.lastSceneMode != InterfaceStack.StackMode.POP)
				{
					if (savesLoaded > 0 && !TutorialSave.CheckCompleted(m_replayCharacterTutorial))
					{
						TutorialDataModel.StartTutorial(m_replayCharacterTutorial);
					}
					else if (savesLoaded > 0 && !TutorialSave.CheckCompleted(m_deleteCharacterTutorial))
					{
						TutorialDataModel.StartTutorial(m_deleteCharacterTutorial);
					}
					else if (savesLoaded > 0 && Master.instance.gameServicesEnabled && !TutorialSave.CheckCompleted(m_gameServicesTutorial))
					{
						TutorialDataModel.StartTutorial(m_gameServicesTutorial);
					}
				}
			}
		}
		
		private void Update()
		{
			if (!initialized || InterfaceStack.inTransition)
			{
				return;
			}
		}
		
		public void ButtonUnlockApp()
		{
			UnlockApp();
		}
		
		// dungeon required function -
		public void ButtonPlunderFolio()
		{
			InterfaceStack.PushScene(m_plunderScene);
		}
		// - dungeon required function
		
		// dungeon required function -
		public void ButtonMonsterFolio()
		{
			InterfaceStack.PushScene(m_monsterScene);
		}
		// - dungeon required function
		
		public void ButtonRateApp()
		{
			string rateUrl = Master.instance.GetRateUrl();
			if (!string.IsNullOrEmpty(rateUrl))
			{
				Application.OpenURL(rateUrl);
			}
		}

		public void ButtonRenvaLor()
		{
			Application.OpenURL("http://studio.example");
		}

		public void ButtonLeaderboards()
		{
			if (Master.instance.gameServicesEnabled)
			{
				ConnectLeaderboards();
			}
		}
		
		public void ButtonAchievements()
		{
			if (Master.instance.gameServicesEnabled)
			{
				ConnectAchievements();
			}
		}
		
		private void UnlockApp()
		{
			if (!Master.instance.billingReady)
			{
				m_connectPopup.Initialize("Unlock App", "Purchase of the full version unlock is currently unavailable. Please try again later.", OnUnlockIgnored,
					                      Color.green, "Continue", PopupModel.Close.YES, OnUnlockIgnored, PopupModel.Close.YES);
				InterfaceStack.PushPopup(m_connectPopup);
			}
			else
			{
				m_warningPopup.Initialize("Unlock App", "Do you wish to purchase the " + Master.instance.appUnlockPrice + " one time full version unlock?", OnPurchaseUnlock,
					                      Color.green, "Purchase", PopupModel.Close.YES, OnUnlockIgnored, Color.red, "Cancel", PopupModel.Close.YES, OnUnlockIgnored, PopupModel.Close.YES);
				InterfaceStack.PushPopup(m_warningPopup);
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
			InterfaceStack.PopPopup();
			m_trialsBuyInput.gameObject.SetActive(Master.instance.billingEnabled && !Master.instance.appUnlocked);
			
			switch (result)
			{
			case Master.PurchaseResult.SUCCESS:
				m_connectPopup.Initialize("Unlock App", "You have unlocked the full version!", OnUnlockIgnored,
					                      Color.green, "Continue", PopupModel.Close.YES, OnUnlockIgnored, PopupModel.Close.YES);
				break;
			default:
				m_connectPopup.Initialize("Unlock App", "Your purchase could not be completed. Please try again later.", OnUnlockIgnored,
					                      Color.red, "Continue", PopupModel.Close.YES, OnUnlockIgnored, PopupModel.Close.YES);
				break;
			}
			
			InterfaceStack.PushPopup(m_connectPopup);
		}
		
		private void OnRestoreUnlock()
		{
			m_waitingPopup.Initialize("Restoring previous purchases.", "Restore in progress...");
			InterfaceStack.PushPopup(m_waitingPopup);
			
			Master.instance.RestorePurchases(OnRestoreUnlockResult);
		}
		
		private void OnRestoreUnlockResult(Master.PurchaseResult result)
		{
			InterfaceStack.PopPopup();
			m_trialsBuyInput.gameObject.SetActive(Master.instance.billingEnabled && !Master.instance.appUnlocked);
			
			switch (result)
			{
			case Master.PurchaseResult.SUCCESS:
				m_connectPopup.Initialize("Restore", "Purchase restore succeeded.", OnUnlockIgnored,
					                      Color.green, "Continue", PopupModel.Close.YES, OnUnlockIgnored, PopupModel.Close.YES);
				break;
			default:
				m_connectPopup.Initialize("Restore", "Purchase restore could not be completed. Please try again later.", OnUnlockIgnored,
					                      Color.red, "Continue", PopupModel.Close.YES, OnUnlockIgnored, PopupModel.Close.YES);
				break;
			}
			
			InterfaceStack.PushPopup(m_connectPopup);
		}
		
		private void OnUnlockIgnored()
		{
			// just dismiss the dialog
		}
		
		private int RefreshGameSaves(out bool graduated)
		{
			if (m_saveModels.Length != Master.SAVE_SLOT_COUNT)
			{
				Debug.LogError("Title scene and Master save count mismatch");
			}
			
			int loaded = 0;
			graduated = false;
			
			for (int i=0; i<m_saveModels.Length; i++)
			{
				GameSave gameSave = Master.instance.GetGameSave(i);
				if (gameSave != null)
				{
					loaded++;
					if (gameSave.graduated)
					{
						graduated = true;
					}
				}
				m_saveModels[i].Initialize(i, gameSave, SaveButtonHandler);
			}
			
			return loaded;
		}
		
		private void SaveButtonHandler(SaveModel.Button button, int saveSlot, GameSave gameSave)
		{
			if (button == SaveModel.Button.PLAY)
			{
				if (Master.instance.SetGameSave(saveSlot))
				{
					InterfaceStack.PushScene(Master.instance.GetLastMapSave());
				}
			}
			else if (button == SaveModel.Button.ACTION)
			{
				if (gameSave != null)
				{
					m_deleteSlot = saveSlot;
					m_warningPopup.Initialize("Delete Save!", "Do you wish to delete " + gameSave.player.playerName + " save progress?\n\nThis can not be recovered.", DeleteSaveAccepted,
					                          Color.red, "Delete", PopupModel.Close.YES, DeleteSaveCancelled, Color.green, "Cancel", PopupModel.Close.YES, null, PopupModel.Close.NO);
					InterfaceStack.PushPopup(m_warningPopup);
				}
				else
				{
					CharacterScene.SetSaveSlot(saveSlot);
					InterfaceStack.PushScene(m_characterScene);
				}
			}
			else
			{
				Debug.LogError("Save button action invalid: " + button);
			}
		}
		
		private void DeleteSaveAccepted()
		{
			Master.instance.DeleteGameSave(m_deleteSlot);
			m_deleteSlot = -1;
			
			bool graduated;
			RefreshGameSaves(out graduated);
		}
		
		private void DeleteSaveCancelled()
		{
			m_deleteSlot = -1;
		}
		
		private void ConnectLeaderboards()
		{
			if (Master.instance.gameServicesConnected)
			{
				ConnectResultLeaderboards(Master.ConnectResult.SUCCESS);
			}
			else
			{
				m_connectPopup.Initialize("Disconnected!", "Do you wish to try connecting in order to view leaderboards?", ConnectAcceptLeaderboards,
					                      Color.green, "Connect", PopupModel.Close.YES, ConnectCancelled, PopupModel.Close.YES);
				InterfaceStack.PushPopup(m_connectPopup);
			}
		}
		
		private void ConnectAchievements()
		{
			if (Master.instance.gameServicesConnected)
			{
				ConnectResultAchievements(Master.ConnectResult.SUCCESS);
			}
			else
			{
				m_connectPopup.Initialize("Disconnected!", "Do you wish to try connecting in order to view achievements?", ConnectAcceptAchievements,
					                      Color.green, "Connect", PopupModel.Close.YES, ConnectCancelled, PopupModel.Close.YES);
				InterfaceStack.PushPopup(m_connectPopup);
			}
		}
		
		private void ConnectCancelled()
		{
			// just dismiss the dialog
		}
		
		private void ConnectAcceptLeaderboards()
		{
			Master.instance.StartGameServiceConnection(ConnectResultLeaderboards);
		}
		
		private void ConnectResultLeaderboards(Master.ConnectResult result)
		{
			if (result == Master.ConnectResult.SUCCESS)
			{
				Master.instance.ShowLeaderboards();  // only show if we connected successfully
			}
			else
			{
				m_connectPopup.Initialize("Connect failed!", "A connection could not be made. Please try viewing leaderboards again later.", ConnectCancelled,
										  Color.green, "OK", PopupModel.Close.YES, ConnectCancelled, PopupModel.Close.YES);
				InterfaceStack.PushPopup(m_connectPopup);
			}
		}
		
		private void ConnectAcceptAchievements()
		{
			Master.instance.StartGameServiceConnection(ConnectResultAchievements);
		}
		
		private void ConnectResultAchievements(Master.ConnectResult result)
		{
			if (result == Master.ConnectResult.SUCCESS)
			{
				Master.instance.ShowAchievements();  // only show if we connected successfully
			}
			else
			{
				m_connectPopup.Initialize("Connect failed!", "A connection could not be made. Please try viewing achievements again later.", ConnectCancelled,
										  Color.green, "OK", PopupModel.Close.YES, ConnectCancelled, PopupModel.Close.YES);
				InterfaceStack.PushPopup(m_connectPopup);
			}
		}
		
		private void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene)
		{
			Master.instance.StopTheme();
		}
		
		private void AppQuitHandler()
		{
			Master.instance.StopSounds();
		}
	}
}
