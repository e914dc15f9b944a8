/*
 * Serialized asset that defines a skill aspect: its plunder data, description, per-level aspects,
 * base cooldown, animation, trail flag and audio. GetAspect chooses which aspect applies at a
 * given level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    /// <summary>
    /// One inspector entry that links an unlock level to an aspect.
    /// </summary>
    [System.Serializable]
    public struct SkillAspectLevel
    {
	    [SerializeField]
	    private int m_level;
	    [SerializeField]
	    private AspectInfo m_aspect;
	    
        public int level
        {
            get
            {
                return m_level;
            }
        }
        
        public AspectInfo aspect
        {
            get
            {
                return m_aspect;
            }
        }
    }

    public class SkillAspectData : ScriptableObject
    {
	    public const string RESOURCE_FOLDER = "Dungeon/Plunders/Skills";
	    
        [SerializeField]
        private PlunderData m_plunder;
        [Header("Skill")]
        [SerializeField]
        [TextArea(2, 5)]
	    private string m_description;
	    [SerializeField]
	    private AspectInfo m_aspect;
        /// <summary>
        /// The entries GetAspect searches; their order only matters for ties.
        /// </summary>
        [SerializeField]
        private List<SkillAspectLevel> m_aspects;
        [SerializeField]
        private int m_baseCoolDown;
        
        [Header("Animation")]
        [SerializeField]
        private string m_animation;
        [SerializeField]
        private bool m_showTrail;
        
        [Header("Audio")]
        [SerializeField]
	    private AudioClip m_audioClip;
	    
        public SkillAspectData()
        {
        }

        public PlunderData plunder
        {
            get
            {
                return m_plunder;
            }
        }
        
        public string description
        {
            get
            {
                return m_description;
            }
        }

        public int baseCoolDown
        {
            get
            {
                return m_baseCoolDown;
            }
        }

        public string animation
        {
            get
            {
                return m_animation;
            }
        }
        
        public bool showTrail
        {
            get
            {
                return m_showTrail;
            }
        }

        public AudioClip audio
        {
            get
            {
                return m_audioClip;
            }
        }
        
        /// <summary>
        /// Returns the entry with the highest unlock level that is not above the given level. If
        /// none is unlocked, it returns the lowest-level entry and its level, so callers must
        /// compare skillLevel. Example: entries 1:A, 4:B and 7:C give B and 4 for level 5, and A
        /// and 1 for level 0. An empty list gives null and -1. Among equal levels, the first entry
        /// wins.
        /// </summary>
        public AspectInfo GetAspect(int level, out int skillLevel)
        {
            AspectInfo lowestAspect = null;
            int lowestLevel = -1;
            AspectInfo availableAspect = null;
            skillLevel = -1;

            foreach (SkillAspectLevel skillLevelInfo in m_aspects)
            {
                if ((lowestAspect == null) || (skillLevelInfo.level < lowestLevel))
                {
                    lowestAspect = skillLevelInfo.aspect;
                    lowestLevel = skillLevelInfo.level;
                }
                
                if ((level >= skillLevelInfo.level) && (skillLevel < skillLevelInfo.level))
                {
                    availableAspect = skillLevelInfo.aspect;
                    skillLevel = skillLevelInfo.level;
                }
            }
            
            if (availableAspect == null)
            {
                availableAspect = lowestAspect;
                skillLevel = lowestLevel;
            }
            
            return availableAspect;
        }
    }
}
