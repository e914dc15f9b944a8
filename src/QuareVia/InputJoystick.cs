namespace QuareVia
{
	/// <summary>
	/// An 8-way virtual stick, polled every frame through direction.
	/// </summary>
	public class InputJoystick : InputBase
	{
		public enum Direction
		{
			NONE,
			UL,
			U,
			UR,
			L,
			R,
			DL,
			D,
			DR,
		}

		private Direction m_direction = Direction.NONE;

		/// <summary>
		/// The held direction. Setting it is a touch on the stick: while the gate is closed it
		/// reads NONE; a held direction plays the click sound and reports the use.
		/// </summary>
		public Direction direction
		{
			get { return m_direction; }
			set
			{
				m_direction = accepted ? value : Direction.NONE;
				if (m_direction != Direction.NONE)
				{
					Used();
				}
			}
		}

		/// <summary>
		/// Lets go of any held direction.
		/// </summary>
		public void ResetEvent()
		{
			m_direction = Direction.NONE;
		}
	}
}
