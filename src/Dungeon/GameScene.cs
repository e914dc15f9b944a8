/*
 * Runs one dungeon level. Start copies the dungeon template that SetDungeon left in a static
 * field, loads it, and builds the minimap and a small pool of effect sound sources. The first
 * Update after that creates the player and fills the level. Later frames fade the overlays,
 * advance lights, drops, the player, other pieces and the map, and show queued popups only once
 * all of those report idle. Gameplay code reports events through the public methods, which set
 * flags (level-up, level-done check, broken item) that Update consumes later. Tutorials start only
 * when not disabled, not already running and not yet completed, and many pass CheckTargetTutorials
 * as the callback so another can follow.
 */
using UnityEngine;
using UnityEngine.UI;
using SpriteTile;
using QuareVia;
using FunSound;
using DraleLin;

namespace Dungeon
{
  public class GameScene : MonoBehaviour
  {
    /// <summary>
    /// GetSound maps each value to its serialized clip, so a new value also needs a case there or
    /// it is logged and null is returned.
    /// </summary>
    public enum Sounds
    {
      LEVEL_UP = 0,
      KEY_DROP = 1,
      KEY_PICKUP = 2,
      COIN_PICKUP = 3,
      ITEM_PICKUP = 4,
      POTION_DRINK = 5,
      POTION_PICKUP = 6,
      RING_PICKUP = 7,
      SCROLL_PICKUP = 8
    }

    /// <summary>
    /// Layer depths also serve as bit positions for the masks below; the collider depths 12 to 15
    /// still fit a 16-bit ushort, with VISIBLE at 1 &lt;&lt; 15 = 32768.
    /// </summary>
    public const int FLOOR_DEPTH = 0;
    public const int FURNITURE_DEPTH = 1;
    public const int ITEM_DEPTH = 2;
    public const int WALL_DEPTH = 3;
    public const int CEILING_DEPTH = 4;
    public const int STASH_COLLIDER_DEPTH = 12;
    public const int DOOR_COLLIDER_DEPTH = 13;
    public const int VISITED_COLLIDER_DEPTH = 14;
    public const int VISIBLE_COLLIDER_DEPTH = 15;

    public const ushort FLOOR_COLLIDER_MASK = 1 << FLOOR_DEPTH;
    public const ushort FURNITURE_COLLIDER_MASK = 1 << FURNITURE_DEPTH;
    public const ushort ITEM_COLLIDER_MASK = 1 << ITEM_DEPTH;
    public const ushort WALL_COLLIDER_MASK = 1 << WALL_DEPTH;
    public const ushort CEILING_COLLIDER_MASK = 1 << CEILING_DEPTH;
    public const ushort STASH_COLLIDER_MASK = 1 << STASH_COLLIDER_DEPTH;
    public const ushort DOOR_COLLIDER_MASK = 1 << DOOR_COLLIDER_DEPTH;
    public const ushort VISITED_COLLIDER_MASK = 1 << VISITED_COLLIDER_DEPTH;
    public const ushort VISIBLE_COLLIDER_MASK = 1 << VISIBLE_COLLIDER_DEPTH;
    /// <summary>
    /// ORs several layers so one test matches any of them: 8 | 2 | 4096 | 8192 = 12298.
    /// </summary>
    public const ushort MOVE_COLLIDER_MASK = WALL_COLLIDER_MASK | FURNITURE_COLLIDER_MASK | STASH_COLLIDER_MASK | DOOR_COLLIDER_MASK;

    public const uint FILLER_TILE = 4;

    static public Color MINIMAP_WALL_COLOR = new Color(0.75f, 0.75f, 0.75f, 1f);
    static public Color MINIMAP_FLOOR_COLOR = new Color(0.25f, 0.25f, 0.25f, 1f);
    static public Color MINIMAP_DOOR_COLOR = Color.green;
    static public Color MINIMAP_STASH_COLOR = Color.cyan;
    static public Color MINIMAP_DROP_COLOR = Color.yellow;

    /// <summary>
    /// Size of the effect source pool that PlaySound cycles through, so at most four effects
    /// overlap and a fifth reuses the first source.
    /// </summary>
    private const int SOUNDS_MAX = 4;

    [SerializeField]
    [Header("UI")]
    private Camera m_mapCamera;   
    [SerializeField]
    private QuareVia.SceneModel m_sceneModel;
    [SerializeField]
    private Image m_fadeInImage;
    [SerializeField]
    private float m_fadeDuration;
    [SerializeField]
    private Image m_damagedImage;
    [SerializeField]
    private MapModel m_mapModel;
    [SerializeField]
    private MenuModel m_menuModel;
    [SerializeField]
    private HudModel m_hudModel;
    [SerializeField]
    private Image m_hudMapImage;
    [SerializeField]
    [Header("Popups")]
    private GameSettingsModel m_settingsModel;
    [SerializeField]
    private MiniMapModel m_miniMapModel;
    [SerializeField]
    private SummaryModel m_summaryModel;
    [SerializeField]
    private ChooserModel m_chooserModel;
    [SerializeField]
    private LevelUpModel m_levelUpModel;
    [SerializeField]
    private PopupOneModel m_completeModel;
    [SerializeField]
    private DefeatModel m_defeatModel;
    [SerializeField]
    private PopupOneModel m_exitPopup;

