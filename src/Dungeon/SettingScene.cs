/*
 * Settings screen that stores two warning thresholds and five mixer volumes in PlayerPrefs. It
 * plays a test sound after each volume change. Static getters read and clamp the stored values so
 * other code can use them without this scene; InitializeSettings pushes the stored volumes to the
 * mixers with no fade. Volume slider callbacks save the value, apply it and schedule a preview
 * after a short delay that restarts on each change. The ambient, combat and theme previews are cut
 * off by a second timer. Shutdown saves PlayerPrefs and stops every preview source.
 */
using UnityEngine;
using QuareVia;
using FunSound;
using WP8Native;

namespace Dungeon {
public class SettingScene : MonoBehaviour {

  public enum Volume {
    UI, SOUND, AMBIENT, COMBAT, THEME
  }

  private const float VOLUME_DEFAULT = 0.7f;
  private const string WARNING_POTION_PREF_KEY = "WarningPotion";
  private const string WARNING_REPAIR_PREF_KEY = "WarningRepair";
  private const string VOLUME_UI_PREF_KEY = "VolumeUi";
  private const string VOLUME_SOUND_PREF_KEY = "VolumeSound";
  private const string VOLUME_AMBIENT_PREF_KEY = "VolumeAmbient";
  private const string VOLUME_COMBAT_PREF_KEY = "VolumeCombat";
  private const string VOLUME_MUSIC_PREF_KEY = "VolumeMusic";
  private const int WARNING_POTION_MIN = 0;
  /// <summary>
  /// The stored potion warning is 0 to 16, and 0 displays as "OFF".
  /// </summary>
  private const int WARNING_POTION_MAX = 16;
  private const int WARNING_REPAIR_MIN = 0;
  private const int WARNING_REPAIR_MAX = 50;
  /// <summary>
  /// The repair slider moves in whole steps of 5: slider 0..10 maps to a stored 0..50 percent.
  /// </summary>
  private const int WARNING_REPAIR_STEP = 5;
  /// <summary>
  /// Delay before a preview plays, restarted on every slider change, so dragging only previews
  /// after a 0.2 s pause.
  /// </summary>
  private const float PLAYBACK_DELAY_SECONDS = 0.2f;
  /// <summary>
  /// How long ambient, combat and theme previews run before StopMusic cuts them.
  /// </summary>
  private const float MUSIC_DELAY_SECONDS = 10.0f;

  [SerializeField]
  [Header("UI")]
  private SceneModel m_sceneModel;

  [SerializeField]
  private SceneHeadingModel m_headingModel;

  [SerializeField]
  private PopupTwoModel m_confirmPopup;

  [SerializeField]
  [Header("Warnings")]
  private UnityEngine.UI.Slider m_potionSlider;

  [SerializeField]
  private UnityEngine.UI.Text m_potionDisplay;

  [SerializeField]
  private UnityEngine.UI.Slider m_repairSlider;

  [SerializeField]
  private UnityEngine.UI.Text m_repairDisplay;

  [Header("Volumes")]
  [SerializeField]
  private UnityEngine.UI.Slider m_uiSlider;

  [SerializeField]
  private UnityEngine.UI.Slider m_soundSlider;

  [SerializeField]
  private UnityEngine.UI.Slider m_ambientSlider;

  [SerializeField]
  private UnityEngine.UI.Slider m_combatSlider;

  [SerializeField]
  private UnityEngine.UI.Slider m_musicSlider;

  [Header("Audio")]
  [SerializeField]
  private SoundSource m_weaponSource;

  [SerializeField]
  private SoundSource m_ambientSource;

  [SerializeField]
  private SoundSource m_combatSource;

  [SerializeField]
  private AudioClip m_uiTest;

  [SerializeField]
  private SoundClip m_weaponTest;

  [SerializeField]
  private SoundClip m_ambientTest;

  [SerializeField]
  private SoundClip m_combatTest;

  [SerializeField]
  private SoundClip m_themeTest;

