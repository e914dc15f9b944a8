/*
 * Shows the end-of-run screen: player name, a dungeon star that is always lit, and treasure and
 * monster stars read from static flags. SetStars must be called before this scene's Start for the
 * flags to show. The shutdown handler clears both flags, so a later result screen shows them off
 * unless they are set again.
 */
using QuareVia;
using UnityEngine;
using UnityEngine.UI;

namespace Dungeon {

public class ResultScene : MonoBehaviour {

  [SerializeField]
  [Header("UI")]
  private SceneModel m_sceneModel;

  [SerializeField]
  private Text m_playerName;

  [SerializeField]
  private Image m_dungeonImage;

  [SerializeField]
  private Image m_treasureImage;

  [SerializeField]
  private Image m_monsterImage;

  [SerializeField]
  [Header("Sprites")]
  private Sprite m_starOff;

  [SerializeField]
  private Sprite m_starOn;

  [SerializeField]
  [Header("Audio")]
  private FunSound.SoundClip m_themeSound;

  /// <summary>
  /// Static so the flag survives loading this scene; SetStars writes it.
  /// </summary>
  private static bool s_monsterStar;

  private static bool s_treasureStar;
  
  private void Awake() {
    m_sceneModel.Initialize(ShutdownHandler);
  }

  private void Start() {
    PlayerSave playerSave = Master.instance.GetPlayerSave();
    // A missing save is logged and the name is left blank rather than failing.
    if (playerSave != null) {
      m_playerName.text = playerSave.playerName;
    } else {
      Debug.LogError("Result player save missing");
      m_playerName.text = string.Empty;
    }
    m_dungeonImage.sprite = m_starOn;
    m_treasureImage.sprite = s_treasureStar ? m_starOn : m_starOff;
    m_monsterImage.sprite = s_monsterStar ? m_starOn : m_starOff;

    Master.instance.PlayTheme(m_themeSound);
  }

  private void Update() {
  }

  public static void SetStars(bool monsterStar, bool treasureStar) {
    s_monsterStar = monsterStar;
    s_treasureStar = treasureStar;
  }

  public void ButtonDone() {
    InterfaceStack.PopScene();
  }

  // SceneModel.ShutdownHandler
  private void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene) {
    // Reset here so a stale result never carries over to the next run.
    s_monsterStar = s_treasureStar = false;
    Master.instance.StopTheme();
  }
}
} // namespace Dungeon