    [SerializeField]
    [Header("Sprites")]
    private Sprite m_healIcon;
    [SerializeField]
    [Header("Effects")]
    private EffectAnim m_dropEffect;
    [SerializeField]
    private EffectAnim m_levelEffect;
    [SerializeField]
    [Header("Audio")]
    private SoundSource m_ambientSource;
    [SerializeField]
    private SoundSource m_combatSource;
    [SerializeField]
    private SoundClip m_ambientSound;
    [SerializeField]
    private SoundClip m_combatSound;
    [SerializeField]
    private SoundClip m_defeatSound;
    [SerializeField]
    private SoundClip m_levelUpSound;
    [SerializeField]
    private SoundClip m_keyDropSound;
    [SerializeField]
    private SoundClip m_keyPickupSound;
    [SerializeField]
    private SoundClip m_coinPickupSound;
    [SerializeField]
    private SoundClip m_itemPickupSound;
    [SerializeField]
    private SoundClip m_potionDrinkSound;
    [SerializeField]
    private SoundClip m_potionPickupSound;
    [SerializeField]
    private SoundClip m_ringPickupSound;
    [SerializeField]
    private SoundClip m_scrollPickupSound;

    [SerializeField]
    [Header("Tutorials")]
    private Transform m_tutorialDirection;
    [SerializeField]
    private string m_moveTutorial;
    [SerializeField]
    private string m_doorTutorial;
    [SerializeField]
    private string m_stashTutorial;
    [SerializeField]
    private string m_dropPlunderTutorial;
    [SerializeField]
    private string m_monsterPlunderTutorial;
    [SerializeField]
    private string m_monsterExperienceTutorial;
    [SerializeField]
    private string m_monsterTutorial;
    [SerializeField]
    private string m_manyTargetTutorial;
    [SerializeField]
    private string m_pickupTreasureTutorial;
    [SerializeField]
    private string m_pickupPotionTutorial;
    [SerializeField]
    private string m_pickupHelmetTutorial;
    [SerializeField]
    private string m_pickupArmorTutorial;
    [SerializeField]
    private string m_pickupBootTutorial;
    [SerializeField]
    private string m_pickupRingTutorial;
    [SerializeField]
    private string m_pickupScrollTutorial;
    [SerializeField]
    private string m_pickupPrimaryRightTutorial;
    [SerializeField]
    private string m_pickupPrimaryLeftTutorial;
    [SerializeField]
    private string m_pickupOffHandRightTutorial;
    [SerializeField]
    private string m_pickupOffHandLeftTutorial;
    [SerializeField]
    private string m_dropKeyTutorial;
    [SerializeField]
    private string m_pickupKeyTutorial;
    [SerializeField]
    private string m_miniMapTutorial;
    [SerializeField]
    private string m_summaryTutorial;
    [SerializeField]
    private string m_levelUpTutorial;
    [SerializeField]
    private string m_lowHealthTutorial;
    [SerializeField]
    private string m_ongoingTutorial;
    [SerializeField]
    private string m_defeatTutorial;

    [SerializeField]
    [Header("Scenes")]
    private string m_saveExit;

    /// <summary>
    /// Assigned only at the end of a successful Start, so levelInitialized stays false when Start
    /// pops the scene, and Update does nothing in that case.
    /// </summary>
    private static GameScene s_instance;
    /// <summary>
    /// Static so it outlives the scene change; SetDungeon fills it beforehand, Start works on an
    /// instantiated copy, and ClearGame empties it on shutdown.
    /// </summary>
    private static DungeonData s_dungeon = null;

    private DungeonData m_activeDungeon = null;
    private PlayerSave m_activeSave = null;
    private Player m_activePlayer = null;
    /// <summary>
    /// Runs from 1 down to 0 and is copied straight into the fade image alpha.
    /// </summary>
    private float m_fadeTime = 0f;
    /// <summary>
    /// ACTIVE only between EnablePlayerActions and the next move or action; RefreshAll hands it to
    /// the map model.
    /// </summary>
    private BoolActive m_actionInput = BoolActive.INACTIVE;
    private bool m_inCombat = false;
    /// <summary>
    /// The latest target, target count and attacker flag from RefreshTarget, reused by RefreshAll
    /// and CheckTargetTutorials.
    /// </summary>
    private Piece m_setupTarget = null;
    private int m_setupTargets = 0;
    private bool m_setupAttackers = false;
    /// <summary>
    /// The damage overlay alpha steps down from current toward end in Update.
    /// </summary>
    private float m_damagedCurrentAlpha = 0f;
    private float m_damagedEndAlpha = 0f;
    /// <summary>
    /// A broken item name held until Update can show its popup while no tutorial is running.
    /// </summary>
    private string m_degradedItem = null;
    private bool m_showLevelUp = false;
    private bool m_enableExit = false;
    private bool m_checkDone = false;
    private bool m_doneShown = false;
    private SoundSource[] m_soundSources = null;
    private int m_soundIndex = 0;

    public static bool levelInitialized
    {
      get
      { return s_instance != null; }
    }