  [SerializeField]
  [Header("Scenes")]
  private string m_creditScene;

  /// <summary>
  /// Set at the end of Start, so Update ignores its timers until the sliders are loaded.
  /// </summary>
  private static SettingScene s_instance;

  public static bool initialized {
    get { return s_instance != null; }
  }

  private float m_playbackDelay;

  private Master.Mixer m_playbackMixer;

  private float m_musicDelay;

  private void Awake() {
    m_sceneModel.Initialize(ShutdownHandler);
  }

  private void Start() {
    m_headingModel.Initialize("Settings");

    InputBase.DisableClicks();

    m_potionSlider.minValue = WARNING_POTION_MIN;
    m_potionSlider.maxValue = WARNING_POTION_MAX;
    int potion = GetPotionWarning();
    m_potionSlider.value = potion;
    m_potionDisplay.text = potion > 0 ? potion.ToString() : "OFF";

    m_repairSlider.minValue = WARNING_REPAIR_MIN;
    // 50 / 5 gives a slider maximum of 10.
    m_repairSlider.maxValue = WARNING_REPAIR_MAX / WARNING_REPAIR_STEP;
    int repair = GetRepairWarning();
    // Integer division, so a stored 20 puts the slider at 4.
    m_repairSlider.value = repair / WARNING_REPAIR_STEP;
    m_repairDisplay.text = repair > 0 ? repair.ToString() + "%" : "OFF";

    // Setting slider values can fire their change callbacks, which save the value and schedule a
    // preview.
    m_uiSlider.value = GetVolume(Master.Mixer.UI);
    m_soundSlider.value = GetVolume(Master.Mixer.SOUND);
    m_ambientSlider.value = GetVolume(Master.Mixer.AMBIENT);
    m_combatSlider.value = GetVolume(Master.Mixer.COMBAT);
    m_musicSlider.value = GetVolume(Master.Mixer.THEME);

    InputBase.EnableClicks();

    // Zeroing the timers here cancels any preview scheduled by the slider assignments above.
    m_playbackDelay = 0.0f;
    m_musicDelay = 0.0f;

    s_instance = this;
  }

  /// <summary>
  /// Two countdowns: m_musicDelay stops the long previews when it crosses zero, and m_playbackDelay
  /// fires one pending preview for the last mixer touched.
  /// </summary>
  private void Update() {
    if (!initialized || InterfaceStack.inTransition) {
      return;
    }
    if (m_musicDelay > 0.0f) {
      m_musicDelay -= Time.deltaTime;
      if (m_musicDelay <= 0.0f) {
        StopMusic();
      }
    }
    if (m_playbackDelay > 0.0f) {
      m_playbackDelay -= Time.deltaTime;
      if (m_playbackDelay <= 0.0f) {
        // UI and SOUND previews don't set m_musicDelay, so only the other three are stopped by the
        // timer.
        switch (m_playbackMixer) {
          case Master.Mixer.UI:
            Master.instance.PlayUi(m_uiTest);
            break;
          case Master.Mixer.SOUND:
            m_weaponSource.Play(m_weaponTest);
            break;
          case Master.Mixer.AMBIENT:
            m_ambientSource.Play(m_ambientTest);
            m_musicDelay = MUSIC_DELAY_SECONDS;
            break;
          case Master.Mixer.COMBAT:
            m_combatSource.Play(m_combatTest);
            m_musicDelay = MUSIC_DELAY_SECONDS;
            break;
          case Master.Mixer.THEME:
            Master.instance.PlayTheme(m_themeTest);
            m_musicDelay = MUSIC_DELAY_SECONDS;
            break;
        }
        m_playbackDelay = 0.0f;
      }
    }
  }

