/*
 * Keeps the player's running record of the explored world: total experience, total clears, the
 * plunders collected and the monsters met with their victory and defeat counts. GetXml writes all
 * of it as a "folio" element stamped with the latest version, and ParseXml rebuilds a folio from
 * such an element. Plunders and monsters are held in dictionaries keyed by each entry's key. Both
 * dictionaries stay null until parsing or a first add creates them, so every reader checks them
 * for null first.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

namespace Dungeon
{
	/// <summary>
	/// Represents the player's explored world.
	/// </summary>
	public class FolioSave
	{
		public const string FILE_NAME = "folio.txt";
		/// <summary>
		/// Saves are always written at the latest version; the older version is still accepted on
		/// load, but its experience and clears start at zero.
		/// </summary>
		private const int SAVE_VERSION_LATEST = 2;
		private const int SAVE_VERSION_CONVERT = 1;

		/// <summary>
		/// SEEN records the monster without changing any count, because UpdateMonster's switch has
		/// no case for it.
		/// </summary>
		public enum MonsterUpdate
		{
			SEEN,
			VICTORY,
			DEFEAT
		}

		private int m_overallExperience;
		private int m_overallClears;

		private Dictionary<string, PlunderFolioSave> plunders;
		private Dictionary<string, MonsterFolioSave> monsters;

		public FolioSave()
		{
		}

		#region properties

		public int overallExperience
		{
			get
			{
				return m_overallExperience;
			}
		}

		public int overallClears
		{
			get
			{
				return m_overallClears;
			}
		}

		#endregion

		/// <summary>
		/// The plunders and monsters containers are written even when empty or null, because
		/// ParseXml rejects a folio that lacks either one.
		/// </summary>
		public XmlElement GetXml(XmlDocument xmlDoc)
		{
			XmlElement xmlFolio = xmlDoc.CreateElement("folio");
			QuareVia.XmlHelper.SetAttribute(xmlDoc, xmlFolio, "version", SAVE_VERSION_LATEST.ToString());
			QuareVia.XmlHelper.SetAttribute(xmlDoc, xmlFolio, "experience", overallExperience.ToString());
			QuareVia.XmlHelper.SetAttribute(xmlDoc, xmlFolio, "clears", overallClears.ToString());

			XmlElement xmlPlunders = QuareVia.XmlHelper.AppendElement(xmlDoc, xmlFolio, "plunders");
			if(plunders != null)
			{
				foreach(PlunderFolioSave plunder in plunders.Values)
				{
					xmlPlunders.AppendChild(plunder.GetXml(xmlDoc));
				}
			}

			XmlElement xmlMonsters = QuareVia.XmlHelper.AppendElement(xmlDoc, xmlFolio, "monsters");
			if(monsters != null)
			{
				foreach(MonsterFolioSave monster in monsters.Values)
				{
					xmlMonsters.AppendChild(monster.GetXml(xmlDoc));
				}
			}
			return xmlFolio;
		}

		/// <summary>
		/// Returns null on any failure rather than a partial folio. For example, a version of 3
		/// logs an error and returns null, while 1 loads with both totals set to zero.
		/// </summary>
		public static FolioSave ParseXml(XmlElement xmlFolio)
		{
			FolioSave folio = new FolioSave();

			if(xmlFolio.Name != "folio")
			{
				Debug.LogError("FolioSave root name mismatch: " + xmlFolio.Name + "!=folio");
				return null;
			}

			int version;
			if(QuareVia.XmlHelper.GetAttributeInt(xmlFolio, "version", out version) == false
			   || (version != SAVE_VERSION_LATEST && version != SAVE_VERSION_CONVERT))
			{
				Debug.LogError("FolioSave version mismatch: " + version + " != " + SAVE_VERSION_LATEST + " or " + SAVE_VERSION_CONVERT);
				return null;
			}

			if(version == SAVE_VERSION_LATEST)
			{
				// The attributes are read straight into the new folio's fields through the out
				// parameters.
				if(QuareVia.XmlHelper.GetAttributeInt(xmlFolio, "experience", out folio.m_overallExperience) == false)
				{
					return null;
				}

				if(QuareVia.XmlHelper.GetAttributeInt(xmlFolio, "clears", out folio.m_overallClears) == false)
				{
					return null;
				}
			}
			else
			{
				folio.m_overallExperience = 0;
				folio.m_overallClears = 0;
			}

			XmlElement xmlPlunders;
			if(QuareVia.XmlHelper.GetElement(xmlFolio, "plunders", out xmlPlunders) == false)
			{
				return null;
			}

			folio.plunders = new Dictionary<string, PlunderFolioSave>();
			foreach(XmlNode child in xmlPlunders.ChildNodes)
			{
				// Any child that isn't an element, such as a text or comment node, fails the whole
				// load.
				if (child == null || child is XmlElement == false)
				{
					Debug.LogError("FolioSave plunder element invalid: " + child.Name);
					return null;
				}

				PlunderFolioSave plunder = PlunderFolioSave.ParseXml(child as XmlElement);
				if(plunder == null)
				{
					return null;
				}
				// On a duplicate key the first entry is kept, and the later one is logged and
				// dropped without stopping the load.
				if(folio.plunders.ContainsKey(plunder.key) == false)
				{
					folio.plunders.Add(plunder.key, plunder);
				}
				else
				{
					Debug.LogError("FolioSave plunder duplicate: " + plunder.key);
				}
			}

			XmlElement xmlMonsters;
			if(QuareVia.XmlHelper.GetElement(xmlFolio, "monsters", out xmlMonsters) == false)
			{
				return null;
			}

			folio.monsters = new Dictionary<string, MonsterFolioSave>();
			foreach(XmlNode child in xmlMonsters.ChildNodes)
			{
				if (child == null || child is XmlElement == false)
				{
					Debug.LogError("FolioSave monster element invalid: " + child.Name);
					return null;
				}

				MonsterFolioSave monster = MonsterFolioSave.ParseXml(child as XmlElement);
				if(monster == null)
				{
					return null;
				}
				if(folio.monsters.ContainsKey(monster.key) == false)
				{
					folio.monsters.Add(monster.key, monster);
				}
				else
				{
					Debug.LogError("FolioSave monster duplicate: " + monster.key);
				}
			}

			return folio;
		}

		/// <summary>
		/// Returns true only when a new key is added. A plunder that is already recorded, or one
		/// that Create turns into null, gives false with no warning.
		/// </summary>
		public bool AddPlunder(Plunder plunder)
		{
			if(plunder != null)
			{
				PlunderFolioSave entry = PlunderFolioSave.Create(plunder);

				if(entry != null)
				{
					if(plunders == null)
					{
						plunders = new Dictionary<string, PlunderFolioSave>();
					}

					if(plunders.ContainsKey(entry.key) == false)
					{
						plunders.Add(entry.key, entry);
						return true;
					}
				}
			}
			else
			{
				Debug.LogWarning("Folio add plunder missing");
			}
			return false;
		}

		/// <summary>
		/// Looks up the slot's slotKey among the plunder keys, and gives false when nothing has
		/// been recorded yet.
		/// </summary>
		public bool CheckPlunder(SlotInterface plunder)
		{
			if(plunders != null && plunder != null)
			{
				return plunders.ContainsKey(plunder.slotKey);
			}
			else if(plunder == null)
			{
				Debug.LogWarning("Folio check plunder missing");
			}
			return false;

		}

		/// <summary>
		/// The first call for a monster creates its entry whatever the action is, so even SEEN
		/// records it. The result is true whenever both the player and the monster are non-null.
		/// </summary>
		public bool UpdateMonster(Player player, MonsterInterface monster, MonsterUpdate action)
		{
			if(player != null && monster != null)
			{
				if(monsters == null)
				{
					monsters = new Dictionary<string, MonsterFolioSave>();
				}

				MonsterFolioSave monsterData;
				if(monsters.ContainsKey(monster.key) == false)
				{
					monsterData = MonsterFolioSave.Create(monster);
					monsters.Add(monsterData.key, monsterData);
				}
				else
				{
					monsterData = monsters[monster.key];
				}

				switch(action)
				{
					case(MonsterUpdate.VICTORY):
						monsterData.IncrementVictories(player);
						break;

					case(MonsterUpdate.DEFEAT):
						monsterData.IncrementDefeats(player);
						break;
				}
				return true;
			}
			else if(monster == null)
			{
				Debug.LogWarning("Folio add monster missing");
			}
			else
			{
				Debug.LogWarning("Folio add player missing");
			}
			return false;
		}

		/// <summary>
		/// Returns null for a monster with no entry yet; a warning is logged only when the argument
		/// itself is null.
		/// </summary>
		public MonsterFolioSave GetMonster(MonsterInterface monster)
		{
			if(monsters != null && monster != null && monsters.ContainsKey(monster.key))
			{
				return monsters[monster.key];
			}
			else if(monster == null)
			{
				Debug.LogWarning("Folio get monster missing");
			}
			return null;
		}

		public bool CheckMonster(MonsterInterface monster)
		{
			if(monsters != null && monster != null)
			{
				return monsters.ContainsKey(monster.key);
			}
			else if(monster == null)
			{
				Debug.LogWarning("Folio check monster missing");
			}
			return false;
		}

		/// <summary>
		/// Only positive amounts are added. Passing 0 or -5 logs a warning and leaves the total
		/// unchanged.
		/// </summary>
		public void UpdateExperience(int experience)
		{
			if(experience > 0)
			{
				m_overallExperience += experience;
			}
			else
			{
				Debug.LogWarning("Folio experience invalid: " + experience);
			}
		}

		/// <summary>
		/// Adds one clear per call, and the count has no upper limit.
		/// </summary>
		public void IncrementClears()
		{
			m_overallClears += 1;
		}
	}
}