    public static GameScene instance
    {
      get
      { return s_instance; }
    }

    public Vector3 cameraPos
    {
      get
      { return m_mapCamera.transform.position; }
    }

    public Player player
    {
      get
      { return m_activePlayer; }
    }

    public int zoomDistance
    {
      get
      { return m_mapModel.zoomDistance; }
    }

    public ChooserModel chooserModel
    {
      get
      { return m_chooserModel; }
    }

    public TileMiniMap miniMap
    {
      get
      { return m_miniMapModel.miniMap; }
    }

    public Int2 miniMapTransform
    {
      set
      {
        m_hudMapImage.rectTransform.localPosition = new Vector3(-value.x - 0.5f, -value.y - 0.5f, 0f);
        m_miniMapModel.miniMapTransform = value;
      }
    }

    public Sprite healIcon
    {
      get
      { return m_healIcon; }
    }

    public EffectAnim dropEffect
    {
      get
      { return m_dropEffect; }
    }

    public EffectAnim levelEffect
    {
      get
      { return m_levelEffect; }
    }

    public Transform tutorialDirection
    {
      get
      { return m_tutorialDirection; }
    }

    /// <summary>
    /// The fade image is switched on here so the level is covered before Start and the first Update
    /// run.
    /// </summary>
    void Awake()
    {
      m_sceneModel.Initialize(ShutdownHandler);
      m_fadeInImage.gameObject.SetActive(true);
    }

    private void Start()
    {
      Cursor.visible = false;
      m_mapModel.SetupCamera();
      m_menuModel.SetupMenu();
      InterfaceStack.SetPopupHandler(PopupEvent);
      InterfaceStack.SetTutorialHandler(TutorialStartEvent);

      // Without a dungeon both active fields stay null, and the check below leaves the scene.
      if (s_dungeon != null)
      {
        m_activeSave = Master.instance.GetPlayerSave();
        m_activeDungeon = DungeonData.Instantiate(s_dungeon);
      }

      if (m_activeSave == null || m_activeDungeon == null)
      {
        InterfaceStack.PopScene();
        return;
      }
      
      m_activeDungeon.LoadLevel(m_mapCamera);
      // The minimap is built from the loaded level, and the HUD image shares its sprite at one UI
      // unit per minimap pixel.
      m_miniMapModel.Initialize("Areas Visited", m_activeDungeon.loadedStack);
      TileMiniMap mini = m_miniMapModel.miniMap;
      m_hudMapImage.sprite = mini.sprite;
      m_hudMapImage.rectTransform.sizeDelta = new Vector2(mini.width, mini.height);
      FlashDamageAlpha(1, 1, 1);
      m_soundSources = Master.instance.CreateSources(m_sceneModel.gameObject, Master.Effect.DUNGEON, SOUNDS_MAX);
      m_soundIndex = 0;
      // The frame time readout is shown only in debug builds.
      m_fpsShow = Debug.isDebugBuild;
      m_fpsText.enabled = m_fpsShow;
      // Set last, so a failure above never leaves a half-initialized instance visible to other
      // code.
      s_instance = this;
    }
    