  /// <summary>
  /// Applies each stored (or default 0.7) volume to its mixer at once, using a zero fade time.
  /// </summary>
  public static void InitializeSettings() {
    FadeVolume(Master.Mixer.UI, GetVolume(Master.Mixer.UI), 0.0f);
    FadeVolume(Master.Mixer.SOUND, GetVolume(Master.Mixer.SOUND), 0.0f);
    FadeVolume(Master.Mixer.AMBIENT, GetVolume(Master.Mixer.AMBIENT), 0.0f);
    FadeVolume(Master.Mixer.COMBAT, GetVolume(Master.Mixer.COMBAT), 0.0f);
    FadeVolume(Master.Mixer.THEME, GetVolume(Master.Mixer.THEME), 0.0f);
  }

  public static int GetPotionWarning() {
    // No stored value gives 0, which means off; out-of-range stored values are clamped into 0..16.
    return Mathf.Clamp(PlayerPrefs.GetInt(WARNING_POTION_PREF_KEY, 0), WARNING_POTION_MIN, WARNING_POTION_MAX);
  }

  public static int GetRepairWarning() {
    return Mathf.Clamp(PlayerPrefs.GetInt(WARNING_REPAIR_PREF_KEY, 0), WARNING_REPAIR_MIN, WARNING_REPAIR_MAX);
  }

  public static float GetVolume(Master.Mixer key) {
    string preferenceKey = GetVolumeKey(key);
    if (!string.IsNullOrEmpty(preferenceKey)) {
      // Defaults to 0.7 when nothing is stored and clamps stored values into 0..1.
      return Mathf.Clamp(PlayerPrefs.GetFloat(preferenceKey, VOLUME_DEFAULT), 0.0f, 1.0f);
    }
    // An unmapped mixer gives 0; GetVolumeKey has already logged it.
    return 0.0f;
  }

  /// <summary>
  /// Returns false for an unmapped mixer so SetVolumeAndFade skips the mixer call. An out-of-range
  /// value is logged and then stored clamped, e.g. 1.3 is stored as 1.0.
  /// </summary>
  public static bool SetVolume(Master.Mixer key, float volume, float delay) {
    string preferenceKey = GetVolumeKey(key);
    if (!string.IsNullOrEmpty(preferenceKey)) {
      if (volume < 0.0f || volume > 1.0f) {
        Debug.LogWarning("Volume clamped: " + key + "=" + volume);
      }
      volume = Mathf.Clamp(volume, 0.0f, 1.0f);
      PlayerPrefs.SetFloat(preferenceKey, volume);
      return true;
    }
    return false;
  }

  public static void FadeVolume(Master.Mixer key, float volume, float delay) {
    Master.instance.FadeVolume(key, volume, delay);
  }

  public static void SetVolumeAndFade(Master.Mixer key, float volume, float delay) {
    if (SetVolume(key, volume, delay)) {
      Master.instance.FadeVolume(key, volume, delay);
    }
  }

  public void ToggleAutoInventory(bool value) {
  }

  public void SliderPotion(float value) {
    // The cast truncates, so 3.7 is stored as 3.
    int potion = Mathf.Clamp((int)value, WARNING_POTION_MIN, WARNING_POTION_MAX);
    if ((int)value < WARNING_POTION_MIN || (int)value > WARNING_POTION_MAX) {
      Debug.LogWarning("Potion warning clamped: " + value);
    }
    PlayerPrefs.SetInt(WARNING_POTION_PREF_KEY, potion);
    m_potionDisplay.text = potion > 0 ? potion.ToString() : "OFF";
  }

  public void SliderRepair(float value) {
    // Converts slider steps back to percent: slider 4 stores 20 and displays "20%".
    int repair = Mathf.Clamp((int)(value * WARNING_REPAIR_STEP), WARNING_REPAIR_MIN, WARNING_REPAIR_MAX);
    if ((int)value < WARNING_REPAIR_MIN || (int)value > WARNING_REPAIR_MAX) {
      Debug.LogWarning("Repair warning clamped: " + value * WARNING_REPAIR_STEP);
    }
    PlayerPrefs.SetInt(WARNING_REPAIR_PREF_KEY, repair);
    m_repairDisplay.text = repair > 0 ? repair.ToString() + "%" : "OFF";
  }

