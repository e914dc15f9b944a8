/*
 * Acts as the scene-spanning hub of the game. It holds inspector-assigned tuning values, sprites,
 * scene names and audio assets, and hands them out through read-only properties on a single static
 * instance. Start registers the instance, and the first Update after that launches a coroutine.
 * The coroutine connects billing and game services, then loads game data one step per frame and
 * sets the initialized flag last. Game saves live in a fixed array of slots, and one selected slot
 * index is what the player, map, dungeon and academy accessors all read through. Purchase and
 * connect requests each keep one pending handler, which platform callbacks or a timeout in Update
 * invoke once and then clear.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuareVia;
using FunSound;
using UnityEngine.Audio;
using UnityEngine.SocialPlatforms;

namespace Dungeon
{
	public class Master : MonoBehaviour
	{
		/// <summary>
		/// Handlers get SUCCESS or FAILURE, either before the requesting call returns or later from
		/// a platform callback.
		/// </summary>
		public delegate void PurchaseHandler(PurchaseResult result);
		public delegate void ConnectHandler(ConnectResult result);

		public enum PurchaseResult
		{
			SUCCESS,
			FAILURE
		}

		public enum ConnectResult
		{
			SUCCESS,
			FAILURE,
		}

		/// <summary>
		/// Selects the exposed mixer parameter that FadeVolume writes: UI goes to the master mixer,
		/// SOUND to the effect mixer and the other three keys to the music mixer.
		/// </summary>
		public enum Mixer
		{
			UI,
			SOUND,
			AMBIENT,
			COMBAT,
			THEME,
		}

		/// <summary>
		/// Selects which prefab CreateSource instantiates.
		/// </summary>
		public enum Effect
		{
			ATTACK,
			DUNGEON,
			STEP
		}

		/// <summary>
		/// Bounds every slot index check, so valid slots are 0 to 3 and m_gameSaves has this
		/// length.
		/// </summary>
		public const int SAVE_SLOT_COUNT = 4;

		/// <summary>
		/// Slot files are named with this prefix plus the slot number, so slot 2 is stored as
		/// save_2.txt under the persistent data path.
		/// </summary>
		private const string SAVE_FILE_PREFIX = "save_";

		/// <summary>
		/// Product id used both to buy the unlock and to read its price and purchase state once
		/// billing connects.
		/// </summary>
		private const string UNLOCK_APP_ID = "unlock_app";

		/// <summary>
		/// PlayerPrefs counter that gates the rating prompt. It starts at RATE_GAMES_INITAL when
		/// unset, UpdateDungeonSave lowers it by one while it is positive, and the prompt is due
		/// only when it reads exactly 0. REMIND resets it to RATE_GAMES_DELAY, while RATED and
		/// DECLINED set RATE_GAMES_STOP, which is neither positive nor 0, so the counter stays
		/// there.
		/// </summary>
		private const string RATE_GAMES_PREF_KEY = "RateGameDelay";
		private const int RATE_GAMES_INITAL = 5;
		private const int RATE_GAMES_DELAY = 20;
		private const int RATE_GAMES_STOP = -1;

		/// <summary>
		/// Added to Time.unscaledTime when a connect starts; Update fails a pending request with a
		/// handler once this much real time passes without a connect callback.
		/// </summary>
		private const float CONNECT_TIMEOUT_SECONDS = 15.0f;

		/// <summary>
		/// The connecting pair is shown while a services connect with a handler is pending; the
		/// initialization routine also chooses between the two pairs.
		/// </summary>
		[Header("Loading")]
		[SerializeField]
		private string m_connectingText;
		[SerializeField]
		private Color m_connectingColor;
		[SerializeField]
		private string m_loadingText;
		[SerializeField]
		private Color m_loadingColor;

		/// <summary>
		/// m_activeRange is exposed under the name showRange.
		/// </summary>
		[Header("Tuning")]
		[SerializeField]
		private int m_tuneDifficulty;
		[SerializeField]
		private int m_hitPointScale;
		[SerializeField]
		private int m_boostCostScale;
		[SerializeField]
		private int m_activeRange;

		[Header("Characters")]
		[SerializeField]
		private AspectInfo m_aspectHealth;
		/// <summary>
		/// Besides serving as data, the names of these two assets are used as file names for older
		/// saves that LoadGameSaves moves into slots 0 and 1.
		/// </summary>
		[SerializeField]
		private VocationData m_fighterData;
		[SerializeField]
		private VocationData m_wizardData;
		[SerializeField]
		private List<TraitTune> m_baseTunes;
		[SerializeField]
		private BipedModel m_playerModel;

		[Header("Inventory")]
		[SerializeField]
		private PotionData m_emptyPotion;
		[SerializeField]
		private TreasureData m_emptyTreasure;
		[SerializeField]
		private int m_academyPotions;

		[Header("Dungeons")]
		[SerializeField]
		private MonsterList m_monsterList;

		[Header("Sprites")]
		[SerializeField]
		private Sprite m_targetSprite;
		[SerializeField]
		private Sprite m_statBackSprite;
		[SerializeField]
		private Sprite m_statBarSprite;
		[SerializeField]
		private Sprite m_coinSprite;
		[SerializeField]
		private Sprite m_gemSprite;
		[SerializeField]
		private Sprite m_nestRatSprite;
		[SerializeField]
		private Sprite m_nestSpiderActiveSprite;
		[SerializeField]
		private Sprite m_nestSpiderInactiveSprite;
		[SerializeField]
		private Sprite m_mapStarOffSprite;
		[SerializeField]
		private Sprite m_mapStarOnSprite;

		/// <summary>
		/// Each AspectAnimation is initialized in Start and animated every frame in Update once
		/// initialization has finished; uiMaterial comes from the default entry.
		/// </summary>
		[Header("Aspects")]
		[SerializeField]
		private AspectAnimation m_defaultMaterial;
		[SerializeField]
		private AspectAnimation[] m_aspectMaterials;

		[Header("Scenes")]
		[SerializeField]
		private string m_settingScene;
		[SerializeField]
		private string m_storeScene;
		[SerializeField]
		private string m_gameScene;
		[SerializeField]
		private string m_academyMapScene;
		[SerializeField]
		private string m_defaultMapScene;
		/// <summary>
		/// Searched by GetDungeonDoors for the entry with the highest levelMin that is not above a
		/// requested level.
		/// </summary>
		[SerializeField]
		private List<DungeonDoors> m_dungeonDoorSprites;

		[Header("Audio")]
		[SerializeField]
		private SoundSource m_themeSource;
		[SerializeField]
		private SoundSource m_uiSource;
		[SerializeField]
		private AudioClip m_graduationTheme;
		[SerializeField]
		private AudioMixer m_masterMixer;
		[SerializeField]
		private AudioMixer m_effectMixer;
		[SerializeField]
		private AudioMixer m_musicMixer;
		[SerializeField]
		private SoundSource m_attackSourcePrefab;
		[SerializeField]
		private SoundSource m_dungeonSourcePrefab;
		[SerializeField]
		private SoundSource m_stepSourcePrefab;

		[Header("Prefabs")]
		[SerializeField]
		private GameObject m_hitPrefab;

		/// <summary>
		/// m_initializing makes Update start the initialization coroutine only once; m_initialized
		/// is set at the end of that coroutine and is what the static initialized property reports.
		/// </summary>
		private bool m_initializing;
		private bool m_initialized;

		/// <summary>
		/// Billing state, filled in by StartBillingConnect and OnBillingConnected and cleared by
		/// ForceBillingDisabled; m_purchaseHandler holds the single pending unlock request.
		/// </summary>
		private bool m_appUnlocked;
		private string m_appUnlockPrice = string.Empty;
		private bool m_billingEnabled;
		private bool m_billingDone;
		private PurchaseHandler m_purchaseHandler;

		/// <summary>
		/// m_connectHandler is the single pending connect request, and m_connectTimeout is the
		/// unscaled time at which Update gives up on it.
		/// </summary>
		private bool m_gameServicesEnabled;
		private ConnectHandler m_connectHandler;
		private float m_connectTimeout;

		/// <summary>
		/// Assigned at the end of Start; static accessors and Update treat null as not started.
		/// </summary>
		private static Master s_instance = null;
		/// <summary>
		/// One entry per slot, where null means nothing is loaded or created there. m_gameSaveSlot
		/// selects the active entry, and -1 means none, which makes every slot-based accessor see
		/// no save.
		/// </summary>
		private GameSave[] m_gameSaves = new GameSave[SAVE_SLOT_COUNT];
		private int m_gameSaveSlot = -1;
		/// <summary>
		/// Null until it is loaded from folio.txt or created by the first folio update.
		/// </summary>
		private FolioSave m_folioSave;

		public static bool initialized
		{
			get { return s_instance != null && s_instance.m_initialized; }
		}

		public static Master instance
		{
			get { return s_instance; }
		}

		public int tuneDifficulty
		{
			get { return m_tuneDifficulty; }
		}

		public int hitPointScale
		{
			get { return m_hitPointScale; }
		}

		public int boostCostScale
		{
			get { return m_boostCostScale; }
		}

		public int showRange
		{
			get { return m_activeRange; }
		}

		public AspectInfo aspectHealth
		{
			get { return m_aspectHealth; }
		}

		public IEnumerable<TraitTune> playerTunes
		{
			get { return m_baseTunes; }
		}

		public BipedModel playerModel
		{
			get { return m_playerModel; }
		}

		public PotionData emptyPotion
		{
			get { return m_emptyPotion; }
		}

		public TreasureData emptyTreasure
		{
			get { return m_emptyTreasure; }
		}

		public int academyPotions
		{
			get { return m_academyPotions; }
		}

		public MonsterList monsterList
		{
			get { return m_monsterList; }
		}

		public Sprite targetSprite
		{
			get { return m_targetSprite; }
		}

		public Sprite statBackSprite
		{
			get { return m_statBackSprite; }
		}

		public Sprite statBarSprite
		{
			get { return m_statBarSprite; }
		}

		public Sprite coinSprite
		{
			get { return m_coinSprite; }
		}

		public Sprite gemSprite
		{
			get { return m_gemSprite; }
		}

		public Sprite nestRatSprite
		{
			get { return m_nestRatSprite; }
		}

		public Sprite nestSpiderActiveSprite
		{
			get { return m_nestSpiderActiveSprite; }
		}

		public Sprite nestSpiderInactiveSprite
		{
			get { return m_nestSpiderInactiveSprite; }
		}

		public Sprite mapStarOffSprite
		{
			get { return m_mapStarOffSprite; }
		}

		public Sprite mapStarOnSprite
		{
			get { return m_mapStarOnSprite; }
		}

		public Material uiMaterial
		{
			get { return m_defaultMaterial.uiMaterial; }
		}

		public string settingScene
		{
			get { return m_settingScene; }
		}

		public string storeScene
		{
			get { return m_storeScene; }
		}

		public string gameScene
		{
			get { return m_gameScene; }
		}

		public AudioClip graduationTheme
		{
			get { return m_graduationTheme; }
		}

		public GameObject hitPrefab
		{
			get { return m_hitPrefab; }
		}

		public bool billingEnabled
		{
			get { return m_billingEnabled; }
		}

		/// <summary>
		/// True only after the billing callback has run and found a non-empty localized price for
		/// the unlock product.
		/// </summary>
		public bool billingReady
		{
			get { return m_billingDone && !string.IsNullOrEmpty(m_appUnlockPrice); }
		}

		/// <summary>
		/// With billing disabled the game treats the app as unlocked.
		/// </summary>
		public bool appUnlocked
		{
			get { return !m_billingEnabled || m_appUnlocked; }
		}

		public string appUnlockPrice
		{
			get { return m_appUnlockPrice; }
		}

		public bool gameServicesEnabled
		{
			get { return m_gameServicesEnabled; }
		}

		public bool gameServicesConnected
		{
			get { return (SA_Singleton<UM_GameServiceManager>.instance.ConnectionSate == UM_ConnectionState.CONNECTED); }
		}

		/// <summary>
		/// Reads the rate counter with the initial value as default, so on a fresh install this is
		/// false until five dungeon updates bring the counter from 5 to 0.
		/// </summary>
		public bool shouldShowNativeRating
		{
			get { return (PlayerPrefs.GetInt(RATE_GAMES_PREF_KEY, RATE_GAMES_INITAL) == 0); }
		}

		/// <summary>
		/// Keeps the object across scene loads, hides the cursor, hands PlayUi to the input layer
		/// and prepares the aspect materials. s_instance is assigned last, so the static accessors
		/// expose the instance only after the materials are prepared.
		/// </summary>
		private void Start()
		{
			DontDestroyOnLoad(this);

			Cursor.visible = false;

			m_initializing = false;
			m_initialized = false;

			InputBase.SetSoundPlayback(this.PlayUi);

			m_defaultMaterial.Initialze();
			for (int ii = 0; ii < m_aspectMaterials.Length; ++ii)
			{
				m_aspectMaterials[ii].Initialze();
			}

			s_instance = this;
		}

		private void Update()
		{
			if (s_instance == null)
			{
				return;
			}

			// Started once, on the first frame with an instance; the routine then runs over many
			// frames while m_initialized stays false.
			if (!m_initializing)
			{
				m_initializing = true;
				StartCoroutine("InitializationRoutine");
			}

			if (m_initialized)
			{
				// A connect request still pending past its deadline is closed through the
				// disconnect path, which hides the loading screen and reports FAILURE. Connects
				// made with a null handler are never timed out here.
				if (m_connectHandler != null && Time.unscaledTime >= m_connectTimeout)
				{
					Debug.Log("Services Connect success");
					this.OnServicesDisconnected();
				}

				for (int ii = 0; ii < m_aspectMaterials.Length; ++ii)
				{
					m_aspectMaterials[ii].Animate();
				}
			}
		}

		/// <summary>
		/// Maps linear volume to decibels as volume*100-80, so 0 gives -80, 0.8 gives 0 and 1 gives
		/// 20, then writes the result to the mixer parameter for that key.
		/// </summary>
		public void FadeVolume(Mixer key, float volume, float delay)
		{
			float decibels = (volume * 100.0f) - 80.0f;
			switch (key)
			{
				case Mixer.UI:
					m_masterMixer.SetFloat("uiVolume", decibels);
					break;
				case Mixer.SOUND:
					m_effectMixer.SetFloat("effectVolume", decibels);
					break;
				case Mixer.AMBIENT:
					m_musicMixer.SetFloat("ambientVolume", decibels);
					break;
				case Mixer.COMBAT:
					m_musicMixer.SetFloat("combatVolume", decibels);
					break;
				case Mixer.THEME:
					m_musicMixer.SetFloat("themeVolume", decibels);
					break;
				default:
					Debug.LogError("Invalid volume fade key: " + key);
					break;
			}
		}

		/// <summary>
		/// A count below 1 logs and returns an empty array rather than null; entries can still be
		/// null where CreateSource fails.
		/// </summary>
		public SoundSource[] CreateSources(GameObject parent, Effect effect, int count)
		{
			if (count < 1)
			{
				Debug.LogError("Invalid source effect array size: " + effect + "[" + count + "]");
				return new SoundSource[0];
			}

			SoundSource[] sources = new SoundSource[count];
			for (int ii = 0; ii < sources.Length; ++ii)
			{
				sources[ii] = this.CreateSource(parent, effect);
			}

			return sources;
		}

		/// <summary>
		/// Instantiates the prefab for the effect and parents it under the given object, so parent
		/// must be non-null. An unknown effect returns null without instantiating anything.
		/// </summary>
		public SoundSource CreateSource(GameObject parent, Effect effect)
		{
			SoundSource source;
			switch (effect)
			{
				case Effect.ATTACK:
					source = GameObject.Instantiate(m_attackSourcePrefab);
					break;
				case Effect.DUNGEON:
					source = GameObject.Instantiate(m_dungeonSourcePrefab);
					break;
				case Effect.STEP:
					source = GameObject.Instantiate(m_stepSourcePrefab);
					break;
				default:
					Debug.LogError("Invalid source effect: " + effect);
					return null;
			}

			if (source != null)
			{
				source.transform.SetParent(parent.transform);
			}
			else
			{
				Debug.LogError("Could not create source effect: " + effect);
			}

			return source;
		}

		/// <summary>
		/// Theme and UI playback each go through one inspector-assigned source.
		/// </summary>
		public void PlayTheme(AudioClip clip)
		{
			m_themeSource.Play(clip);
		}

		public void PlayTheme(SoundClip sound)
		{
			m_themeSource.Play(sound);
		}

		public void StopTheme()
		{
			m_themeSource.Stop();
		}

		public void PlayUi(AudioClip clip)
		{
			m_uiSource.Play(clip);
		}

		public void StopUi()
		{
			m_uiSource.Stop();
		}

		public void StopSounds()
		{
			SoundSource.StopAll();
		}

		/// <summary>
		/// Both door lookups pick the DungeonDoors entry for the level band through GetDungeonDoors
		/// and return one of its sprites.
		/// </summary>
		public Sprite GetDungeonOpenSprite(int levelMin)
		{
			DungeonDoors doors = this.GetDungeonDoors(levelMin);
			return doors.openSprite;
		}

		public Sprite GetDungeonClosedSprite(int levelMin)
		{
			DungeonDoors doors = this.GetDungeonDoors(levelMin);
			return doors.closedSprite;
		}

		/// <summary>
		/// Builds a new save in memory, passing the default map scene to GameSave.Create, and makes
		/// that slot current. Nothing is written to disk here, so WriteGameSave must follow. On an
		/// invalid slot or a failed create, the current slot is cleared to -1. An occupied slot is
		/// overwritten after logging.
		/// </summary>
		public bool CreateGameSave(int saveSlot, string name, int level, LineageData lineage, VocationData vocation, BipedModel.Sex sex, BipedModel.Hand hand, int gold)
		{
			if (saveSlot < 0 || saveSlot >= SAVE_SLOT_COUNT)
			{
				Debug.LogError("Create save slot invalid: " + saveSlot);
				m_gameSaveSlot = -1;
				return false;
			}

			GameSave save = GameSave.Create(name, level, lineage, vocation, sex, hand, gold, m_defaultMapScene);
			if (save == null)
			{
				m_gameSaveSlot = -1;
				return false;
			}
			if (m_gameSaves[saveSlot] != null)
			{
				Debug.LogError("Create save slot overwritten: " + saveSlot);
			}

			m_gameSaveSlot = saveSlot;
			m_gameSaves[m_gameSaveSlot] = save;
			return true;
		}

		/// <summary>
		/// Reloads every slot file, with null where a file is missing or unreadable. It then
		/// migrates older saves stored under the fighter and wizard data names: the fighter save
		/// goes to slot 0 and the wizard save to slot 1, only when that slot is empty, and is
		/// written to its slot file at once. The old file is deleted in either case, so an old save
		/// is dropped when its slot is already taken.
		/// </summary>
		public void LoadGameSaves()
		{
            for (int ii = 0; ii < SAVE_SLOT_COUNT; ++ii)
            {
                m_gameSaves[ii] = this.LoadSave(SAVE_FILE_PREFIX + ii);
            }

			GameSave fighter = this.LoadSave(m_fighterData.name);
			GameSave wizard = this.LoadSave(m_wizardData.name);
			if(fighter != null || wizard != null)
			{
				if (fighter != null)
				{
					if (m_gameSaves[0] == null)
					{
						m_gameSaves[0] = fighter;
						this.WriteGameSave(0);
					}
					else
					{
						Debug.LogError("Old fighter not replacing new save!");
					}
					this.DeleteSave(m_fighterData.name);
				}

				if (wizard != null)
				{
					if (m_gameSaves[1] == null)
					{
						m_gameSaves[1] = wizard;
						this.WriteGameSave(1);
					}
					else
					{
						Debug.LogError("Old wizard not replacing new save!");
					}
					this.DeleteSave(m_wizardData.name);
				}
			}
		}

		/// <summary>
		/// Returns the stored entry for any valid slot, which may be null, whatever slot is
		/// currently selected.
		/// </summary>
		public GameSave GetGameSave(int saveSlot)
		{
			if (saveSlot < 0 || saveSlot >= SAVE_SLOT_COUNT)
			{
				Debug.LogError("Get save slot invalid: " + saveSlot);
				return null;
			}

			return m_gameSaves[saveSlot];
		}

		/// <summary>
		/// Only selects the slot without checking that it holds a save, so later accessors may
		/// still find none.
		/// </summary>
		public bool SetGameSave(int saveSlot)
		{
			if(saveSlot < 0 || saveSlot >= SAVE_SLOT_COUNT)
			{
				Debug.LogError("Set save slot invalid: " + saveSlot);
				return false;
			}

			m_gameSaveSlot = saveSlot;
			return true;
		}

		/// <summary>
		/// The in-memory entry is cleared only when the slot file existed and was deleted, so a
		/// save that was created but never written stays in memory.
		/// </summary>
		public void DeleteGameSave(int saveSlot)
		{
			if (saveSlot < 0 || saveSlot >= SAVE_SLOT_COUNT)
			{
				Debug.LogError("Delete save slot invalid: " + saveSlot);
				return;
			}

			if(DeleteSave(SAVE_FILE_PREFIX + saveSlot))
			{
				m_gameSaves[saveSlot] = null;
			}
		}

		/// <summary>
		/// The player accessors below all read through the selected slot; with no slot selected or
		/// an empty slot they log and return null, the default name or false.
		/// </summary>
		public PlayerSave GetPlayerSave()
		{
			GameSave game = this.GetSlotGameSave();
			if(game != null)
			{
				if(game.player != null)
				{
					return game.player;
				}
			}

			Debug.LogError("Get player save missing");
			return null;
		}

		public void SetPlayerSave(PlayerSave player)
		{
			GameSave game = this.GetSlotGameSave();
			if(game != null && player != null)
			{
				game.player = player;
				return;
			}

			Debug.LogError("Set player save missing");
		}

		public string GetPlayerName()
		{
			GameSave game = this.GetSlotGameSave();
			if(game != null)
			{
				if(game.player != null)
				{
					return game.player.playerName;
				}
			}

			Debug.LogError("Get player name save missing");
			return PlayerSave.PLAYER_NAME_DEFAULT;
		}

		/// <summary>
		/// hasDiploma is always assigned: it comes from the save when one is selected and is false
		/// otherwise.
		/// </summary>
		public bool IsAcademySaveComplete(out bool hasDiploma)
		{
			GameSave game = this.GetSlotGameSave();
			if(game != null)
			{
				return game.IsAcademyComplete(out hasDiploma);
			}

			Debug.LogError("Academy complete save missing");
			hasDiploma = false;
			return false;
		}

		public void HandOutDiploma()
		{
			GameSave game = this.GetSlotGameSave();
			if(game != null)
			{
				game.HandOutDiploma();
			}
			else
			{
				Debug.LogError("Academy diploma save missing");
			}
		}

		/// <summary>
		/// Returns the academy map unless the app is unlocked and the selected save reports a
		/// complete academy with a diploma. Past that gate it returns the saved last map, falling
		/// back to the default map when the save is missing or has no map recorded.
		/// </summary>
		public string GetLastMapSave()
		{
			bool hasDiploma;
			if (!this.appUnlocked || !this.IsAcademySaveComplete(out hasDiploma) || !hasDiploma)
			{
				return m_academyMapScene;
			}

			GameSave game = this.GetSlotGameSave();
			if (game != null)
			{
				if (!string.IsNullOrEmpty(game.lastMap))
				{
					return game.lastMap;
				}
			}

			Debug.LogError("Get last map save missing");
			return m_defaultMapScene;
		}

		/// <summary>
		/// Rejects an empty or null map name and a call with no selected save; only memory changes
		/// until WriteGameSave runs.
		/// </summary>
		public void SetLastMapSave(string lastMap)
		{
			GameSave game = this.GetSlotGameSave();
			if(game != null && !string.IsNullOrEmpty(lastMap))
			{
				game.lastMap = lastMap;
			}
			else
			{
				Debug.LogError("Set last map save missing");
			}
		}

		/// <summary>
		/// Returns 0 stars when no save is selected.
		/// </summary>
		public int GetDungeonStars(string location)
		{
			GameSave game = this.GetSlotGameSave();
			if(game != null)
			{
				return game.GetDungeonStars(location);
			}

			Debug.LogError("Get dungeon save missing");
			return 0;
		}

		/// <summary>
		/// Records the stars under the player's vocation, then counts the rate prompt down by one.
		/// The countdown runs even when no save is selected and stops at 0, where
		/// shouldShowNativeRating becomes true; negative values are left alone.
		/// </summary>
		public void UpdateDungeonSave(string location, int stars)
		{
			GameSave game = this.GetSlotGameSave();
			if(game != null)
			{
				game.UpdateDungeonStars(game.player.vocation, location, stars);
			}
			else
			{
				Debug.LogError("Update dungeon save missing");
			}

			int delay = PlayerPrefs.GetInt(RATE_GAMES_PREF_KEY, RATE_GAMES_INITAL);
			if (delay > 0)
			{
				PlayerPrefs.SetInt(RATE_GAMES_PREF_KEY, (delay - 1));
			}
		}

		/// <summary>
		/// Writes the selected slot to its file, so a slot must first be selected through
		/// CreateGameSave or SetGameSave.
		/// </summary>
		public void WriteGameSave()
		{
			if(m_gameSaveSlot < 0 || m_gameSaveSlot >= SAVE_SLOT_COUNT)
			{
				Debug.LogError("Write save slot invalid: " + m_gameSaveSlot);
				return;
			}

			this.WriteGameSave(m_gameSaveSlot);
		}

		/// <summary>
		/// Deselects the slot without touching stored saves, so slot-based accessors then report
		/// missing data.
		/// </summary>
		public void ClearGameSave()
		{
			m_gameSaveSlot = -1;
		}

		/// <summary>
		/// Folio methods that record something create the folio on first use, while those that only
		/// read return false or null when none exists yet. Changes reach disk only through
		/// WriteFolioSave.
		/// </summary>
		public bool AddFolioPlunder(Plunder plunder)
		{
			if (m_folioSave == null)
			{
				m_folioSave = new FolioSave();
			}

			return m_folioSave.AddPlunder(plunder);
		}

		public bool CheckFolioPlunder(SlotInterface plunder)
		{
			if (m_folioSave != null)
			{
				return m_folioSave.CheckPlunder(plunder);
			}

			return false;
		}

		public bool UpdateFolioMonster(Player player, MonsterInterface monster, FolioSave.MonsterUpdate action)
		{
			if (m_folioSave == null)
			{
				m_folioSave = new FolioSave();
			}

			return m_folioSave.UpdateMonster(player, monster, action);
		}

		public MonsterFolioSave GetFolioMonster(MonsterInterface monster)
		{
			if (m_folioSave != null)
			{
				return m_folioSave.GetMonster(monster);
			}

			return null;
		}

		public bool CheckFolioMonster(MonsterInterface monster)
		{
			if (m_folioSave != null)
			{
				return m_folioSave.CheckMonster(monster);
			}

			return false;
		}

		public void UpdateFolioExperience(int experience)
		{
			if (m_folioSave == null)
			{
				m_folioSave = new FolioSave();
			}

			m_folioSave.UpdateExperience(experience);
		}

		public void IncrementFolioClears()
		{
			if (m_folioSave == null)
			{
				m_folioSave = new FolioSave();
			}

			m_folioSave.IncrementClears();
		}

		/// <summary>
		/// Serializes the folio as XML to folio.txt, the same file LoadFolio reads during
		/// initialization. Errors are logged and not rethrown; with no folio nothing is written.
		/// </summary>
		public void WriteFolioSave()
		{
			if (m_folioSave != null)
			{
				string savePath = Application.persistentDataPath + "/folio.txt";
				try
				{
					XmlDocument doc = new XmlDocument();
					doc.AppendChild(m_folioSave.GetXml(doc));
					doc.Save(savePath);
				}
				catch (Exception ex)
				{
					Debug.LogError("Serialize folio exception: " + ex.Message);
					Debug.LogException(ex);
				}
			}
		}

		/// <summary>
		/// Fails at once through the handler when billing is disabled or its connect callback has
		/// not run yet. Otherwise the handler is stored and the result callback subscribed before
		/// the purchase starts, and OnPurchaseUnlockResult reports the outcome later. A null
		/// handler only logs, with no callback.
		/// </summary>
		public void PurchaseUnlockApp(PurchaseHandler handler)
		{
			if (handler == null)
			{
				Debug.LogError("Purchase unlock handler missing");
				return;
			}

			if (!this.billingEnabled)
			{
				Debug.LogError("Purchase unavailable with billing diabled");
				handler.Invoke(PurchaseResult.FAILURE);
				return;
			}

			if (!m_billingDone)
			{
				Debug.LogError("Purchase unlock billing uninitialized");
				handler.Invoke(PurchaseResult.FAILURE);
				return;
			}

			Debug.LogError("Purchase unlock");
			m_purchaseHandler = handler;
			UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += this.OnPurchaseUnlockResult;
			SA_Singleton<UM_InAppPurchaseManager>.Instance.Purchase(UNLOCK_APP_ID);
		}

		/// <summary>
		/// Reports SUCCESS when billing is disabled, since appUnlocked is already true then, and
		/// FAILURE before billing has connected. After billing connects, no restore call is made;
		/// the purchase state read in OnBillingConnected is what counts.
		/// </summary>
		public void RestorePurchases(PurchaseHandler handler)
		{
			if (handler == null)
			{
				Debug.LogError("Restore purchases handler missing");
				return;
			}

			if (!this.billingEnabled)
			{
				Debug.LogError("Restore unavailable with billing diabled");
				handler.Invoke(PurchaseResult.SUCCESS);
				return;
			}

			if (!m_billingDone)
			{
				Debug.LogError("Restore purchases billing uninitialized");
				handler.Invoke(PurchaseResult.FAILURE);
				return;
			}

			/* HACK Assumes that being connected means a complete purchase was
			 * validated, and no other just-in-case restore step is required */
			Debug.Log("No restore purchases for platform");
			handler.Invoke(PurchaseResult.SUCCESS);
		}

		public void StartGameServiceConnection(ConnectHandler handler)
		{
			this.StartPlayerConnect(handler);
		}

		/// <summary>
		/// Passes null when no save is selected, which GameServicesUpdate logs before still
		/// submitting folio scores.
		/// </summary>
		public void UpdateGameServices()
		{
			this.GameServicesUpdate(this.GetSlotGameSave(), m_folioSave);
		}

		/// <summary>
		/// Opens the platform UI only when services are enabled and currently connected; otherwise
		/// it logs a warning, as ShowAchievements does.
		/// </summary>
		public void ShowLeaderboards()
		{
			if (this.gameServicesEnabled)
			{
				if (this.gameServicesConnected)
				{
					SA_Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardsUI();
				}
				else
				{
					Debug.LogWarning("Trying to show leaderboards while disconnected");
				}
			}
			else
			{
				Debug.LogWarning("Trying to show leaderboards while disabled");
			}
		}

		public void ShowAchievements()
		{
			if (this.gameServicesEnabled)
			{
				if (this.gameServicesConnected)
				{
					SA_Singleton<UM_GameServiceManager>.instance.ShowAchievementsUI();
				}
				else
				{
					Debug.LogWarning("Trying to show achievements while disconnected");
				}
			}
			else
			{
				Debug.LogWarning("Trying to show achievements while disabled");
			}
		}

		/// <summary>
		/// Shows the native rating dialog with the store link from GetRateUrl; OnNativeRateClose
		/// then updates the rate counter from the choice made.
		/// </summary>
		public void ShowNativeRating()
		{
			var dlg = new MobileNativeRateUs("Like this game?", "Please rate it to help support further updates!");

			dlg.SetAndroidAppUrl(GetRateUrl());

			dlg.OnComplete += OnNativeRateClose; // Use OnComplete property to trigger an event when dialog is closed

			// now show the pop-up
			dlg.Start();
		}

		/// <summary>
		/// Builds the store link from the id chosen by GetAppId, so the link changes with whether
		/// billing is enabled.
		/// </summary>
		public string GetRateUrl()
		{
			string url = string.Empty;
			string platform = "Unknown";

			url = "market://details?id=" + GetAppId();
			platform = "Google";

			if (string.IsNullOrEmpty(url))
			{
				Debug.LogError("Rate URL missing for platform: " + platform);
			}

			return url;
		}

		/// <summary>
		/// Starts the billing and services connects, with one frame after each, then shows the
		/// loading screen and runs each loading step in a fixed order, yielding after each so the
		/// work spreads across frames. The services connect here passes a null handler, so it shows
		/// no connecting screen, reports to no one and is never timed out by Update. m_initialized
		/// is set only after the last step, which unblocks the per-frame work in Update.
		/// </summary>
		private IEnumerator InitializationRoutine()
		{
			bool connecting = false;

			// HACK Don't assume multiple billing inits from SA won't conflict
			this.StartBillingConnect();

			// Pause for the billing connection to begin...
			connecting = true;
			yield return null;

			// HACK Don't assume multiple service connects from SA won't conflict
			this.StartPlayerConnect(null);

			// Pause for the services connection to begin...
			connecting = true;
			yield return null;

			if (!connecting)
			{
				QuareVia.InterfaceStack.ShowLoading(m_connectingText, m_connectingColor);
			}
			else
			{
				QuareVia.InterfaceStack.ShowLoading(m_loadingText, m_loadingColor);
			}

			SettingScene.InitializeSettings();
			yield return null;

			TraitInfo.LoadInfo();
			yield return null;

			LineageData.LoadData();
			yield return null;

			VocationData.LoadData();
			yield return null;

			SlotData.LoadData();
			yield return null;

			AspectResist.LoadResists();
			yield return null;

			SkillAssault.SetupFactory();
			yield return null;

			SkillAspect.SetupFactory();
			yield return null;

			SkillBoost.SetupFactory();
			yield return null;

			Armor.SetupFactory();
			yield return null;

			Boot.SetupFactory();
			yield return null;

			Helmet.SetupFactory();
			yield return null;

			Key.SetupFactory();
			yield return null;

			Potion.SetupFactory();
			yield return null;

			Primary.SetupFactory();
			yield return null;

			Ring.SetupFactory();
			yield return null;

			Scroll.SetupFactory();
			yield return null;

			Secondary.SetupFactory();
			yield return null;

			Shield.SetupFactory();
			yield return null;

			Treasure.SetupFactory();
			yield return null;

			Plunder.LoadAllData();
			yield return null;

			ContainerCache.ContainerPool.Initialize(16, 16);
			yield return null;

			SpriteCache.SpritePool.Initialize(32, 32);
			yield return null;

			// Leaves m_folioSave null when the file is missing or unreadable; the folio methods
			// then create one on demand.
			this.LoadFolio();
			yield return null;

			TutorialSave.LoadSaveFile();
			yield return null;

			m_initialized = true;
		}

		/// <summary>
		/// Single gate for all slot-based accessors: returns null for -1 or any out-of-range index,
		/// and otherwise the slot entry, which may itself be null.
		/// </summary>
		private GameSave GetSlotGameSave()
		{
			if (m_gameSaveSlot < 0 || m_gameSaveSlot >= SAVE_SLOT_COUNT)
			{
				return null;
			}

			return m_gameSaves[m_gameSaveSlot];
		}

		/// <summary>
		/// Reads persistentDataPath/saveName.txt and parses its first node as a GameSave. Returns
		/// null when the file is missing, the first node is not an element, parsing fails or
		/// reading throws; exceptions are logged, not rethrown.
		/// </summary>
		private GameSave LoadSave(string saveName)
		{
			string savePath = Application.persistentDataPath + "/" + saveName + ".txt";
			if (!QuareVia.FileHelper.FileExists(savePath))
			{
				Debug.Log("Deserialize save not found");
				return null;
			}

			GameSave game = null;
			try
			{
				XmlDocument doc = XmlHelper.OpenDocument(savePath);
				if (doc.FirstChild != null && doc.FirstChild is XmlElement)
				{
					game = GameSave.ParseXml(doc.FirstChild as XmlElement);
					if (game == null)
					{
						Debug.LogError("Deserialize save failed");
					}
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("Deserialize save exception: " + ex.Message);
				Debug.LogException(ex);
			}

			return game;
		}

		/// <summary>
		/// Expects a valid slot index, because callers pass 0, 1 or a slot already checked by the
		/// public WriteGameSave. An empty slot is logged and nothing is written.
		/// </summary>
		private void WriteGameSave(int saveSlot)
		{
			GameSave game = m_gameSaves[saveSlot];
			if(game != null)
			{
				string savePath = Application.persistentDataPath + "/" + SAVE_FILE_PREFIX + saveSlot + ".txt";
				try
				{
					XmlDocument doc = new XmlDocument();
					doc.AppendChild(game.GetXml(doc));
					doc.Save(savePath);
				}
				catch (Exception ex)
				{
					Debug.LogError("Serialize save exception: " + ex.Message);
					Debug.LogException(ex);
				}
			}
			else
			{
				Debug.LogError("Write save slot empty: " + saveSlot);
			}
		}

		/// <summary>
		/// Returns true only when the file existed and the delete was issued; DeleteGameSave relies
		/// on this to decide whether to clear memory.
		/// </summary>
		private bool DeleteSave(string saveName)
		{
			string savePath = Application.persistentDataPath + "/" + saveName + ".txt";
			if (!QuareVia.FileHelper.FileExists(savePath))
			{
				Debug.Log("Delete save not found: " + saveName);
				return false;
			}

			QuareVia.FileHelper.FileDelete(savePath);
			return true;
		}

		/// <summary>
		/// Follows the same read pattern as LoadSave but for folio.txt, assigning straight into
		/// m_folioSave; a missing file leaves the current folio as it is.
		/// </summary>
		private void LoadFolio()
		{
			string saveName = "folio";

			string savePath = Application.persistentDataPath + "/" + saveName + ".txt";
			if (!QuareVia.FileHelper.FileExists(savePath))
			{
				Debug.Log("Deserialize folio not found");
			}
			else
			{
				try
				{
					XmlDocument doc = XmlHelper.OpenDocument(savePath);
					if (doc.FirstChild != null && doc.FirstChild is XmlElement)
					{
						m_folioSave = FolioSave.ParseXml(doc.FirstChild as XmlElement);
						if (m_folioSave == null)
						{
							Debug.LogError("Deserialize folio failed");
						}
					}
				}
				catch (Exception ex)
				{
					Debug.LogError("Deserialize folio exception: " + ex.Message);
					Debug.LogException(ex);
				}
			}
		}

		/// <summary>
		/// Returns the entry with the greatest levelMin that does not exceed the requested level.
		/// With doors at 1, 5 and 10 and a request for 7, both 1 and 5 qualify, and 5 wins. When no
		/// entry qualifies, the result keeps its default value.
		/// </summary>
		private DungeonDoors GetDungeonDoors(int levelMin)
		{
			var result = default(DungeonDoors);
			foreach (var doors in m_dungeonDoorSprites)
			{
				if (levelMin >= doors.levelMin)
				{
					if (result == null || doors.levelMin > result.levelMin)
					{
						result = doors;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Resetting to the disabled state makes appUnlocked true and billingReady false.
		/// </summary>
		private void ForceBillingDisabled()
		{
			m_billingEnabled = false;
			m_appUnlockPrice = string.Empty;
			m_appUnlocked = false;
			m_billingDone = false;
		}

		/// <summary>
		/// Clears the unlock state and price before subscribing, so billingReady stays false and
		/// the app stays locked until OnBillingConnected runs. Marking billing enabled here also
		/// changes which id GetAppId returns.
		/// </summary>
		private void StartBillingConnect()
		{
			m_billingEnabled = true;
			m_appUnlockPrice = string.Empty;
			m_appUnlocked = false;
			m_billingDone = false;

			Debug.Log("Initialize billing");
			UM_InAppPurchaseManager.OnBillingConnectFinishedAction += this.OnBillingConnected;
			SA_Singleton<UM_InAppPurchaseManager>.Instance.Init();
		}

		/// <summary>
		/// One-shot callback that unsubscribes itself first. A failed connect is only logged: the
		/// price and purchase state are still queried and m_billingDone is set, so purchase calls
		/// get past the uninitialized check either way.
		/// </summary>
		private void OnBillingConnected(UM_BillingConnectionResult result)
		{
			UM_InAppPurchaseManager.OnBillingConnectFinishedAction -= this.OnBillingConnected;

			if (!result.isSuccess)
			{
				Debug.Log("Billing intialization FAILED: " + result.message);
			}

			UM_InAppProduct product = SA_Singleton<UM_InAppPurchaseManager>.instance.GetProductById(UNLOCK_APP_ID);
			if (product != null)
			{
				m_appUnlockPrice = product.LocalizedPrice;
			}

			m_appUnlocked = SA_Singleton<UM_InAppPurchaseManager>.instance.IsProductPurchased(UNLOCK_APP_ID);
			m_billingDone = true;
		}

		/// <summary>
		/// Unsubscribes itself, so each PurchaseUnlockApp call gets one result. Success marks the
		/// app unlocked in memory, and the stored handler is invoked once and then cleared.
		/// </summary>
		private void OnPurchaseUnlockResult(UM_PurchaseResult result)
		{
			UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= this.OnPurchaseUnlockResult;

			PurchaseResult purchaseResult = PurchaseResult.FAILURE;

			if (result.isSuccess)
			{
				m_appUnlocked = true;
				purchaseResult = PurchaseResult.SUCCESS;
			}
			else
			{
				Debug.Log("Unlock purchase FAILED: " + result.ResponceCode);
			}

			if(m_purchaseHandler != null)
			{
				m_purchaseHandler.Invoke(purchaseResult);
				m_purchaseHandler = null;
			}
			else
			{
				Debug.LogError("Unlock purchase result handler missing: " + result.ResponceCode);
			}
		}

		private void ForcePlayerConnectDisabled()
		{
			m_gameServicesEnabled = false;
		}

		/// <summary>
		/// Sums all academy and dungeon stars and unlocks each star achievement whose threshold is
		/// reached, so 100 stars unlocks the 45 and 90 achievements. Level achievements work the
		/// same way, with the level 10 one chosen by an exact vocation string, so any other
		/// vocation gets none at level 10. Folio totals go out as two leaderboard scores. Nothing
		/// is sent unless services are enabled and connected.
		/// </summary>
		private void GameServicesUpdate(GameSave gameSave, FolioSave folioSave)
		{
			if (!this.gameServicesEnabled)
			{
				Debug.LogWarning("Game services update disabled");
				return;
			}

			if (SA_Singleton<UM_GameServiceManager>.instance.ConnectionSate != UM_ConnectionState.CONNECTED)
			{
				Debug.LogWarning("Game services update disconnected");
				return;
			}

			if (gameSave != null)
			{
				int stars = 0;
				for (int ii = 0; ii < gameSave.academy.Length; ++ii)
				{
					stars += gameSave.academy[ii];
				}
				foreach (var dungeon in gameSave.dungeons)
				{
					stars += dungeon.stars;
				}
				if (stars >= 45)
				{
					SA_Singleton<UM_GameServiceManager>.instance.UnlockAchievement("45_stars");
				}
				if (stars >= 90)
				{
					SA_Singleton<UM_GameServiceManager>.instance.UnlockAchievement("90_stars");
				}
				if (stars >= 135)
				{
					SA_Singleton<UM_GameServiceManager>.instance.UnlockAchievement("135_stars");
				}

				int level = gameSave.player.CalculateLevel();
				if (level >= 1)
				{
					SA_Singleton<UM_GameServiceManager>.instance.UnlockAchievement("level_1");
				}
				if (level >= 4)
				{
					SA_Singleton<UM_GameServiceManager>.instance.UnlockAchievement("level_4");
				}
				if (level >= 7)
				{
					SA_Singleton<UM_GameServiceManager>.instance.UnlockAchievement("level_7");
				}
				if (level >= 10)
				{
					if (gameSave.player.vocation == "Fighter")
					{
						SA_Singleton<UM_GameServiceManager>.instance.UnlockAchievement("level_10_fighter");
					}
					else if (gameSave.player.vocation == "Ranger")
					{
						SA_Singleton<UM_GameServiceManager>.instance.UnlockAchievement("level_10_ranger");
					}
					else if (gameSave.player.vocation == "Wizard")
					{
						SA_Singleton<UM_GameServiceManager>.instance.UnlockAchievement("level_10_wizard");
					}
				}

				if (gameSave.graduated)
				{
					SA_Singleton<UM_GameServiceManager>.instance.UnlockAchievement("graduation");
				}
			}
			else
			{
				Debug.LogWarning("Game services update save missing");
			}

			if (folioSave != null)
			{
				SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore("overall_experience", folioSave.overallExperience);
				SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore("dungeons_cleared", folioSave.overallClears);
			}
			else
			{
				Debug.LogWarning("Game services update folio missing");
			}
		}

		/// <summary>
		/// On Android, reads the API level from the text after API- up to the next space, so a
		/// following space is required. An API-21 entry parses as 21, which is below 22, so
		/// services are disabled and the handler gets FAILURE. If the level can't be found or
		/// parsed, the connect goes ahead. Callbacks are subscribed by a call that finds services
		/// not yet enabled. If already connected, the handler succeeds at once; otherwise it is
		/// stored with a deadline, the connecting screen shows when there is a handler, and Connect
		/// is requested.
		/// </summary>
		private void StartPlayerConnect(ConnectHandler handler)
		{
			// HACK: Workaround for UM not filtering Android 5.0 correctly
			string os = SystemInfo.operatingSystem;
			if (os.StartsWith("Android OS ") && os.Contains("API-"))
			{
				int start = os.IndexOf("API-");
				int stop = os.IndexOf(' ', start + 4);
				if (stop > start + 4)
				{
					string text = os.Substring((start + 4), (stop - (start + 4)));

					int api;
					if (Int32.TryParse(text, out api))
					{
						if (api < 22)
						{
							Debug.LogWarning("Android API " + api + " < 22 disables game services: " + os);
							this.ForcePlayerConnectDisabled();
							if (handler != null)
							{
								handler.Invoke(ConnectResult.FAILURE);
							}
							return;
						}
						Debug.Log("Android API " + api + " >= 22 enables game services: " + os);
					}
					else
					{
						Debug.LogError("Can't parse Android API for game services: " + os);
					}
				}
				else
				{
					Debug.LogError("Can't determine Android API for game services: " + os);
				}
			}
			else
			{
				Debug.LogError("Can't find Android API for game services: " + os);
			}

			Debug.Log("Initialize services connection");
			if (!m_gameServicesEnabled)
			{
				m_gameServicesEnabled = true;
				Debug.Log("Initialize services callbacks");
				UM_GameServiceManager.OnPlayerConnected += this.OnServicesConnected;
				UM_GameServiceManager.OnPlayerDisconnected += this.OnServicesDisconnected;
				UM_GameServiceManager.ActionScoreSubmitted += this.OnScoreSubmitted;
			}

			if (SA_Singleton<UM_GameServiceManager>.instance.ConnectionSate == UM_ConnectionState.CONNECTED)
			{
				Debug.Log("Initialize services already connected");
				if (handler != null)
				{
					handler.Invoke(ConnectResult.SUCCESS);
				}
				return;
			}

			m_connectHandler = handler;
			m_connectTimeout = Time.unscaledTime + CONNECT_TIMEOUT_SECONDS;
			if (m_connectHandler != null)
			{
				Debug.LogWarning("Initialize services loading");
				QuareVia.InterfaceStack.ShowLoading(m_connectingText, m_connectingColor);
			}
			SA_Singleton<UM_GameServiceManager>.instance.Connect();
		}

		/// <summary>
		/// Completes a pending connect request with SUCCESS and hides the connecting screen; with
		/// no pending request it only logs.
		/// </summary>
		private void OnServicesConnected()
		{
			Debug.Log("Services Connected");
			if (m_connectHandler != null)
			{
				Debug.Log("Services Connect success");
				QuareVia.InterfaceStack.HideLoading();
				m_connectHandler.Invoke(ConnectResult.SUCCESS);
				m_connectHandler = null;
			}
		}

		/// <summary>
		/// Also reached from Update when a request times out. The pending request is completed with
		/// FAILURE and cleared, so a late connect callback finds no handler.
		/// </summary>
		private void OnServicesDisconnected()
		{
			Debug.Log("Services Disconnected");
			if (m_connectHandler != null)
			{
				Debug.Log("Services Connect failed");
				QuareVia.InterfaceStack.HideLoading();
				m_connectHandler.Invoke(ConnectResult.FAILURE);
				m_connectHandler = null;
			}
		}

		/// <summary>
		/// Failures are only logged; nothing is retried.
		/// </summary>
		private void OnScoreSubmitted(UM_LeaderboardResult result)
		{
			if (!result.IsSucceeded)
			{
				Debug.LogError("Score submission failed: " + result.Error.Code + " / " + result.Error.Description);
			}
		}
		
		/// <summary>
		/// Picks between two application ids by whether billing is enabled, reading through the
		/// static instance rather than this; the result feeds the store link built in GetRateUrl.
		/// </summary>
		private string GetAppId()
		{
			string appId = string.Empty;
			string platform = "Unknown";

			if (instance.billingEnabled)
			{
				appId = "com.example.academytrial";
			}
			else
			{
				appId = "com.example.academy";
			}

			platform = "Google";

			if (string.IsNullOrEmpty(appId))
			{
				Debug.LogError("App ID missing for platform: " + platform);
			}

			return appId;
		}

		/// <summary>
		/// RATED and DECLINED park the counter at -1 so the prompt is no longer due; REMIND sets it
		/// to 20, so twenty more dungeon updates bring it back to 0. Any other result leaves the
		/// counter unchanged.
		/// </summary>
		private void OnNativeRateClose(MNDialogResult result)
		{
			switch (result) {
				case MNDialogResult.RATED:
					Debug.Log ("Rate Option picked");
					PlayerPrefs.SetInt (RATE_GAMES_PREF_KEY, RATE_GAMES_STOP);
					break;
				case MNDialogResult.REMIND:
					Debug.Log ("Remind Option picked");
					PlayerPrefs.SetInt(RATE_GAMES_PREF_KEY, RATE_GAMES_DELAY);
					break;
				case MNDialogResult.DECLINED:
					Debug.Log ("Declined Option picked");
					PlayerPrefs.SetInt(RATE_GAMES_PREF_KEY, RATE_GAMES_STOP);
					break;
			}
		}
	}
}