    void Update()
    {
      if (m_fpsShow)
      {
        // A moving average with weight 0.1: an average of 0.020 s and a 0.030 s frame give 0.021
        // s, which shows as about 48 fps.
        m_fpsDelta += (Time.deltaTime - m_fpsDelta) * 0.1f;
        float ms = m_fpsDelta * 1000.0f;
        float fps = 1.0f / m_fpsDelta;
        m_fpsText.text = string.Format("{0:0.0} ms\n{1:0.} fps", ms, fps);
      }

      // The readout above keeps running while the level is not ready or a scene transition is in
      // progress.
      if (!GameScene.levelInitialized || InterfaceStack.inTransition)
      {
        return;
      }

      // The fade reaches zero after m_fadeDuration seconds; with a duration of 2 s at 60 fps that
      // is about 120 frames. The image is hidden once it ends.
      if (m_fadeTime > 0f)
      {
        Color temp = m_fadeInImage.color;
        m_fadeTime -= (Time.deltaTime / m_fadeDuration);
        if (m_fadeTime <= 0f)
        {
          m_fadeTime = 0f;
          m_fadeInImage.gameObject.SetActive(false);
        }
        temp.a = m_fadeTime;
        m_fadeInImage.color = temp;
      }

      bool playerCreated = false;
      // The player is created on the first Update after Start rather than in Start. Random is
      // seeded from the clock, and the cast keeps only the low 32 bits of the ticks.
      if (m_activePlayer == null)
      {
        int seed = (int)System.DateTime.Now.Ticks;
        UnityEngine.Random.seed = seed;
        RoleLocation location = RoleStart.GetStartCell();
        m_activePlayer = Player.Create(location, m_activeSave);
        if (m_activePlayer == null)
        {
          InterfaceStack.PopScene();
          return;
        }
        bool complete;
        // When IsAcademySaveComplete returns false, the inventory is topped up to the academy
        // potion minimum.
        if (!Master.instance.IsAcademySaveComplete(out complete))
        {
          m_activePlayer.inventory.SetMinimumPotions(Master.instance.academyPotions);
        }
        m_activePlayer.SetFollowCamera(m_mapCamera.gameObject.AddComponent<CameraFollow>());
        Tile.ForceCameraUpdate();
        m_hudModel.Initialize(m_activePlayer);
        m_activeDungeon.PopulateLevel(m_activePlayer);
        m_ambientSource.Play(m_ambientSound);
        // The fade-out starts only now, so the level stays covered until the player and the level
        // contents exist.
        m_fadeTime = 1f;
        playerCreated = true;
      }
      
      // The overlay fades by a fixed 0.01 per frame, not per second: from 1 to 0.25 takes 75
      // frames.
      if (m_damagedCurrentAlpha > m_damagedEndAlpha)
      {
        Color temp = m_damagedImage.color;
        m_damagedCurrentAlpha = Mathf.Max(m_damagedEndAlpha, m_damagedCurrentAlpha - 0.01f);
        temp.a = m_damagedCurrentAlpha;
        m_damagedImage.color = temp;
      }

      // A square window around the player: with showRange 8 at (20,5), it spans (12,-3) to
      // (28,13). Edges can fall outside the map.
      int activeRange = Master.instance.showRange;
      Int2 startRange = new Int2(m_activePlayer.mapPosition.x - activeRange, m_activePlayer.mapPosition.y - activeRange);
      Int2 endRange = new Int2(m_activePlayer.mapPosition.x + activeRange, m_activePlayer.mapPosition.y + activeRange);

      if (playerCreated)
      {
        // Shown pieces are initialized only on the creation frame, before player actions are first
        // enabled.
        Piece.InitializeShown(startRange, endRange);
        EnablePlayerActions();
      }

      RoleLight.Update(startRange, endRange);
      Drop.AnimateAll();
      // Each stage that reports ongoing work ends the frame, so popups, level checks and the menu
      // update wait until the player, all pieces and the map are idle.
      if (m_activePlayer.PieceUpdate(startRange, endRange))
      {
        return;
      }

      int count;
      int targets;
      Piece.UpdateAll(m_activePlayer, startRange, endRange, out count, out targets);
      if (count > 0)
      {
        return;
      }

      if (m_mapModel.UpdateActivePieces(m_activePlayer))
      {
        return;
      }

      // A level-up takes priority; m_checkDone is left set, so the level-done check runs on a
      // later idle frame.
      if (m_showLevelUp)
      {
        m_levelUpModel.Initialize(m_activePlayer);
        InterfaceStack.PushPopup(m_levelUpModel);
        m_showLevelUp = false;
        if (!InterfaceStack.tutorialDisabled && !InterfaceStack.tutorialInProgress && !TutorialSave.CheckCompleted(m_levelUpTutorial))
        {
          TutorialDataModel.StartTutorial(m_levelUpTutorial, null);
        }
      }
      else if (m_checkDone)
      {
        CheckLevelDone();
      }

      // The broken item notice reuses the exit popup, and it waits while a tutorial runs.
      if (!string.IsNullOrEmpty(m_degradedItem) && !InterfaceStack.tutorialInProgress)
      {
        m_exitPopup.Initialize("Item Broken!", "Your " + m_degradedItem + " is damaged beyond use!\n\nRepair items at the store to keep them in good condition.",
                                null, Color.green, "Continue", PopupModel.Close.YES, null, PopupModel.Close.YES);
        InterfaceStack.PushPopup(m_exitPopup);
        m_degradedItem = null;
      }

      m_menuModel.DoUpdate();
    }

    /// <summary>
    /// Needs an existing player save and a non-null dungeon; on either failure it logs and keeps
    /// the previous dungeon.
    /// </summary>
    public static void SetDungeon(DungeonData dungeon)
    {
      if (Master.instance.GetPlayerSave() == null)
      {
        Debug.LogError("GameScene dungeon player not set");
      }
      else if (dungeon == null)
      {
        Debug.LogError("GameScene dungeon set null");
      }
      else
      {
        s_dungeon = dungeon;
      }
    }

    public static void ClearGame()
    {
      s_dungeon = null;
    }

    /// <summary>
    /// Returns null for an unmapped value, and logs but still returns null when the mapped clip is
    /// unassigned.
    /// </summary>
    public SoundClip GetSound(Sounds sound)
    {
      SoundClip clip = null;
      switch (sound)
      {
        case Sounds.LEVEL_UP:
          clip = m_levelUpSound;
          break;
        case Sounds.KEY_DROP:
          clip = m_keyDropSound;
          break;
        case Sounds.KEY_PICKUP:
          clip = m_keyPickupSound;
          break;
        case Sounds.COIN_PICKUP:
          clip = m_coinPickupSound;
          break;
        case Sounds.ITEM_PICKUP:
          clip = m_itemPickupSound;
          break;
        case Sounds.POTION_DRINK:
          clip = m_potionDrinkSound;
          break;
        case Sounds.POTION_PICKUP:
          clip = m_potionPickupSound;
          break;
        case Sounds.RING_PICKUP:
          clip = m_ringPickupSound;
          break;
        case Sounds.SCROLL_PICKUP:
          clip = m_scrollPickupSound;
          break;
        default:
          Debug.LogError("Unhandled game sound: " + sound);
          return null;
      }
      if (clip == null)
      {
        Debug.LogError("Missing game sound: " + sound);      
      }
      return clip;
    }

