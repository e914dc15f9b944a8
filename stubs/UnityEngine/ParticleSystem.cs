// Stand-in for UnityEngine.ParticleSystem: keeps play state on game time so a non-looping system stops after its duration; nothing is drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] private bool m_loop = true;
        [SerializeField] private float m_duration = 1f;
        [SerializeField] private Color m_startColor = Color.white;

        private bool m_playing;
        private bool m_paused;
        private float m_startTime;
        private float m_pausedAt;

        public bool loop
        {
            get { return m_loop; }
        }

        public Color startColor
        {
            get { return m_startColor; }
            set { m_startColor = value; }
        }

        /// <summary>
        /// True when never played, stopped, or a non-looping play has lasted its duration. A
        /// paused system is not stopped.
        /// </summary>
        public bool isStopped
        {
            get
            {
                if (m_paused)
                {
                    return false;
                }
                return !m_playing || (!m_loop && Time.time - m_startTime >= m_duration);
            }
        }

        /// <summary>
        /// Starts from time zero when stopped, goes on from a pause, and leaves a running system
        /// alone.
        /// </summary>
        public void Play()
        {
            if (m_paused)
            {
                m_startTime = Time.time - m_pausedAt;
                m_paused = false;
                m_playing = true;
            }
            else if (isStopped)
            {
                m_startTime = Time.time;
                m_playing = true;
            }
        }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
        }

        /// <summary>
        /// Moves the system t seconds on (from zero with restart) and leaves it paused there.
        /// </summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            float elapsed = (m_playing && !isStopped) ? Time.time - m_startTime : (m_paused ? m_pausedAt : 0f);
            m_pausedAt = restart ? t : elapsed + t;
            m_paused = true;
        }
    }
}
