/*
 * Wraps a prefab of particle systems as a positioned effect. Create instantiates it, parents and
 * places it, sets each renderer's sorting layer and order, and can start playback. An owner keeps
 * the instance in a field and calls UpdateCheck each frame; once the first particle system has
 * stopped, UpdateCheck destroys the object and nulls the field. Release destroys it at once.
 * OnEnable restarts playback if it had been started, so an effect resumes after being re-enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using QuareVia;

namespace Dungeon
{
    public class EffectAnim : MonoBehaviour
    {
        [Header("Effect")]
        [SerializeField] private bool m_playOnAwake;
        [SerializeField] private List<ParticleSystem> m_particleSystems;

        private bool m_playing = false;

        /// <summary>
        /// pos is an integer position in the parent's local space; z is always 0.
        /// </summary>
        public static EffectAnim Create(Int2 pos, EffectAnim prefab, string layer, int order, Transform parent)
        {
            EffectAnim obj = Instantiate(prefab);
            obj.Initialize(pos, layer, order, parent);
            return obj;
        }

        private void Initialize(Int2 pos, string layer, int order, Transform parent)
        {
            gameObject.transform.parent = parent;
            this.transform.localPosition = new Vector3(pos.x, pos.y, 0f);
            this.transform.localScale = Vector3.one;
            foreach (ParticleSystem system in m_particleSystems)
            {
                ParticleSystemRenderer renderer = system.GetComponent<ParticleSystemRenderer>();
                if (renderer != null)
                {
                    renderer.sortingLayerName = layer;
                    renderer.sortingOrder = order;
                }
                else
                {
                    Debug.LogError(gameObject.name + " particle renderer missing");
                }
                if (m_playOnAwake)
                {
                    // Simulate with time 0 and restart true resets each system to its start
                    // without touching children, then Play begins playback.
                    system.Simulate(0f, false, true);
                    system.Play();
                    // Records that playback began, so OnEnable restarts it after a disable.
                    m_playing = true;
                }
            }
        }

        void OnEnable()
        {
            if (m_playing)
            {
                foreach (var system in m_particleSystems)
                {
                    system.Play();
                }
            }
        }

        public static bool UpdateCheck(ref EffectAnim effectAnim)
        {
            if (effectAnim != null)
            {
                // Only the first system decides liveness, and an empty list counts as finished. If
                // that first system loops and never stops, the effect stays alive until Release.
                if (effectAnim.m_particleSystems.Count > 0 && !effectAnim.m_particleSystems[0].isStopped)
                {
                    return true;
                }
                else
                {
                    // The caller's field is nulled through ref, so it no longer holds the
                    // destroyed object.
                    DestroyImmediate(effectAnim.gameObject);
                    effectAnim = null;
                }
            }
            return false;
        }

        public static void Release(ref EffectAnim effectAnim)
        {
            if (effectAnim != null)
            {
                DestroyImmediate(effectAnim.gameObject);
                effectAnim = null;
            }
        }

        /// <summary>
        /// True as soon as any system has loop set; false for an empty list.
        /// </summary>
        public bool HasLoop()
        {
            foreach (ParticleSystem system in m_particleSystems)
            {
                if (system.loop) return true;
            }
            return false;
        }

        /// <summary>
        /// Applies sorting the same way Initialize does, without moving the effect or replaying it.
        /// </summary>
        public void SetOrder(string layer, int order)
        {
            foreach (ParticleSystem system in m_particleSystems)
            {
                ParticleSystemRenderer renderer = system.GetComponent<ParticleSystemRenderer>();
                if (renderer != null)
                {
                    renderer.sortingLayerName = layer;
                    renderer.sortingOrder = order;
                }
                else
                {
                    Debug.LogError(gameObject.name + " particle renderer missing");
                }
            }
        }

        private void SetVisual()
        {
        }
    }
}