    /// <summary>
    /// Round-robin over the pool: calls use sources 0, 1, 2, 3, then 0 again. The pool exists only
    /// after Start.
    /// </summary>
    public void PlaySound(SoundClip clip)
    {
      m_soundSources[m_soundIndex].Play(clip);
      if (++m_soundIndex >= SOUNDS_MAX)
      {
        m_soundIndex = 0;
      }
    }

    /// <summary>
    /// No flash while potions remain or at full health. The overlay jumps to alpha 1 and Update
    /// fades it to 1 - hp/max. For example, 30 of 40 gives a ratio of 0.75 and an end alpha of
    /// 0.25, and that ratio also meets the low-health tutorial threshold. A zero maximum is treated
    /// as a ratio of 0, so nothing divides by it.
    /// </summary>
    public void FlashDamageAlpha(int hitPoints, int hitPointsMax, int potions)
    {
      if (potions > 0 || hitPoints >= hitPointsMax)
      {
        return;
      }

      float ratio = hitPointsMax > 0 ? ((float)hitPoints) / ((float)hitPointsMax) : 0f;
      float alpha = 1f;
      float end = 1f - ratio;
      m_damagedEndAlpha = Mathf.Clamp(end, 0f, 1f);
      m_damagedCurrentAlpha = Mathf.Clamp(alpha, m_damagedEndAlpha, 1f);
      Color temp = m_damagedImage.color;
      temp.a = m_damagedCurrentAlpha;
      m_damagedImage.color = temp;

      if (ratio <= 0.75f && !InterfaceStack.tutorialDisabled && !InterfaceStack.tutorialInProgress && !TutorialSave.CheckCompleted(m_lowHealthTutorial))
      {
        TutorialDataModel.StartTutorial(m_lowHealthTutorial, null);
      }
    }

    public void UpdateHud()
    {
      m_hudModel.Refresh();
    }

    /// <summary>
    /// Only sets a flag; Update shows the level-up popup once the board is idle.
    /// </summary>
    public void PlayerLevelUp()
    {
      m_showLevelUp = true;
      GameScene.instance.UpdateHud();
    }

    /// <summary>
    /// Only one name is held: a second break before the first popup shows overwrites it and logs an
    /// error.
    /// </summary>
    public void PlayerGadgetDegraded(Gadget gadget)
    {
      if (gadget == null)
      {
        Debug.LogError("Degraded gadget empty");
        return;
      }
      if (!string.IsNullOrEmpty(m_degradedItem))
      {
        Debug.LogError("Degraded gadget replaced before shown: " + m_degradedItem);
      }
      m_degradedItem = gadget.slotInterface.slotDisplayName;
    }

    /// <summary>
    /// Unlike most tutorials here, the defeat one does not wait for a running tutorial. Both
    /// dungeon sources stop before the defeat theme plays.
    /// </summary>
    public void PlayerKilled()
    {
      m_defeatModel.Initialize();
      InterfaceStack.PushPopup(m_defeatModel);
      if (!InterfaceStack.tutorialDisabled && !TutorialSave.CheckCompleted(m_defeatTutorial))
      {
        TutorialDataModel.StartTutorial(m_defeatTutorial, null);
      }
      m_combatSource.Stop();
      m_ambientSource.Stop();
      Master.instance.PlayTheme(m_defeatSound);
    }

    /// <summary>
    /// Input goes inactive at the start of a move and is not reactivated here; that happens in
    /// EnablePlayerActions.
    /// </summary>
    public void PlayerMoveStarted()
    {
      m_actionInput = BoolActive.INACTIVE;
      RefreshAll();
    }

    public void PlayerActionTaken()
    {
      m_actionInput = BoolActive.INACTIVE;
      PlayerActionComplete();
    }

    /// <summary>
    /// Re-enables active pieces and lets the player process its turn, refreshing the HUD only when
    /// ProcessTurn returns true. It then moves the tutorial anchor to the player and refreshes the
    /// action UI.
    /// </summary>
    public void PlayerActionComplete()
    {
      m_mapModel.EnableActivePieces();
      if (player != null && player.ProcessTurn())
      {
        UpdateHud();
      }

      if (player != null)
      {
        InterfaceStack.TutorialPositionUpdate(player.mapPosition);
      }

      RefreshAll();
    }

    /// <summary>
    /// The move tutorial hands off to CheckTargetTutorials when it finishes. Reactivating input
    /// also drops unusable inventory and recomputes line of sight before the UI refresh.
    /// </summary>
    public void EnablePlayerActions()
    {
      if (!InterfaceStack.tutorialDisabled && !InterfaceStack.tutorialInProgress && !TutorialSave.CheckCompleted(m_moveTutorial))
      {
        TutorialDataModel.StartTutorial(m_moveTutorial, CheckTargetTutorials);
      }

      m_actionInput = BoolActive.ACTIVE;
      if (player != null)
      {
        player.inventory.RemoveUnusables();
        m_mapModel.SetLineOfSight();
      }
      RefreshAll();
    }

