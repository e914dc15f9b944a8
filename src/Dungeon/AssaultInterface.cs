namespace Dungeon
{
	/// <summary>
	/// Source of an attack: its assault data, skill boost and animation, told when the attack has
	/// resolved.
	/// </summary>
	public interface AssaultInterface
	{
		string name { get; }
		BoostData boostData { get; }
		AssaultSkill GetSkillBoost(int level);
		AssaultData GetAssaultData(int level);
		/// <summary>
		/// False when there is no animation to play, and the attack resolves at once.
		/// </summary>
		bool GetAnimation(out string animation, out bool showTrail);
		void AssaultComplete();
	}
}
