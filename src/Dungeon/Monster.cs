/*
 * Keeps per-monster save records, places monsters in a dungeon level within an experience budget,
 * and chooses each monster's actions on its turn. A MonsterFolioSave holds one MonsterVocationSave
 * per player vocation key, and its two totals are kept equal to the sum of those entries by the
 * Increment methods and by ParseXml. CreateInstance collects spawn locations into shared static
 * lists, and SetMonsters then fills them through AddMonster and InitializeMonster. Each turn,
 * InitializeUpdate adds the monster-to-player speed ratio to a counter, and StartNewAction spends
 * that counter to attack, move along a path or fall back to a random attack. MonsterData,
 * MonsterMelee and MonsterLevelList are serialized authoring data that feed these steps.
 */
using QuareVia;
using DraleLin;
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Dungeon
{
	/// <summary>
	/// Win and loss counts of one monster against one player vocation key, saved as a "vocation"
	/// element.
	/// </summary>
	public class MonsterVocationSave
	{
		/// <summary>
		/// GetXml writes this version, and ParseXml rejects every other value.
		/// </summary>
		const int SAVE_VERSION_LATEST = 1;

		string m_key;
		public int m_victories;
		public int m_defeats;

		/// <summary>
		/// Used only by ParseXml, which fills the fields afterwards through out parameters.
		/// </summary>
		private MonsterVocationSave()
		{
			m_key = string.Empty;
			m_victories = 0;
			m_defeats = 0;
		}

		public MonsterVocationSave(string key)
		{
			m_key = key;
			m_victories = 0;
			m_defeats = 0;
		}

		public string key { get { return m_key; } }

		public int victories { get { return m_victories; } }

		public int defeats { get { return m_defeats; } }

		public XmlElement GetXml(XmlDocument xmlDoc)
		{
			XmlElement xmlVocation = xmlDoc.CreateElement("vocation");
			XmlHelper.SetAttribute(xmlDoc, xmlVocation, "version", SAVE_VERSION_LATEST.ToString());
			XmlHelper.SetAttribute(xmlDoc, xmlVocation, "key", key);
			XmlHelper.SetAttribute(xmlDoc, xmlVocation, "victories", victories.ToString());
			XmlHelper.SetAttribute(xmlDoc, xmlVocation, "defeats", defeats.ToString());
			return xmlVocation;
		}

		/// <summary>
		/// Returns null on a wrong element name, a wrong version or an unreadable attribute, so a
		/// half-filled record never reaches the caller. Only the name and version cases are logged;
		/// a missing key, victories or defeats attribute returns null without a message.
		/// </summary>
		public static MonsterVocationSave ParseXml(XmlElement xmlVocation)
		{
			MonsterVocationSave save = new MonsterVocationSave();
			if (xmlVocation.Name != "vocation")
			{
				Debug.LogError("MonsterVocationSave name mismatch: " + xmlVocation.Name + " != vocation");
				return null;
			}
			int version;
			if (!QuareVia.XmlHelper.GetAttributeInt(xmlVocation, "version", out version) || version != SAVE_VERSION_LATEST)
			{
				Debug.LogError("MonsterVocationSave version mismatch: " + version + " != " + SAVE_VERSION_LATEST);
				return null;
			}
			// Reads straight into the new instance's private fields, which works because the
			// method is in the same class.
			if (!QuareVia.XmlHelper.GetAttributeString(xmlVocation, "key", out save.m_key))
				return null;
			if (!QuareVia.XmlHelper.GetAttributeInt(xmlVocation, "victories", out save.m_victories))
				return null;
			if (!QuareVia.XmlHelper.GetAttributeInt(xmlVocation, "defeats", out save.m_defeats))
				return null;
			return save;
		}

		public void IncrementVictories()
		{
			m_victories++;
		}

		public void IncrementDefeats()
		{
			m_defeats++;
		}
	}

	/// <summary>
	/// One monster's record: vocation entries plus running totals. The totals are not written by
	/// GetXml; ParseXml rebuilds them from the entries.
	/// </summary>
	public class MonsterFolioSave
	{
		const int SAVE_VERSION_LATEST = 2;
		/// <summary>
		/// Version 1 is still accepted, but ParseXml reads no vocations for it, so such a record
		/// loads with only its key and zero totals.
		/// </summary>
		const int SAVE_VERSION_CONVERT = 1;

		string m_key;
		/// <summary>
		/// Keyed by vocation key, and each entry's own key matches its dictionary key.
		/// </summary>
		Dictionary<string, MonsterVocationSave> m_vocations = new Dictionary<string, MonsterVocationSave>();
		int m_allVictories;
		int m_allDefeats;

		public MonsterFolioSave() { }

		public string key { get { return m_key; } }

		public int allVictories { get { return m_allVictories; } }

		public int allDefeats { get { return m_allDefeats; } }

		/// <summary>
		/// Logs and returns null when the monster or its key is missing; otherwise returns an empty
		/// record with zero totals.
		/// </summary>
		public static MonsterFolioSave Create(MonsterInterface monster)
		{
			MonsterFolioSave save = null;
			if (monster == null)
			{
				Debug.LogError("MonsterFolioSave monster missing");
			}
			else if (monster.key == null)
			{
				Debug.LogError("MonsterFolioSave monster key missing: " + monster.name);
			}
			else
			{
				save = new MonsterFolioSave();
				save.m_key = monster.key;
				save.m_allVictories = 0;
				save.m_allDefeats = 0;
			}
			return save;
		}

		public XmlElement GetXml(XmlDocument xmlDoc)
		{
			// Only the key and the vocation entries are written; allVictories and allDefeats are
			// recomputed on load.
			XmlElement xmlMonster = xmlDoc.CreateElement("monster");
			XmlHelper.SetAttribute(xmlDoc, xmlMonster, "version", SAVE_VERSION_LATEST.ToString());
			XmlHelper.SetAttribute(xmlDoc, xmlMonster, "key", key);
			XmlElement xmlVocations = XmlHelper.AppendElement(xmlDoc, xmlMonster, "vocations");
			foreach (MonsterVocationSave save in m_vocations.Values)
				xmlVocations.AppendChild(save.GetXml(xmlDoc));
			return xmlMonster;
		}

		/// <summary>
		/// Validates the name and the version, then for version 2 parses each vocation child and
		/// adds its counts to the totals. Any failure in a child discards the whole record.
		/// </summary>
		public static MonsterFolioSave ParseXml(XmlElement xmlMonster)
		{
			MonsterFolioSave save = new MonsterFolioSave();
			save.m_allVictories = 0;
			save.m_allDefeats = 0;

			if (xmlMonster.Name != "monster")
			{
				Debug.LogError("MonsterFolioSave name mismatch: " + xmlMonster.Name + " != monster");
				return null;
			}
			int version;
			if (!QuareVia.XmlHelper.GetAttributeInt(xmlMonster, "version", out version) || (version != SAVE_VERSION_LATEST && version != SAVE_VERSION_CONVERT))
			{
				Debug.LogError("MonsterFolioSave version mismatch: " + version + " != " + SAVE_VERSION_LATEST + " or " + SAVE_VERSION_CONVERT);
				return null;
			}
			if (!QuareVia.XmlHelper.GetAttributeString(xmlMonster, "key", out save.m_key))
				return null;

			if (version == SAVE_VERSION_LATEST)
			{
				XmlElement xmlVocations;
				if (!QuareVia.XmlHelper.GetElement(xmlMonster, "vocations", out xmlVocations))
					return null;
				// Replaces the field's dictionary, so only entries from this element are kept.
				save.m_vocations = new Dictionary<string, MonsterVocationSave>();
				foreach (XmlNode node in xmlVocations.ChildNodes)
				{
					// Any child that is not an element, such as a comment node, fails the whole
					// load.
					if (node == null || !(node is XmlElement))
					{
						Debug.LogError("MonsterFolioSave vocation element invalid: " + node.Name);
						return null;
					}
					MonsterVocationSave vocationSave = MonsterVocationSave.ParseXml(node as XmlElement);
					if (vocationSave == null)
						return null;
					// For a duplicate key, the first entry wins and the later one is logged and
					// dropped without adding to the totals. Example: two "x" entries with 3 and 5
					// victories give allVictories 3.
					if (!save.m_vocations.ContainsKey(vocationSave.key))
					{
						save.m_vocations.Add(vocationSave.key, vocationSave);
						save.m_allVictories += vocationSave.victories;
						save.m_allDefeats += vocationSave.defeats;
					}
					else
					{
						Debug.LogError("MonsterFolioSave vocation duplicate: " + vocationSave.key);
					}
				}
			}
			return save;
		}

		/// <summary>
		/// Creates the vocation entry on the first victory against that vocation. It raises both
		/// the entry and the total, which keeps allVictories equal to the sum of the entries. Needs
		/// a player with vocationData.
		/// </summary>
		public void IncrementVictories(Player player)
		{
			MonsterVocationSave save;
			if (!m_vocations.ContainsKey(player.vocationData.key))
			{
				save = new MonsterVocationSave(player.vocationData.key);
				m_vocations.Add(save.key, save);
			}
			else
			{
				save = m_vocations[player.vocationData.key];
			}
			save.IncrementVictories();
			m_allVictories++;
		}

		/// <summary>
		/// Mirrors IncrementVictories for defeats and keeps allDefeats equal to the sum of the
		/// entries.
		/// </summary>
		public void IncrementDefeats(Player player)
		{
			MonsterVocationSave save;
			if (!m_vocations.ContainsKey(player.vocationData.key))
			{
				save = new MonsterVocationSave(player.vocationData.key);
				m_vocations.Add(save.key, save);
			}
			else
			{
				save = m_vocations[player.vocationData.key];
			}
			save.IncrementDefeats();
			m_allDefeats++;
		}
	}

	/// <summary>
	/// A dungeon monster placed by SetMonsters and tracked in s_monsters while it is listed.
	/// </summary>
	public class Monster : Character
	{
		/// <summary>
		/// Cost limit for the path search toward the target; MOVE_PATH_MAX limits how much of that
		/// path one action may cover.
		/// </summary>
		const float SENSE_PATH_MAX = 15.0f;
		const float MOVE_PATH_MAX = 1.5f;

		// Pieces
		static ContainerCache s_monsterContainer;
		/// <summary>
		/// Spawn points registered by CreateInstance. They persist until DestroyInstances, and
		/// SetMonsters works on a copy.
		/// </summary>
		static List<RoleLocation> s_locations = new List<RoleLocation>();
		/// <summary>
		/// Kept in step with ListAdd and ListRemove through m_monsterAdded.
		/// </summary>
		static List<Monster> s_monsters = new List<Monster>();

		// Reset
		Attributes m_attributes;
		List<Melee> m_melees;
		float m_meleeRangeMin;
		MonsterInterface m_monsterInterface;
		AnimationModel m_animationModel;
		float m_moveRadius;
		bool m_monsterAdded;
		StatBar m_statBar;
		int m_experience;
		/// <summary>
		/// While positive, InitializeUpdate uses up one per call and skips the action.
		/// </summary>
		int m_delayTurns;
		/// <summary>
		/// Gains monster speed divided by player speed on each InitializeUpdate; StartNewAction
		/// spends 1 per action.
		/// </summary>
		float m_speedScaleTurn;
		/// <summary>
		/// Taken from the first InitializeUpdate target and not replaced afterwards.
		/// </summary>
		Character m_attackTarget;
		TargetRing m_targetRing;

		private Monster() { }

		public static List<Monster> monsters
		{
			// Returns a new list, so callers can iterate it while s_monsters changes.
			get { return new List<Monster>(s_monsters); }
		}

		/// <summary>
		/// Only records the location. The shared container is taken from the pool on the first call
		/// after each DestroyInstances.
		/// </summary>
		public static void CreateInstance(RoleLocation location)
		{
			if (s_monsterContainer == null)
			{
				s_monsterContainer = ContainerCache.ContainerPool.TakeFrom("Monsters", null);
				s_monsterContainer.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
			}
			s_locations.Add(location);
		}

		public static void DestroyInstances()
		{
			// Runs from the end, so if Release removes the monster from s_monsters, the indices
			// not yet visited stay valid.
			for (int i = s_monsters.Count - 1; i >= 0; i--)
				s_monsters[i].Release();
			s_monsterContainer = null;
			s_locations.Clear();
		}

		/// <summary>
		/// Troops are placed first, in order, and each is charged the experience of its level; the
		/// budget check runs after placement, so the troop that overspends is still placed.
		/// Example: budget 100 with troops of 40 and 70 leaves 60, then -10; the second troop
		/// stays, a warning is logged, and the random fill is skipped because experience is not
		/// positive.
		/// </summary>
		public static void SetMonsters(int playerLevel, int dungeonLevel, List<MonsterInterface> troops)
		{
			// Place locations
			List<RoleLocation> freeLocations = new List<RoleLocation>();
			// Copied so that AddMonster can remove taken spots without emptying s_locations.
			foreach (RoleLocation location in s_locations)
				freeLocations.Add(location);

			// Place any troop monsters
			MonsterList monsterList = Master.instance.monsterList;
			int experience = monsterList.GetExperienceBudget(playerLevel);
			for (int i = 0; i < troops.Count; i++)
			{
				MonsterInterface monster = troops[i];
				if (monster != null)
				{
					if (freeLocations.Count > 0)
					{
						AddMonster(freeLocations, monster);
						experience -= monsterList.GetExperience(monster.data.level);
						if (experience < 0)
						{
							Debug.LogWarning("Placed " + i + " of " + troops.Count + " troops before over experience budget");
							break;
						}
					}
					else
					{
						Debug.LogWarning("Placed " + i + " of " + troops.Count + " troops before running out of locations");
						break;
					}
				}
				else
				{
					Debug.LogWarning("Troop MonsterInterface empty");
				}
			}

			// Place remainging monsters until budget or locations
			while (experience > 0 && freeLocations.Count > 0)
			{
				int monsterExperience;
				// A null result ends the fill even if locations and budget remain.
				MonsterInterface monster = monsterList.GetMonster(dungeonLevel, experience, out monsterExperience);
				if (monster == null)
					break;

				AddMonster(freeLocations, monster);
				experience -= monsterExperience;
			}

			// Leftover experience at or above experienceMin means the level was not filled to
			// budget and is logged as a warning.
			if (experience >= monsterList.experienceMin)
			{
				if (freeLocations.Count < 1)
					Debug.LogWarning("Placed " + s_locations.Count + " monsters with " + experience + " experience remaining");
				else
					Debug.LogWarning("Placed " + s_monsters.Count + " of " + s_locations.Count + " monsters with " + experience + " experience remaining");
			}
			else
			{
				Debug.Log("Placed " + s_monsters.Count + " of " + s_locations.Count + " monsters with " + experience + " experience remaining");
			}
		}

		private static void AddMonster(List<RoleLocation> locations, MonsterInterface monster)
		{
			// Picks a free location uniformly at random and removes it, so no two monsters share a
			// spot.
			int index = UnityEngine.Random.Range(0, locations.Count);
			RoleLocation location = locations[index];
			locations.RemoveAt(index);

			Monster m = new Monster();
			m.InitializeMonster(location, monster);
			m.ListAdd();
		}

		/// <summary>
		/// The model must exist before InitializeCharacter receives it, and renderParent is used
		/// only after that call.
		/// </summary>
		protected void InitializeMonster(RoleLocation location, MonsterInterface info)
		{
			m_monsterInterface = info;
			MonsterData data = info.data;

			m_moveRadius = data.radius;

			m_attributes = data.GetTraits();

			// Model
			m_animationModel = info.InstantiateModel();

			// Character
			InitializeCharacter("Monster" + location.position, location.position, m_animationModel, data.scale, data.breadth);
			m_animationModel.transform.parent = renderParent.self.transform;
			m_animationModel.transform.localPosition = Vector3.zero;
			// Rotates the model about Z by the location's rotation plus 270, the same offset
			// ChangeFace uses.
			m_animationModel.transform.eulerAngles = new Vector3(0.0f, 0.0f, location.rotation + 270.0f);

			// Attributes
			MonsterList monsterList = Master.instance.monsterList;
			m_experience = monsterList.GetExperience(data.level);
			// Difficulty tuning runs before HEALTH is read, so it affects hit points; the result
			// is then multiplied by hitPointScale.
			monsterList.TuneDifficulty(m_attributes, Master.instance.tuneDifficulty);
			int hp = m_attributes.GetTrait(TraitInfo.Kind.HEALTH);
			SetHitPoints(hp * Master.instance.hitPointScale);

			// Assault
			m_melees = data.GetMelees();
			// Starts at 2.5 and drops to the smallest rangeMax among the melees, so it is never
			// above 2.5. Example: ranges 1.5 and 3.0 give 1.5.
			m_meleeRangeMin = 2.5f;
			foreach (Melee melee in m_melees)
			{
				// Only assault data index 0 of each melee is considered.
				float rangeMax = ((AssaultInterface)melee).GetAssaultData(0).rangeMax;
				if (rangeMax < m_meleeRangeMin)
					m_meleeRangeMin = rangeMax;
			}

			// Schedule
			m_speedScaleTurn = 0.0f;

			container.parent = s_monsterContainer;
		}

		protected override void Release()
		{
			// The model is destroyed immediately and the target ring dropped before the base
			// release runs.
			if (m_animationModel != null)
			{
				UnityEngine.Object.DestroyImmediate(m_animationModel.gameObject);
				m_animationModel = null;
			}
			DisableTarget();
			base.Release();
		}

		protected override void ListAdd()
		{
			// The base list is joined even when the flag shows this monster is already in
			// s_monsters; only the static list is guarded against a duplicate.
			base.ListAdd();
			if (!m_monsterAdded)
			{
				s_monsters.Add(this);
				m_monsterAdded = true;
			}
			else
			{
				Debug.LogWarning("Monster not added: " + name);
			}
		}

		protected override void ListRemove()
		{
			// Leaves s_monsters before the base list, the reverse of ListAdd.
			if (m_monsterAdded)
			{
				s_monsters.Remove(this);
				m_monsterAdded = false;
			}
			else
			{
				Debug.LogWarning("Monster not removed: " + name);
			}
			base.ListRemove();
		}

		public override void UpdateHitPoints(int points)
		{
			// Keeps the stat bar fill matched to the new hit points.
			base.UpdateHitPoints(points);
			UpdateStatBar();
		}

		#region Person

		public override string displayName { get { return m_monsterInterface.data.display; } }

		#endregion

		#region Piece

		public override void SetMapVisibility(BoolVisible visible)
		{
			// Seen once record
			if (visible == BoolVisible.SHOW && !activated)
				Master.instance.UpdateFolioMonster(GameScene.instance.player, m_monsterInterface, FolioSave.MonsterUpdate.SEEN);
			// Base set visibility
			base.SetMapVisibility(visible);
		}

		protected override void MapVisibilityChanged(BoolVisible visible)
		{
			// Any value other than SHOW hides the bar, and HideStatBar warns when no bar is
			// showing.
			if (visible == BoolVisible.SHOW)
				ShowStatBar(Color.red);
			else
				HideStatBar();
		}

		#endregion

		#region Character

		public override float targetRadius { get { return m_moveRadius; } }

		/// <summary>
		/// Stays targetable until destruction is queued.
		/// </summary>
		public override bool targetable { get { return !destroyQueued; } }

		public override Color targetColor { get { return Color.red; } }

		public override bool assaultable { get { return true; } }

		public override bool attacker { get { return true; } }

		protected override float moveSpeed { get { return 6.0f; } }

		protected override bool QueueDestruction()
		{
			// Experience is granted only when the base accepts the queueing, so a refused call
			// grants nothing.
			if (!base.QueueDestruction())
				return false;
			GameScene.instance.AddExperience(m_experience);
			return true;
		}

		protected override void ReadyDestruction()
		{
			// Base
			base.ReadyDestruction();

			// Create drop
			Plunder plunder = m_monsterInterface.data.GetDrop();
			// Plunder is reset to null when the drop cannot be created, so the tutorial check sees
			// only a drop that exists.
			if (plunder != null && !Drop.CreateInstance(mapPosition, plunder))
				plunder = null;

			// Update tutorials
			GameScene.instance.CheckMonsterTutorials(plunder);

			// Record victory
			Master.instance.UpdateFolioMonster(GameScene.instance.player, m_monsterInterface, FolioSave.MonsterUpdate.VICTORY);
		}

		public override bool PieceUpdate(Int2 showMin, Int2 showMax)
		{
			// The base update takes precedence; the AI runs only when the base reports nothing.
			if (base.PieceUpdate(showMin, showMax))
				return true;
			return StartNewAction();
		}

		public override bool ProcessTurn()
		{
			bool update = base.ProcessTurn();

			// Advances every non-null melee and reports true if the base or any melee reported a
			// change.
			for (int i = 0; i < m_melees.Count; i++)
			{
				Melee melee = m_melees[i];
				if (melee != null)
				{
					update |= melee.ProcessTurn();
				}
			}
			return update;
		}

		public override bool InitializeUpdate(Character target)
		{
			// ProcessTurn runs before the move and delay checks, so turn effects still advance on
			// a skipped turn.
			if (destroyQueued)
				return false;

			ProcessTurn();

			if (IsMoving())
			{
				Debug.LogError("Monster update init occured while moving");
				return false;
			}
			if (m_delayTurns > 0)
			{
				m_delayTurns--;
				return false;
			}
			if (m_attackTarget == null)
				m_attackTarget = target;

			// Schedule
			Attributes mStats = GetAttributes();
			Attributes pStats = GameScene.instance.player.GetAttributes();
			float mSpeed = mStats.GetTrait(TraitInfo.Kind.SPEED);
			float pSpeed = pStats.GetTrait(TraitInfo.Kind.SPEED);
			// Example: monster speed 6 and player speed 4 add 1.5, so the counter goes 1.5 (act,
			// 0.5), 2.0 (act, 1.0), 2.5 (act, 1.5). Only one action happens per call, so a surplus
			// builds up.
			m_speedScaleTurn += mSpeed / pSpeed;

			// Start a new action
			return StartNewAction();
		}

		public override void DisableTarget()
		{
			if (m_targetRing != null)
			{
				m_targetRing.Release();
				m_targetRing = null;
			}
		}

		public override bool EnableTarget()
		{
			// The first call creates the ring, and later calls turn an existing ring off.
			if (m_targetRing == null)
				m_targetRing = new TargetRing(targetColor, renderParent);
			else
				m_targetRing.SetEnable(false);
			return true;
		}

		public override bool IsUsable(Int2 userPos)
		{
			// Turns the ring on when it exists. Both branches return false.
			if (m_targetRing != null)
			{
				m_targetRing.SetEnable(true);
				return false;
			}
			else
			{
				Debug.LogError(name + " not interactive");
			}
			return false;
		}

		public override void HandleAssaultAction(Piece target, AssaultInterface assault)
		{
			// A target other than the player is logged but still handled by the base.
			if (target != GameScene.instance.player)
				Debug.LogError(name + " target is not player: " + target.name);
			base.HandleAssaultAction(target, assault);
		}

		public override int level { get { return 0; } }

		public override Attributes GetAttributes()
		{
			// Builds a new Attributes from m_attributes and applies the ongoing effects to that
			// one instead of the stored traits.
			Attributes attributes = new Attributes(m_attributes);
			attributes.TuneAttributes(ongoingAttributes);
			return attributes;
		}

		protected override bool StartMove()
		{
			// The moving animation starts only when the base move actually started.
			if (base.StartMove())
			{
				m_animationModel.SetMoving(true);
				return true;
			}
			return false;
		}

		protected override void EndMove(Int2 pos)
		{
			// Cleared before the base finishes the move.
			m_animationModel.SetMoving(false);
			base.EndMove(pos);
		}

		public override void ChangeFace(Int2 dir)
		{
			// Uses the same +270 offset as the rotation set at placement.
			m_animationModel.transform.eulerAngles = new Vector3(0.0f, 0.0f, GetFace(dir) + 270.0f);
		}

		protected override AudioClip HandleStep()
		{
			AudioClip clip = m_monsterInterface.data.stepAudio;
			if (clip == null)
				Debug.LogError("Monster step audio missing: " + m_monsterInterface.name);
			return clip;
		}

		protected override void HandleAttackPeak()
		{
			base.HandleAttackPeak();

			// Record defeat
			if (GameScene.instance.player.hitPoints < 1)
				Master.instance.UpdateFolioMonster(GameScene.instance.player, m_monsterInterface, FolioSave.MonsterUpdate.DEFEAT);
		}

		#endregion

		#region Helpers

		// Return true if starting new action (AI)
		private bool StartNewAction()
		{
			// Decision order: schedule gate, then the best attack, then a path move, then any
			// ready melee as a fallback.
			if (destroyQueued)
				return false;

			// Scheduled to go
			if (m_speedScaleTurn < 0.75f)
				return false;
			// Acts at 0.75 or more but subtracts a full 1, so a ratio just under 1 carries a debt.
			// Example at 0.8: 0.8 acts (-0.2), 0.6 waits, 1.4 acts (0.4).
			m_speedScaleTurn -= 1.0f;

			// Analyze ongoing conditions
			bool ongoingNoMove = false;
			bool ongoingForceMove = false;
			bool ongoingNoAssault = false;
			// Each flag is set if any one ongoing effect sets it.
			foreach (AspectOngoing ongo in ongoing)
			{
				AspectInfo info = ongo.info;
				ongoingNoMove |= info.ongoingData.noMove;
				ongoingNoAssault |= info.ongoingData.noAssault;
				ongoingForceMove |= info.ongoingData.forceMove;
			}

			// Find valid Melees
			List<Melee> availables = new List<Melee>();
			// When the monster is not visible on the map, availables stays empty, so only moving
			// is possible this action.
			if (visibleOnMap)
			{
				// Find melee matchups
				Attributes mStats = GetAttributes();
				// Needs m_attackTarget, which only InitializeUpdate assigns.
				Attributes pStats = m_attackTarget.GetAttributes();
				List<Melee> maxAvailables = new List<Melee>();
				int maxDamage = -1;
				int farDamage = -1;

				AssaultRollData rollData;
				AssaultDamageData damageData;
				foreach (Melee melee in m_melees)
				{
					Melee.Available avail = melee.AttackAvailable(this, mStats, m_attackTarget, pStats, out rollData, out damageData);
					if (avail == Melee.Available.READY)
					{
						availables.Add(melee);
						int damage = rollData.EstimateDamage(damageData);
						// maxAvailables keeps every ready melee tied for the highest estimated
						// damage.
						if (damage > maxDamage)
						{
							maxAvailables.Clear();
							maxAvailables.Add(melee);
							maxDamage = damage;
						}
						else if (damage == maxDamage)
						{
							maxAvailables.Add(melee);
						}
					}
					else if (avail == Melee.Available.TOO_FAR)
					{
						// farDamage keeps the best estimate among melees that are only too far
						// away.
						int damage = rollData.EstimateDamage(damageData);
						farDamage = Mathf.Max(farDamage, damage);
					}
				}

				// Random chance of not using best
				if (availables.Count > 1 && UnityEngine.Random.Range(0, 100) < 30)
					maxAvailables = availables;		// use all available assaults

				// Use best assault chance
				if (!ongoingNoAssault && !ongoingForceMove && maxAvailables.Count > 0)
				{
					// The roll uses a 0-99 value and picks the best assault only when it beats
					// this chance. Example: farDamage 8, maxDamage 4 gives 8*75/4-50 = 100, so the
					// monster always waits to close in; farDamage 2, maxDamage 4 gives -13, so it
					// always attacks. Without a reachable-if-closer assault the chance stays 0 and
					// only a roll of 0 makes it wait; a best damage of 0 counts as 1.
					int reallySmartChance = 0;
					// having farDamage gives a chance of waiting to get closer to player
					if (!ongoingNoMove && farDamage > 0)
						reallySmartChance = farDamage * 75 / Mathf.Max(1, maxDamage) - 50;
					int rollUseChance = UnityEngine.Random.Range(0, 100);
					if (rollUseChance > reallySmartChance)
					{
						// Random between best melee
						int index = UnityEngine.Random.Range(0, maxAvailables.Count);
						Melee m = maxAvailables[index];
						// A failed use is logged and control falls through to moving.
						if (m.UseAttack(this, m_attackTarget))
							return true;
						else
							Debug.LogError("Monster melee use failed: " + m.name);
					}
					else
					{
						// wait to get closer
					}
				}
			}

			// Find path for move
			if (!ongoingNoMove)
			{
				Int2 attackTargetPos = m_attackTarget.mapPosition;
				// The search stops once within the target's radius plus the shortest melee reach,
				// and it is capped at SENSE_PATH_MAX cost.
				float attackRangeMax = m_attackTarget.targetRadius + m_meleeRangeMin;
				PathStep mStart = new MapPathStep(m_mapPos, null, 0.0f);
				PathStep pStart = new MapPathStep(attackTargetPos, null, 0.0f);
				PathList path = PathList.FindPath(mStart, pStart, SENSE_PATH_MAX, new PathList.ValidStep(ValidPathPosition), attackRangeMax);
				if (path != null)
				{
					if (path.totalCost > SENSE_PATH_MAX)
						Debug.LogError("Monster returned path larger tham maximum");

					// Pushing the predecessor chain reverses it into start-to-end order.
					Stack<MapPathStep> trail = new Stack<MapPathStep>();
					for (MapPathStep step = path.lastStep as MapPathStep; step != null; step = step.previous as MapPathStep)
						trail.Push(step);

					MapPathStep prev = new MapPathStep(m_mapPos, null, 0.0f);
					float moveCost = 0.0f;
					// Takes steps while their summed cost stays within MOVE_PATH_MAX; the step at
					// the current position is skipped. m_moveDir ends up with only the last step
					// that fits, relative to the step before it. Example: steps costing 1.0 each
					// allow one step, because a second would total 2.0.
					while (trail.Count > 0)
					{
						MapPathStep step = trail.Pop();
						if (moveCost + step.cost > MOVE_PATH_MAX)
							break;
						if (step.pos != m_mapPos)
						{
							m_moveDir = step.pos - prev.pos;
							moveCost += step.cost;
							prev = step;
						}
					}
					// If the move cannot start, control falls through to the random melee.
					if (StartMove())
						return true;
				}
			}

			// Melee
			if (!ongoingNoAssault && availables.Count > 0)
			{
				// Picks any ready melee uniformly, which covers the cases skipped by the wait
				// roll, by forceMove or by a blocked move.
				int index = UnityEngine.Random.Range(0, availables.Count);
				Melee m = availables[index];
				if (m.UseAttack(this, m_attackTarget))
				{
					Debug.LogWarning("Monster random melee used: " + m_monsterInterface.name);
					return true;
				}
				else
					Debug.LogError("Monster random melee use failed: " + m.name);
			}

			return false;
		}

		#endregion

		#region Utility

		private void ShowStatBar(Color color)
		{
			if (m_statBar == null)
			{
				// The bar sits 0.6 above the model, with fill equal to hit points over maximum,
				// e.g. 30/40 gives 0.75.
				m_statBar = StatBar.Acquire(new Vector3(0.0f, 0.6f, 0.0f), color, renderParent);
				m_statBar.SetFill((float)hitPoints / (float)hitPointsMax);
			}
			else
			{
				Debug.LogWarning(name + "StatBar already showing");
			}
		}

		private void UpdateStatBar()
		{
			if (m_statBar != null)
				m_statBar.SetFill((float)hitPoints / (float)hitPointsMax);
		}

		private void HideStatBar()
		{
			// Releases and clears the bar so that the next ShowStatBar acquires a new one.
			if (m_statBar != null)
			{
				m_statBar.Release();
				m_statBar = null;
			}
			else
			{
				Debug.LogWarning(name + "StatBar already hidden");
			}
		}

		#endregion
	}

	// ================================================================================

	#region Monster

	[Serializable]
	public class MonsterMelee
	{
		/// <summary>
		/// Serialized settings for one monster attack; GetMelee turns them into a Melee.
		/// </summary>
		[Header("Assault")]
		[SerializeField]
		AssaultData m_assault;
		[SerializeField]
		BoostData m_boost;
		[Header("Animation")]
		[SerializeField]
		string m_animation;
		[SerializeField]
		bool m_showTrail;

		public AssaultData assault { get { return m_assault; } }

		public BoostData boost { get { return m_boost; } }

		public string animation { get { return m_animation; } }

		public bool showTrail { get { return m_showTrail; } }

		/// <summary>
		/// Null data is logged and returns null, and GetMelees adds that null to its list.
		/// </summary>
		public static Melee GetMelee(MonsterMelee data)
		{
			if (data != null)
				return Melee.Create(data);
			Debug.LogError("Melee data null");
			return null;
		}
	}

	// ================================================================================

	[Serializable]
	public class MonsterData
	{
		public const string MONSTER_SMALL_LAYER = "Small";
		public const string MONSTER_MEDIUM_LAYER = "Medium";
		public const string MONSTER_LARGE_LAYER = "Large";

		/// <summary>
		/// Serialized description of a monster type: display name, audio, traits, attacks, drops
		/// and size.
		/// </summary>
		[Header("Monster")]
		[SerializeField]
		string m_display;

		[Header("Audio")]
		[SerializeField]
		AudioClip m_stepClip;

		[Header("Traits")]
		[SerializeField]
		int m_level;
		[SerializeField]
		List<TraitTune> m_traitTunes;
		[SerializeField]
		List<AspectTune> m_resistTunes;

		[Header("Assaults")]
		[SerializeField]
		List<MonsterMelee> m_assaults;

		[Header("Drops")]
		[SerializeField]
		int m_dropPercent;
		[SerializeField]
		List<ScriptableObject> m_drops;

		/// <summary>
		/// Radius becomes targetRadius and so widens the reach of attackers' path searches; scale
		/// and breadth go to InitializeCharacter.
		/// </summary>
		[SerializeField]
		float m_scale = 1f;
		[SerializeField]
		float m_breadth = 1f;
		[SerializeField]
		float m_radius = 1f;

		public string display { get { return m_display; } }

		public int level { get { return m_level; } }

		public float scale { get { return m_scale; } }

		public float breadth { get { return m_breadth; } }

		public float radius { get { return m_radius; } }

		public AudioClip stepAudio { get { return m_stepClip; } }

		public IEnumerable<AspectTune> resists { get { return m_resistTunes; } }

		/// <summary>
		/// Checks run in order and only the first failure is logged.
		/// </summary>
		public bool Validate(string name)
		{
			if (string.IsNullOrEmpty(m_display))
				Debug.LogError("MonsterData " + name + " display name empty");
			else if (m_level < 0)
				Debug.LogError("MonsterData " + name + " level negative");
			else if (m_assaults == null || m_assaults.Count < 1)
				Debug.LogError("MonsterData " + name + " assaults empty");
			else
				return true;

			return false;
		}

		public Attributes GetTraits()
		{
			// Traits are applied before resists on a fresh Attributes.
			Attributes attributes = new Attributes();
			attributes.TuneTraits(m_traitTunes);
			attributes.TuneResists(m_resistTunes);
			return attributes;
		}

		public List<Melee> GetMelees()
		{
			List<Melee> melees = new List<Melee>();
			for (int i = 0; i < m_assaults.Count; i++)
			{
				MonsterMelee data = m_assaults[i];
				Melee melee = MonsterMelee.GetMelee(data);
				melees.Add(melee);
			}
			return melees;
		}

		public Plunder GetDrop()
		{
			Plunder plunder = null;
			// Roll 0-99 below m_dropPercent: 25 drops for rolls 0-24, so 25%; 0 never drops, and
			// 100 or more drops whenever the list has items.
			int chance = UnityEngine.Random.Range(0, 100);
			if (chance < m_dropPercent && m_drops.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, m_drops.Count);
				plunder = Plunder.GetByData(m_drops[index]);
			}
			return plunder;
		}
	}

	#endregion

	#region Monster List

	/// <summary>
	/// Monsters and bosses for one experience level, with that level's fixed cost and budget.
	/// </summary>
	[Serializable]
	public class MonsterLevelList
	{
		[SerializeField]
		int m_experience;
		[SerializeField]
		int m_experienceBudget;
		[SerializeField]
		List<ScriptableObject> m_monsters;
		[SerializeField]
		List<TroopData> m_bosses;

		/// <summary>
		/// Returns the count of entries, not the list itself.
		/// </summary>
		public int monsters { get { return m_monsters.Count; } }

		public int experience { get { return m_experience; } }

		public int experienceBudget { get { return m_experienceBudget; } }

		/// <summary>
		/// Adds every MonsterInterface entry even when its level differs, with a warning; other
		/// entries are logged and skipped, and each boss troop then appends its own items.
		/// </summary>
		public void AddListItems(int level, List<MonsterInterface> items)
		{
			for (int i = 0; i < m_monsters.Count; i++)
			{
				ScriptableObject item = m_monsters[i];
				if (item is MonsterInterface)
				{
					MonsterInterface monster = item as MonsterInterface;
					items.Add(monster);
					if (monster.data.level != level)
						Debug.LogWarning("MonsterInterface level mismatch: " + monster.name + " != " + level);
				}
				else if (item != null)
				{
					Debug.LogError("MonsterInterface missing: " + item.name);
				}
				else
				{
					Debug.LogError("Monster empty at level: " + level);
				}
			}
			for (int i = 0; i < m_bosses.Count; i++)
			{
				TroopData boss = m_bosses[i];
				if (boss != null)
					boss.AddListItems(level, items);
				else
					Debug.LogError("Boss empty at level: " + level);
			}
		}

		/// <summary>
		/// Picks an entry uniformly at random. experience is the list's fixed m_experience, or 0
		/// when the list is empty or the picked entry is not a MonsterInterface, in which case null
		/// is returned.
		/// </summary>
		public MonsterInterface GetMonster(out int experience)
		{
			if (m_monsters.Count < 1)
			{
				Debug.LogError("Experience level monster list empty: " + m_experience);
				experience = 0;
				return null;
			}

			int listIndex = UnityEngine.Random.Range(0, m_monsters.Count);
			MonsterInterface monster = m_monsters[listIndex] as MonsterInterface;
			if (monster != null)
			{
				experience = m_experience;
			}
			else
			{
				Debug.LogError("Experience level monster invalid: " + m_experience);
				experience = 0;
			}
			return monster;
		}
	}

	/// <summary>
	/// Serialized pair of a level adjustment and a chance, exposed read-only.
	/// </summary>
	[Serializable]
	public class MonsterSpawnChance
	{
		[SerializeField]
		int m_levelAdjust;
		[SerializeField]
		int m_chance;

		public int levelAdjust { get { return m_levelAdjust; } }
		public int chance { get { return m_chance; } }
	}
}
#endregion