    public void RefreshPlunder(Plunder plunder)
    {
      m_mapModel.ShowPlunder(plunder);
      Master.instance.AddFolioPlunder(plunder);
    }

    /// <summary>
    /// Ignored when no player exists. Experience changes can alter targets, so targets are rebuilt
    /// around the player.
    /// </summary>
    public void AddExperience(int experience)
    {
      if (player != null)
      {
        player.AddExperience(experience);
        UpdateHud();
        m_mapModel.UpdateTargets(player.mapPosition);
        Master.instance.UpdateFolioExperience(experience);
      }
    }

    /// <summary>
    /// Stores the target state and then switches the music only on a change: the first attacker
    /// fades ambient toward 0 and starts combat audio, and losing all attackers fades ambient back
    /// to the saved volume and stops combat audio.
    /// </summary>
    public void RefreshTarget(Piece target, int targets, bool attackers)
    {
      m_setupTarget = target;
      m_setupTargets = targets;
      m_setupAttackers = attackers;
      RefreshAll();

      if (m_setupAttackers && !m_inCombat)
      {
        SettingScene.FadeVolume(Master.Mixer.AMBIENT, 0f, 1f);
        m_combatSource.Play(m_combatSound);
        m_inCombat = true;
      }
      else if (!m_setupAttackers && m_inCombat)
      {
        SettingScene.FadeVolume(Master.Mixer.AMBIENT, SettingScene.GetVolume(Master.Mixer.AMBIENT), 1f);
        m_combatSource.Stop();
        m_inCombat = false;
      }

      CheckTargetTutorials();
    }

    /// <summary>
    /// Pushes the current input state and target to the map and menu; every state change above ends
    /// by calling this.
    /// </summary>
    public void RefreshAll()
    {
      m_mapModel.SetupActions(m_actionInput, m_setupTarget);
      m_menuModel.SetupAction(m_activePlayer, m_setupTarget, m_setupTargets);
    }

    public void ButtonShowSettings()
    {
      m_settingsModel.Initialize("Settings", m_mapModel, m_menuModel, m_inCombat);
      InterfaceStack.PushPopup(m_settingsModel);
    }

    public void ButtonShowMiniMap()
    {
      m_miniMapModel.SetPosition(player.mapPosition);
      InterfaceStack.PushPopup(m_miniMapModel);
      if (!InterfaceStack.tutorialDisabled && !InterfaceStack.tutorialInProgress && !TutorialSave.CheckCompleted(m_miniMapTutorial))
      {
        TutorialDataModel.StartTutorial(m_miniMapTutorial, null);
      }
    }

    public void ButtonShowSummary()
    {
      m_summaryModel.Initialize(m_activePlayer);
      InterfaceStack.PushPopup(m_summaryModel);
      if (!InterfaceStack.tutorialDisabled && !InterfaceStack.tutorialInProgress && !TutorialSave.CheckCompleted(m_summaryTutorial))
      {
        TutorialDataModel.StartTutorial(m_summaryTutorial, null);
      }
    }

    /// <summary>
    /// Switches ButtonExit to the save prompt and lets CheckLevelDone run.
    /// </summary>
    public void EnableExit()
    {
      m_enableExit = true;
      m_mapModel.AnimateKey();
    }

    /// <summary>
    /// With the exit enabled, declining the save leads on to the abandon prompt; otherwise only
    /// abandoning is offered.
    /// </summary>
    public void ButtonExit()
    {
      if (m_enableExit)
      {
        m_exitPopup.Initialize("Save Progress", "With the dungeon key you can save progress. Do you wish to save and exit the dungeon?",
                                SaveAccepted, Color.green, "Save", PopupModel.Close.YES, SaveCancelled, PopupModel.Close.YES);
        InterfaceStack.PushPopup(m_exitPopup);
      }
      else
      {
        m_exitPopup.Initialize("Abandon Dungeon", "You do not have the dungeon key. Do you wish to abandon the dungeon without saving progress?",
                                AbandonAccepted, Color.red, "Abandon", PopupModel.Close.YES, ExitCancelled, PopupModel.Close.YES);
        InterfaceStack.PushPopup(m_exitPopup);
      }
    }

    /// <summary>
    /// m_checkDone is set even when tutorials are disabled, so the level-done check still runs.
    /// </summary>
    public void CheckDropTutorials(Plunder plunder)
    {
      m_checkDone = true;
      if (InterfaceStack.tutorialDisabled)
      {
        return;
      }
      // The key tutorial does not wait for a running tutorial, but every other drop tutorial
      // does.
      if (plunder is Key && !TutorialSave.CheckCompleted(m_dropKeyTutorial))
      {
        TutorialDataModel.StartTutorial(m_dropKeyTutorial, CheckTargetTutorials);
      }
      else if (plunder != null && !(plunder is Key) && !InterfaceStack.tutorialInProgress && !TutorialSave.CheckCompleted(m_dropPlunderTutorial))
      {
        TutorialDataModel.StartTutorial(m_dropPlunderTutorial, CheckTargetTutorials);
      }
    }

