using UnityEngine;

namespace Dungeon
{
	/// <summary>
	/// Base of the sprite rigs. It wraps the Animator, plays attacks and walking, and passes the
	/// clips' animation events ("Step", "AttackStart", "AttackPeak", "AttackEnd") to the owner's
	/// handler as strings.
	/// </summary>
	public abstract class AnimationModel : MonoBehaviour
	{
        public delegate void EventHandler(string eventName);

        /// <summary>
        /// Animator bool parameter that SetMoving sets.
        /// </summary>
        private const string MOVING = "Moving";

        /// <summary>
        /// May be unset; the model then stands still and TriggerAttack reports that nothing plays.
        /// </summary>
        [SerializeField][Header("Animation")]
        private Animator m_animator;

        private EventHandler m_eventHandler;

        /// <summary>
        /// The attack under way, handed to AttackStart and AttackEnd when the clip's events arrive.
        /// </summary>
        private string m_attackName;
        private bool m_attackTrail;

        protected Animator animator { get { return m_animator; } }

        public virtual bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Scale applies to both axes, breadth widens x only.
        /// </summary>
        public virtual void Initialize(float scale, float breadth, EventHandler eventHandler)
        {
            transform.localScale = new Vector3(scale * breadth, scale, 1f);
            m_eventHandler = eventHandler;
        }

        /// <summary>
        /// Draws the model as a black silhouette, for a monster not yet met.
        /// </summary>
        public abstract void Blackout();

        /// <summary>
        /// Plays the named attack state, whose events then drive the attack. Returns false when no
        /// such state can play (no animator, or no state of that name, as in a headless run); the
        /// caller then resolves the attack at once.
        /// </summary>
        public bool TriggerAttack(string animationName, bool trail)
        {
            if (m_animator == null || !m_animator.HasState(0, Animator.StringToHash(animationName)))
            {
                return false;
            }

            m_attackName = animationName;
            m_attackTrail = trail;
            m_animator.Play(animationName);
            return true;
        }

        public void SetMoving(bool moving)
        {
            if (m_animator != null)
            {
                m_animator.SetBool(MOVING, moving);
            }
        }

        protected virtual void AttackStart(string animationName, bool trail)
        {
        }

        protected virtual void AttackEnd(string animationName)
        {
        }

        /// <summary>
        /// Receiver of the clips' animation events.
        /// </summary>
        private void OnAnimationEvent(string eventName)
        {
            if (eventName == "AttackStart")
            {
                AttackStart(m_attackName, m_attackTrail);
            }
            else if (eventName == "AttackEnd")
            {
                AttackEnd(m_attackName);
            }

            if (m_eventHandler != null)
            {
                m_eventHandler(eventName);
            }
        }
	}
}
