/*
 * Keeps a list of tip strings on an object that persists across scenes and serves a random one
 * through a static accessor.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
    public class TipText : MonoBehaviour
    {
        [Header("Tips")]
        [SerializeField] private List<string> m_textTips;

        private static TipText s_instance = null;
        public static bool initialized { get { return s_instance != null; } }

        void Start()
        {
            // The instance registers itself only in Start; a GetRandomTip call before then logs an
            // error and returns an empty string.
            DontDestroyOnLoad(this);
            s_instance = this;
        }

        public static string GetRandomTip()
        {
            string tip = string.Empty;
            if (!initialized)
            {
                Debug.LogError("TipText not initialized");
            }
            else if (s_instance.m_textTips.Count < 1)
            {
                Debug.LogError("TipText has no tips");
            }
            else
            {

                // The int overload of Random.Range excludes its maximum, so the index runs from 0
                // to Count - 1.
                int index = Random.Range(0, s_instance.m_textTips.Count);
                tip = s_instance.m_textTips[index];
            }
            return tip;
        }
    }
}