    /// <summary>
    /// Plunder from the kill chooses the plunder tutorial; otherwise the experience tutorial runs.
    /// Nothing starts while a level-up is pending.
    /// </summary>
    public void CheckMonsterTutorials(Plunder plunder)
    {
      m_checkDone = true;
      if (m_showLevelUp || InterfaceStack.tutorialDisabled || InterfaceStack.tutorialInProgress)
      {
        return;
      }
      if (plunder != null && !TutorialSave.CheckCompleted(m_monsterPlunderTutorial))
      {
        TutorialDataModel.StartTutorial(m_monsterPlunderTutorial, CheckTargetTutorials);
      }
      else if (!TutorialSave.CheckCompleted(m_monsterExperienceTutorial))
      {
        TutorialDataModel.StartTutorial(m_monsterExperienceTutorial, CheckTargetTutorials);
      }
    }

    /// <summary>
    /// The key tutorial bypasses the running-tutorial check. For other plunder the first matching
    /// type test wins, and the weapon tutorials depend on the player's hand.
    /// </summary>
    public void CheckPickupTutorials(Drop drop)
    {
      m_checkDone = true;
      if (InterfaceStack.tutorialDisabled)
      {
        return;
      }
      if (drop.plunder is Key && !TutorialSave.CheckCompleted(m_pickupKeyTutorial))
      {
        TutorialDataModel.StartTutorial(m_pickupKeyTutorial, CheckTargetTutorials);
      }
      else if (!InterfaceStack.tutorialInProgress)
      {
        if (drop.plunder is Treasure && !TutorialSave.CheckCompleted(m_pickupTreasureTutorial))
        {
          TutorialDataModel.StartTutorial(m_pickupTreasureTutorial, CheckTargetTutorials);
        }
        else if (drop.plunder is Potion && !TutorialSave.CheckCompleted(m_pickupPotionTutorial))
        {
          TutorialDataModel.StartTutorial(m_pickupPotionTutorial, CheckTargetTutorials);
        }
        else if (drop.plunder is Helmet && !TutorialSave.CheckCompleted(m_pickupHelmetTutorial))
        {
          TutorialDataModel.StartTutorial(m_pickupHelmetTutorial, CheckTargetTutorials);
        }
        else if (drop.plunder is Armor && !TutorialSave.CheckCompleted(m_pickupArmorTutorial))
        {
          TutorialDataModel.StartTutorial(m_pickupArmorTutorial, CheckTargetTutorials);
        }
        else if (drop.plunder is Boot && !TutorialSave.CheckCompleted(m_pickupBootTutorial))
        {
          TutorialDataModel.StartTutorial(m_pickupBootTutorial, CheckTargetTutorials);
        }
        else if (drop.plunder is Ring && !TutorialSave.CheckCompleted(m_pickupRingTutorial))
        {
          TutorialDataModel.StartTutorial(m_pickupRingTutorial, CheckTargetTutorials);
        }
        else if (drop.plunder is Scroll && !TutorialSave.CheckCompleted(m_pickupScrollTutorial))
        {
          TutorialDataModel.StartTutorial(m_pickupScrollTutorial, CheckTargetTutorials);
        }
        else if (m_activePlayer.hand == BipedModel.Hand.RIGHT)
        {
          if (drop.plunder is Primary && !TutorialSave.CheckCompleted(m_pickupPrimaryRightTutorial))
          {
            TutorialDataModel.StartTutorial(m_pickupPrimaryRightTutorial, CheckTargetTutorials);
          }
          else if (drop.plunder is OffHand && !TutorialSave.CheckCompleted(m_pickupOffHandLeftTutorial))
          {
            TutorialDataModel.StartTutorial(m_pickupOffHandLeftTutorial, CheckTargetTutorials);
          }
        }
        else if (drop.plunder is Primary && !TutorialSave.CheckCompleted(m_pickupPrimaryLeftTutorial))
        {
          TutorialDataModel.StartTutorial(m_pickupPrimaryLeftTutorial, CheckTargetTutorials);
        }
        else if (drop.plunder is OffHand && !TutorialSave.CheckCompleted(m_pickupOffHandRightTutorial))
        {
          TutorialDataModel.StartTutorial(m_pickupOffHandRightTutorial, CheckTargetTutorials);
        }
      }
    }

    public void CheckOngoingTutorials()
    {
      if (!InterfaceStack.tutorialDisabled && !InterfaceStack.tutorialInProgress && !TutorialSave.CheckCompleted(m_ongoingTutorial))
      {
        TutorialDataModel.StartTutorial(m_ongoingTutorial, null);
      }
    }
      
    /// <summary>
    /// Menu inputs are reset only when a popup closes at depth 1.
    /// </summary>
    private void PopupEvent(PopupModel model, InterfaceStack.PopupState state, int depth)
    {
      if (state == InterfaceStack.PopupState.CLOSE && depth == 1)
      {
        m_menuModel.ResetInputs();
      }
    }

    private void TutorialStartEvent(TutorialData tutorial)
    {
      m_menuModel.ResetInputs();
    }

