/*
 * Splash scene that waits until both it and Master are initialized, then waits at least
 * m_minSeconds before replacing itself with m_nextScene. The clock starts on the first ready
 * frame, so time spent waiting for Master does not count toward the minimum.
 */
using System;
using UnityEngine;
using QuareVia;

namespace Dungeon {

public class StartupScene : MonoBehaviour {

  [Header("UI")]
  [SerializeField]
  private string m_nextScene;

  [SerializeField]
  private int m_minSeconds;

  private static StartupScene s_instance;

  public static bool initialized {
    get { return s_instance != null; }
  }

  private DateTime m_startupTime;

  private void Start() {
    // MinValue marks the clock as not started; Update replaces it on the first ready frame.
    m_startupTime = DateTime.MinValue;
    s_instance = this;
  }

  private void Update() {
    if (!initialized || !Master.initialized) {
      return;
    }
    if (m_startupTime == DateTime.MinValue) {
      m_startupTime = DateTime.Now;
    }
    if (!InterfaceStack.inTransition) {
      // With m_minSeconds at 0, the replace happens on that first ready frame, provided no
      // transition is running.
      if ((DateTime.Now - m_startupTime).TotalSeconds >= m_minSeconds) {
        InterfaceStack.DisableFade(false);
        InterfaceStack.ReplaceScene(m_nextScene);
      }
    }
  }
}
} // namespace Dungeon
