/*
 * Serialized weapon boost. It holds the display prefix and suffix, a flat bonus that
 * CalculateAttack adds to the attack roll, and trait and resist tunes that Gadget.AccumulateTraits
 * applies. It can also name an assault used for an extra critical hit.
 */
using FunSound;
using QuareVia;
using WP8Native;
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
    /// <summary>
/// Weapon enchantment data.
/// </summary>
public class BoostData : ScriptableObject
{
	public const string RESOURCE_FOLDER = "Dungeon/Plunders/Boosts";

	#region Constructors

	[SerializeField, HeaderAttribute("Display")]
	string m_displayPrefix;

	[SerializeField]
	string m_displaySuffix;

	[SerializeField, TextArea(2, 5)]
	string m_description;

	[SerializeField, HeaderAttribute("Tunes")]
	int m_bonus;

	[SerializeField]
	List<TraitTune> m_baseTraits;

	[SerializeField]
	List<AspectTune> m_baseResists;

	/// <summary>
	/// When set, Attack adds a second critical hit in this assault's damage aspect and reports this
	/// assault as the hit assault.
	/// </summary>
	[SerializeField, HeaderAttribute("Critical")]
	AssaultData m_criticalAssault;

	#endregion Constructors


	#region Properties/Indexers

	public string displayPrefix
	{
		get
		{
			return this.m_displayPrefix;
		}
	}

	public string displaySuffix
	{
		get
		{
			return this.m_displaySuffix;
		}
	}

	public string description
	{
		get
		{
			return this.m_description;
		}
	}

	public int bonus
	{
		get
		{
			return this.m_bonus;
		}
	}

	public IEnumerable<TraitTune> baseTraits
	{
		get
		{
			return this.m_baseTraits;
		}
	}

	public IEnumerable<AspectTune> baseResists
	{
		get
		{
			return this.m_baseResists;
		}
	}

	public AssaultData criticalAssault
	{
		get
		{
			return this.m_criticalAssault;
		}
	}

	#endregion Properties/Indexers
}

}
