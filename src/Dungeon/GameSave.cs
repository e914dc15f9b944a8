/*
 * Holds one player's saved progress and converts it to and from XML. It stores the player record,
 * star ratings for the nine academy dungeons in an int array, a graduation flag, the last map and
 * a list of records for other dungeons. Create builds a fresh save from character choices, GetXml
 * writes a "save" element stamped with the current version, and ParseXml reads that same shape
 * back, returning null at the first missing or out-of-range part. Star reads and updates are
 * routed by location name: names starting with "Academy" go to the array through a 1-based number
 * suffix, and every other name goes to the dungeons list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using QuareVia;

namespace Dungeon
{
	public class GameSave
	{
		public const string ACADEMY_DUNGEON_NAME_PREFIX = "Academy";
		public const int ACADEMY_DUNGEON_COUNT = 9;
		/// <summary>
		/// Highest star rating. A parsed academy value outside 0..STAR_MAX rejects the save, and
		/// updates are clamped to it.
		/// </summary>
		public const int STAR_MAX = 3;

		/// <summary>
		/// GetXml writes this as the version attribute, and ParseXml rejects any save whose version
		/// differs, so raising it makes earlier saves unreadable.
		/// </summary>
		private const int SAVE_VERSION_LATEST = 1;
		private const string XML_ROOT_ELEMENT = "save";

		public PlayerSave player;
		/// <summary>
		/// Index 0 holds location "Academy1". IsAcademyComplete treats a value below 1 as not
		/// cleared.
		/// </summary>
		public int[] academy;
		public bool graduated;
		public string lastMap;
		public List<DungeonSave> dungeons;

		public static GameSave Create(string name, int level, LineageData lineage, VocationData vocation, BipedModel.Sex sex, BipedModel.Hand hand, int gold, string lastMap)
		{
			var gameSave = new GameSave();

			int levelOut;
			// PlayerSave stores the experience total matching the requested starting level.
			var exp = VocationData.GetExperienceFromLevel(level, out levelOut);

			List<PlunderSave> items;
			List<ReadySave> ready;
			vocation.InitialSave(out items, out ready);

			// Starting gold is carried as a Treasure item built from the master empty treasure and
			// appended to the vocation's initial items. Zero or negative gold adds no item.
			if (gold > 0)
			{
				var treasure = Plunder.GetByData(Master.instance.emptyTreasure) as Treasure;
				treasure.Add(0, gold, 0);
				items.Add(treasure.GetSave());
			}

			gameSave.player = PlayerSave.Create(name, lineage, vocation, sex, hand, exp, items, ready);
			gameSave.academy = new int[Dungeon.GameSave.ACADEMY_DUNGEON_COUNT];
			// A level above 1 marks the save graduated with every academy dungeon at one star.
			// Level 1 gives indices 0-4 one star, i.e. {1,1,1,1,1,0,0,0,0}. Level 0 or below
			// leaves every entry at 0.
			gameSave.graduated = level > 1;
			for (int i = 0; i < Dungeon.GameSave.ACADEMY_DUNGEON_COUNT; ++i)
			{
				gameSave.academy[i] = gameSave.graduated || (level > 0 && i <= 4) ? 1 : 0;
			}
			gameSave.lastMap = lastMap;
			gameSave.dungeons = new List<DungeonSave>();
			return gameSave;
		}

		//
		// XML Save
		//

		public XmlElement GetXml(XmlDocument xmlDoc)
		{
			// player, academy (nine entries) and dungeons must already be set, as Create or
			// ParseXml leave them. The academy element carries a diploma attribute plus attributes
			// I0..I8, and the dungeons element carries lastMap plus one child per dungeon record.
			var xmlRoot = xmlDoc.CreateElement(XML_ROOT_ELEMENT);
			XmlHelper.SetAttribute(xmlDoc, xmlRoot, "version", SAVE_VERSION_LATEST.ToString());

			xmlRoot.AppendChild(player.GetXml(xmlDoc));

			var xmlAcademy = XmlHelper.AppendElement(xmlDoc, xmlRoot, "academy");
			XmlHelper.SetAttribute(xmlDoc, xmlAcademy, "diploma", graduated.ToString());
			for (int i = 0; i < GameSave.ACADEMY_DUNGEON_COUNT; ++i)
			{
				XmlHelper.SetAttribute(xmlDoc, xmlAcademy, "I" + i, academy[i].ToString());
			}

			var xmlDungeons = XmlHelper.AppendElement(xmlDoc, xmlRoot, "dungeons");
			XmlHelper.SetAttribute(xmlDoc, xmlDungeons, "lastMap", lastMap);

			foreach (var dungeon in dungeons)
			{
				xmlDungeons.AppendChild(dungeon.GetXml(xmlDoc));
			}

			return xmlRoot;
		}

		public static GameSave ParseXml(XmlElement xmlRoot)
		{
			GameSave gameSave = new GameSave();
			bool success;
			int version = 0;

			// Every failure below returns null rather than a partly filled save, so callers must
			// check the result.
			if (xmlRoot.Name != XML_ROOT_ELEMENT)
			{
				Debug.LogError("GameSave root name mismatch: " + xmlRoot.Name + "!=" + XML_ROOT_ELEMENT);
				return null;
			}

			success = XmlHelper.GetAttributeInt(xmlRoot, "version", out version);
			if (!success || version != SAVE_VERSION_LATEST)
			{
				Debug.LogError("GameSave version mismatch: " + version + "!=" + SAVE_VERSION_LATEST);
				return null;
			}

			XmlElement elemPlayer;
			success = XmlHelper.GetElement(xmlRoot, "player", out elemPlayer);
			if (!success)
			{
				Debug.LogError("GameSave player missing");
				return null;
			}

			gameSave.player = PlayerSave.ParseXml(elemPlayer);
			if (gameSave.player == null)
				return null;

			XmlElement elemAcademy;
			success = XmlHelper.GetElement(xmlRoot, "academy", out elemAcademy);
			if (!success)
			{
				Debug.LogError("GameSave academy missing");
				return null;
			}

			// A missing or unreadable diploma attribute is not fatal; it defaults to not
			// graduated.
			success = XmlHelper.GetAttributeBoolean(elemAcademy, "diploma", out gameSave.graduated);
			if (!success)
			{
				gameSave.graduated = false;
			}

			gameSave.academy = new int[GameSave.ACADEMY_DUNGEON_COUNT];
			for (int i = 0; i < GameSave.ACADEMY_DUNGEON_COUNT; ++i)
			{
				// Each of I0..I8 must exist and lie in 0..STAR_MAX. A missing attribute returns
				// null without a log entry here.
				success = XmlHelper.GetAttributeInt(elemAcademy, "I" + i, out gameSave.academy[i]);
				if (!success)
				{
					return null;
				}
				if (gameSave.academy[i] < 0 || gameSave.academy[i] > STAR_MAX)
				{
					Debug.LogError("GameSave academy stars invalid");
					return null;
				}
			}

			XmlElement elemDungeons;
			success = XmlHelper.GetElement(xmlRoot, "dungeons", out elemDungeons);
			if (!success)
			{
				Debug.LogError("GameSave dungeons missing");
				return null;
			}

			success = XmlHelper.GetAttributeString(elemDungeons, "lastMap", out gameSave.lastMap);
			if (!success)
			{
				Debug.LogError("GameSave last map missing");
				return null;
			}

			gameSave.dungeons = new List<DungeonSave>();
			// Every child of the dungeons element must be an element that DungeonSave.ParseXml
			// accepts. A non-element child, such as an XML comment, rejects the whole save.
			foreach (XmlNode node in elemDungeons.ChildNodes)
			{
				if (node == null || !(node is XmlElement))
				{
					Debug.LogError("GameSave academy node invalid: " + node.Name);
					return null;
				}

				var dungeonSave = DungeonSave.ParseXml(node as XmlElement);
				if (dungeonSave == null)
					return null;

				gameSave.dungeons.Add(dungeonSave);
			}
			return gameSave;
		}

		//
		// Academy and Dungeons
		//

		public bool IsAcademyComplete(out bool hasDiploma)
		{
			hasDiploma = false;

			// A missing array counts as incomplete and clears the graduation flag.
			if (academy == null)
			{
				Debug.LogError("Academy complete missing");
				graduated = false;
				return false;
			}

			// The first loop stops at the first dungeon below one star and clears graduated. The
			// second loop resumes at that index and zeroes any later dungeon that has stars, which
			// enforces in-order clearing. Example: {1,1,0,2,...} stops at index 2, sets index 3 to
			// 0 and returns false.
			var complete = true;
			var i = 0;
			for (; i < GameSave.ACADEMY_DUNGEON_COUNT; ++i)
			{
				if (academy[i] < 1)
				{
					complete = false;
					graduated = false;
					break;
				}
			}

			// Validate remaining values
			for (; i < GameSave.ACADEMY_DUNGEON_COUNT; ++i)
			{
				if (academy[i] > 0)
				{
					Debug.LogError("Academy complete dungeon out of order: " + i);
					academy[i] = 0;
				}
			}

			// hasDiploma reports graduated after the adjustments above.
			hasDiploma = graduated;
			return complete;
		}

		/// <summary>
		/// Sets graduated only when the academy is complete and no diploma was given yet. Otherwise
		/// it logs and leaves state as IsAcademyComplete adjusted it.
		/// </summary>
		public void HandOutDiploma()
		{
			bool hasDiploma;
			if (!IsAcademyComplete(out hasDiploma))
			{
				Debug.LogError("Diploma academy incomplete");
				return;
			}
			if (hasDiploma)
			{
				Debug.LogError("Diploma already received");
				return;
			}

			graduated = true;
		}

		public int GetDungeonStars(string location)
		{
			if (string.IsNullOrEmpty(location))
			{
				Debug.LogError("Get dungeon location missing");
				return 0;
			}

			// Other names are matched exactly against the dungeons list, and an unknown location
			// gives 0 stars.
			if (location.StartsWith(ACADEMY_DUNGEON_NAME_PREFIX))
			{
				return GetAcademyStars(location);
			}

			if (dungeons == null)
			{
				Debug.LogError("Get dungeons missing");
				return 0;
			}

			foreach (var dungeon in dungeons)
			{
				if (dungeon.location == location)
					return dungeon.stars;
			}
			return 0;
		}

		public void UpdateDungeonStars(string vocation, string location, int stars)
		{
			if (string.IsNullOrEmpty(location))
			{
				Debug.LogError("Update dungeon location missing");
				return;
			}

			// Stars are clamped first, so -2 becomes 0 and 5 becomes 3.
			stars = ClampStars(stars);

			// A full-star result increments the master folio clear count for academy and other
			// dungeons alike, before routing.
			if (stars == STAR_MAX)
			{
				Master.instance.IncrementFolioClears();
			}

			if (location.StartsWith(ACADEMY_DUNGEON_NAME_PREFIX))
			{
				UpdateAcademyStars(location, stars);
				return;
			}

			if (dungeons == null)
			{
				Debug.LogError("Update dungeons missing");
				return;
			}

			DungeonSave dungeonSave = null;

			foreach (var dungeon in dungeons)
			{
				if (dungeon.location == location)
				{
					dungeonSave = dungeon;
					break;
				}
			}

			// The first result for a location adds a new record, and later results go through
			// UpdateStars.
			if (dungeonSave == null)
			{
				dungeonSave = new DungeonSave(location, stars);
				dungeons.Add(dungeonSave);
			}
			else
			{
				dungeonSave.UpdateStars(stars);
			}

			// Per-vocation clears are counted only on dungeons-list records, not for academy
			// locations.
			if (stars == STAR_MAX)
			{
				dungeonSave.IncrementClears(vocation);
			}
		}

		private int GetAcademyStars(string location)
		{
			if (academy == null)
			{
				Debug.LogError("Get academy missing");
				return 0;
			}

			int index;
			// The suffix is a 1-based number: "Academy1" reads academy[0] and "Academy9" reads
			// academy[8]. A non-numeric or out-of-range suffix returns 0.
			if (!System.Int32.TryParse(location.Substring(ACADEMY_DUNGEON_NAME_PREFIX.Length), out index))
			{
				Debug.LogError("Get academy index missing: " + location);
				return 0;
			}

			if (index < 1 || index > ACADEMY_DUNGEON_COUNT)
			{
				Debug.LogError("Get academy index invalid: " + location);
				return 0;
			}

			return academy[index - 1];
		}

		private void UpdateAcademyStars(string location, int stars)
		{
			if (academy == null)
			{
				Debug.LogError("Update academy missing");
				return;
			}

			int index;
			if (!System.Int32.TryParse(location.Substring(ACADEMY_DUNGEON_NAME_PREFIX.Length), out index))
			{
				Debug.LogError("Update academy index missing: " + location);
				return;
			}

			if (index < 1 || index > ACADEMY_DUNGEON_COUNT)
			{
				Debug.LogError("Update academy index invalid: " + location);
				return;
			}

			if (stars < 0 || stars > STAR_MAX)
			{
				Debug.LogWarning("Update academy stars clamped: " + stars);
			}

			// The stored value is only ever raised, so a worse rerun keeps the best rating: stored
			// 2 with a new 1 stays 2.
			if (academy[index - 1] < stars)
			{
				academy[index - 1] = Mathf.Clamp(stars, 0, STAR_MAX);
			}
		}

		private int ClampStars(int stars)
		{
			// A value below 1 becomes 0 and a value above STAR_MAX becomes STAR_MAX, each with a
			// warning; values 1..3 pass unchanged.
			if (stars < 1)
			{
				Debug.LogWarning("Update stars < 1: " + stars);
				stars = 0;
			}
			else
			if (stars > Dungeon.GameSave.STAR_MAX)
			{
				Debug.LogWarning("Update stars clamped: " + stars);
				stars = Dungeon.GameSave.STAR_MAX;
			}
			return stars;
		}
	}
}