    /// <summary>
    /// Serves as the completion callback of most tutorials so they chain. A monster target comes
    /// first; many targets, doors and stashes are checked only when no attackers are present.
    /// </summary>
    private void CheckTargetTutorials()
    {
      if (m_showLevelUp || m_setupTarget == null || InterfaceStack.tutorialDisabled || InterfaceStack.tutorialInProgress)
      {
        return;
      }
      if (m_setupTarget is Monster && !TutorialSave.CheckCompleted(m_monsterTutorial))
      {
        TutorialDataModel.StartTutorial(m_monsterTutorial, CheckTargetTutorials);
      }
      else if (m_setupAttackers == false)
      {
        if (m_setupTargets > 1 && !TutorialSave.CheckCompleted(m_manyTargetTutorial))
        {
          TutorialDataModel.StartTutorial(m_manyTargetTutorial, CheckTargetTutorials);
        }
        else if (m_setupTarget is Door && !TutorialSave.CheckCompleted(m_doorTutorial))
        {
          TutorialDataModel.StartTutorial(m_doorTutorial, CheckTargetTutorials);
        }
        else if (m_setupTarget is Stash && !TutorialSave.CheckCompleted(m_stashTutorial))
        {
          TutorialDataModel.StartTutorial(m_stashTutorial, CheckTargetTutorials);
        }
      }
    }

    /// <summary>
    /// m_checkDone is cleared only after the exit, shown and tutorial gates pass, so a blocked
    /// check retries later. One remaining monster or stash still counts as gone when its destroy is
    /// queued, so a list holding just the monster killed this turn passes. The popup is shown once.
    /// </summary>
    private bool CheckLevelDone()
    {
      if (!m_enableExit || m_doneShown || InterfaceStack.tutorialInProgress)
      {
        return false;
      }
      m_checkDone = false;
      System.Collections.Generic.List<Monster> monsters = Monster.monsters;
      if (monsters.Count > 1 || (monsters.Count == 1 && !monsters[0].destroyQueued))
      {
        return false;
      }
      System.Collections.Generic.List<Stash> stashes = Stash.stashes;
      if (stashes.Count > 1 || (stashes.Count == 1 && !stashes[0].destroyQueued))
      {
        return false;
      }
      m_completeModel.Initialize("Dungeon Cleared!", "You have defeated all dungeon inhabitants and opened all barrels and chests!\n\nPick up any last plunder. Then select the Skeleton Key to save your progress and plunder.",
                                null, Color.green, "Continue", PopupModel.Close.YES, null, PopupModel.Close.YES);
      InterfaceStack.PushPopup(m_completeModel);
      m_mapModel.AnimateWarp();
      m_doneShown = true;
      return true;
    }

    /// <summary>
    /// Unregisters the handlers, stops all dungeon audio, unloads tiles and clears the static
    /// dungeon, so the next entry needs SetDungeon again.
    /// </summary>
    private void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene)
    {
      InterfaceStack.SetPopupHandler(null);
      InterfaceStack.SetTutorialHandler(null);
      m_ambientSource.Stop();
      m_combatSource.Stop();
      Master.instance.StopTheme();
      Tile.UnloadLevel();
      GameScene.ClearGame();
      Master.instance.WriteFolioSave();
    }

    /// <summary>
    /// UP gives 1, LEFT 2 and RIGHT 3; any other direction gives 0.
    /// </summary>
    private int GetDirectionIndex(Int2 dir)
    {
      int index = 0;
      if (dir == Int2.UP)
      {
        index = 1;
      }
      else if (dir == Int2.LEFT)
      {
        index = 2;
      }
      else if (dir == Int2.RIGHT)
      {
        index = 3;
      }
      return index;
    }

    private void ExitCancelled()
    {
    }

    /// <summary>
    /// Stars start at 1, and an empty monster list and an empty stash list each add one, for at
    /// most 3. The player save is set before the dungeon result, then written before the scene is
    /// replaced.
    /// </summary>
    private void SaveAccepted()
    {
      int starCount = 1;
      bool monsterAll = false;
      if (Monster.monsters.Count <= 0)
      {
        monsterAll = true;
        starCount += 1;
      }
      bool stashAll = false;
      if (Stash.stashes.Count <= 0)
      {
        stashAll = true;
        starCount += 1;
      }
      ResultScene.SetStars(monsterAll, stashAll);
      Master.instance.SetPlayerSave(m_activePlayer.GetSave());
      // The result is recorded under the template's name, not the instantiated copy's.
      Master.instance.UpdateDungeonSave(s_dungeon.name, starCount);
      Master.instance.WriteGameSave();
      InterfaceStack.ReplaceScene(m_saveExit);
    }

    private void SaveCancelled()
    {
      m_exitPopup.Initialize("Abandon Dungeon", "You can leave without saving progress. Do you wish to abandon the dungeon without saving?",
                              AbandonAccepted, Color.red, "Abandon", PopupModel.Close.YES, ExitCancelled, PopupModel.Close.YES);
      InterfaceStack.PushPopup(m_exitPopup);
    }

    private void AbandonAccepted()
    {
      InterfaceStack.PopScene();
    }

    /// <summary>
    /// The averaged frame time used by Update's debug readout.
    /// </summary>
    private bool m_fpsShow;
    private float m_fpsDelta;

    [SerializeField]
    [Header("Debug")]
    private Text m_fpsText;
  }
}