  /// <summary>
  /// Each volume slider saves and applies its value immediately, then queues that mixer's preview.
  /// </summary>
  public void SliderUi(float value) {
    SetVolumeAndFade(Master.Mixer.UI, value, 0.0f);
    SetPlayback(Master.Mixer.UI);
  }

  public void SliderSound(float value) {
    SetVolumeAndFade(Master.Mixer.SOUND, value, 0.0f);
    SetPlayback(Master.Mixer.SOUND);
  }

  public void SliderAmbient(float value) {
    SetVolumeAndFade(Master.Mixer.AMBIENT, value, 0.0f);
    SetPlayback(Master.Mixer.AMBIENT);
  }

  public void SliderCombat(float value) {
    SetVolumeAndFade(Master.Mixer.COMBAT, value, 0.0f);
    SetPlayback(Master.Mixer.COMBAT);
  }

  public void SliderMusic(float value) {
    SetVolumeAndFade(Master.Mixer.THEME, value, 0.0f);
    SetPlayback(Master.Mixer.THEME);
  }

  public void ButtonTutorial() {
    // Enable runs TutorialAccepted, which clears the tutorial save; Cancel runs a handler that
    // does nothing. Both close the popup, and no third button is given.
    m_confirmPopup.Initialize(
        "Reset Tutorials",
        "Do you wish for all completed tutorials to be enabled again?",
        TutorialAccepted,
        Color.red,
        "Enable",
        PopupModel.Close.YES,
        TutorialCancelled,
        Color.green,
        "Cancel",
        PopupModel.Close.YES,
        null, // no third button
        PopupModel.Close.NO);
    InterfaceStack.PushPopup(m_confirmPopup);
  }

  public void ButtonCredit() {
    InterfaceStack.PushScene(m_creditScene);
  }

  // SceneModel.ShutdownHandler
  private void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene) {
    // Writes the values set through SetInt and SetFloat to storage before the scene goes away.
    PlayerPrefs.Save();
    Master.instance.StopUi();
    m_weaponSource.Stop();
    m_ambientSource.Stop();
    m_combatSource.Stop();
    Master.instance.StopTheme();
  }

  /// <summary>
  /// THEME maps to the music key; any other value is logged and gives null, which the volume
  /// methods treat as unmapped.
  /// </summary>
  private static string GetVolumeKey(Master.Mixer key) {
    switch (key) {
      case Master.Mixer.UI:
        return VOLUME_UI_PREF_KEY;
      case Master.Mixer.SOUND:
        return VOLUME_SOUND_PREF_KEY;
      case Master.Mixer.AMBIENT:
        return VOLUME_AMBIENT_PREF_KEY;
      case Master.Mixer.COMBAT:
        return VOLUME_COMBAT_PREF_KEY;
      case Master.Mixer.THEME:
        return VOLUME_MUSIC_PREF_KEY;
    }
    Debug.LogError("Invalid volume key: " + key);
    return null;
  }

  private void SetPlayback(Master.Mixer playback) {
    // If no preview is pending but a long one is still running, it is stopped now so the next
    // preview doesn't overlap it.
    if (m_playbackDelay <= 0.0f && m_musicDelay > 0.0f) {
      StopMusic();
    }
    // Restarting the delay means only the last mixer chosen within 0.2 s gets a preview.
    m_playbackDelay = PLAYBACK_DELAY_SECONDS;
    m_playbackMixer = playback;
  }

  private void StopMusic() {
    m_ambientSource.Stop();
    m_combatSource.Stop();
    Master.instance.StopTheme();
    // Clearing the timer keeps Update and SetPlayback from stopping the sounds again.
    m_musicDelay = 0.0f;
  }

  // PopupModel.PopupHandler
  private void TutorialAccepted() {
    TutorialSave.ClearSaveFile();
  } 

  // PopupModel.PopupHandler
  private void TutorialCancelled() {
  }
}
} // namespace Dungeon
