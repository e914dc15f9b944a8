/*
 * Checks the save, experience, coin, damage and troop rules directly on data objects once
 * StartGame has loaded the game's data, without entering a dungeon. RoundTrip writes a GameSave to
 * XML text and parses it back, so a fact can compare what was written with what is read. The other
 * facts build or load data objects and set their private fields through Scenes.Set.
 */
using System.Collections.Generic;
using System.Xml;
using Dungeon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The save, experience and coin rules that the jobs rest on, on the data that start-up loads.
	/// </summary>
	public class RuleTests : GameTest
	{
		static VocationData Fighter => VocationData.GetVocation("Fighter");

		static GameSave RoundTrip(GameSave save)
		{
			XmlDocument doc = new XmlDocument();
			// The save's element becomes the document root. It is then serialized to text and
			// reparsed, so only what survives the text form is compared.
			doc.AppendChild(save.GetXml(doc));
			XmlDocument read = new XmlDocument();
			read.LoadXml(doc.OuterXml);
			return GameSave.ParseXml(read.DocumentElement);
		}

		[Fact]
		public void AWrittenSaveReadsBackTheSame()
		{
			StartGame();
			// The arguments are level 1, 50 gold and "Map" as the last map.
			GameSave save = GameSave.Create("Ann", 1, LineageData.GetLineages(LineageData.Scope.PLAYER)[0], Fighter,
				BipedModel.Sex.FEMALE, BipedModel.Hand.LEFT, 50, "Map");
			save.UpdateDungeonStars("Fighter", "Deep1", 2);
			// Academy6 is at index 5 of the academy array; after reading, the lessons before it
			// hold 1 and those after it hold 0.
			save.UpdateDungeonStars("Fighter", "Academy6", 2);

			GameSave read = RoundTrip(save);

			Assert.Equal(("Ann", "Fighter", "FEMALE", "LEFT"), (read.player.playerName, read.player.vocation, read.player.sex, read.player.hand));
			Assert.Equal(save.player.lineage, read.player.lineage);
			// Level 1 is stored as 1000 experience, the same total GetExperienceFromLevel gives
			// for level 1 below.
			Assert.Equal(1000, read.player.experience);
			Assert.Equal(save.player.plunders.ConvertAll(p => p.type + ":" + p.variant + ":" + p.gold),
				read.player.plunders.ConvertAll(p => p.type + ":" + p.variant + ":" + p.gold));
			// The 50 gold is held as a purse treasure among the plunders.
			Assert.Contains("Treasure:Purse:50", read.player.plunders.ConvertAll(p => p.type + ":" + p.variant + ":" + p.gold));
			Assert.Equal(save.player.readied.ConvertAll(r => r.plunder == null ? "-" : r.plunder.variant + r.autoUse),
				read.player.readied.ConvertAll(r => r.plunder == null ? "-" : r.plunder.variant + r.autoUse));
			Assert.Equal(new[] { 1, 1, 1, 1, 1, 2, 0, 0, 0 }, read.academy);
			Assert.False(read.graduated);
			Assert.Equal("Map", read.lastMap);
			Assert.Equal(2, read.GetDungeonStars("Deep1"));
		}

		[Fact]
		public void AnOlderPlayerVersionIsConverted()
		{
			StartGame();
			XmlDocument doc = new XmlDocument();
			// A version 1 player with an empty name, 375 experience, one scroll plunder and one
			// weak skill.
			doc.LoadXml("<player version=\"1\" name=\"\" lineage=\"Human\" sex=\"MALE\" hand=\"RIGHT\" vocation=\"Wizard\" experience=\"375\">" +
				"<plunders><plunder version=\"1\" type=\"Scroll\" variant=\"FireScroll\" degrade=\"0\" uses=\"2\" silver=\"0\" gold=\"0\" ruby=\"0\" /></plunders>" +
				"<skillWeak version=\"1\" type=\"SkillAssault\" variant=\"FireBolt\" degrade=\"0\" uses=\"0\" silver=\"0\" gold=\"0\" ruby=\"0\" /></player>");

			PlayerSave player = PlayerSave.ParseXml(doc.DocumentElement);

			// The empty name reads back as the default player name.
			Assert.Equal(PlayerSave.PLAYER_NAME_DEFAULT, player.playerName);
			Assert.Equal(500, player.experience);
			// The readied list has three slots: the weak skill first with auto-use on, an empty
			// middle slot, and the scroll last with auto-use off.
			Assert.Equal(3, player.readied.Count);
			Assert.Equal("FireBolt", player.readied[0].plunder.variant);
			Assert.True(player.readied[0].autoUse);
			Assert.Null(player.readied[1].plunder);
			Assert.Equal("FireScroll", player.readied[2].plunder.variant);
			Assert.False(player.readied[2].autoUse);
		}

		[Fact]
		public void ExperienceAndLevelConvertBothWaysAtTheCurvesEdges()
		{
			StartGame();
			int next;
			// Level 0 starts at 0 with 1000 needed for the next; level 1 starts at 1000 with 3500
			// for the next.
			Assert.Equal(0, VocationData.GetExperienceFromLevel(0, out next));
			Assert.Equal(1000, next);
			Assert.Equal(1000, VocationData.GetExperienceFromLevel(1, out next));
			Assert.Equal(3500, next);
			int top = VocationData.GetExperienceFromLevel(10, out next);
			// At level 10 the next total is -1, and asking for level 11 gives the same top total.
			Assert.Equal(-1, next);
			Assert.Equal(top, VocationData.GetExperienceFromLevel(11, out next));

			// The tune collects the traits of every level passed; the equipment list is passed by
			// reference, starting null.
			List<Plunder> equipment = null;
			Attributes tune = new Attributes();
			Assert.Equal(0, Fighter.GetLevelFromExperience(999, tune, ref equipment));
			Assert.Equal(1, Fighter.GetLevelFromExperience(1000, tune, ref equipment));
			Assert.Equal(9, Fighter.GetLevelFromExperience(top - 1, tune, ref equipment));
			Assert.Equal(10, Fighter.GetLevelFromExperience(top, tune, ref equipment));
			// Experience past the top stays at level 10.
			Assert.Equal(10, Fighter.GetLevelFromExperience(top * 2, tune, ref equipment));
			// Every level's tunes count, the tenth's too: 2 health a level.
			Assert.Equal(20, tune.GetTrait(TraitInfo.Kind.HEALTH));
		}

		[Fact]
		public void TreasurePaysAndConvertsCoinsAndRefusesMoreThanItHolds()
		{
			StartGame();
			Treasure treasure = Plunder.GetByData(Master.instance.emptyTreasure) as Treasure;
			// 1200 silver becomes 500 silver plus 70 gold, at 10 silver per gold. Converted gold
			// then counts 500 silver as 50 and the ruby as 100, for 220.
			treasure.Add(1200, 0, 1);
			Assert.Equal((500, 70, 1), (treasure.silver, treasure.gold, treasure.ruby));
			Assert.Equal(50 + 70 + 100, treasure.convertedGold);

			// 221 is one more than the 220 held, so the payment is refused and nothing changes.
			Assert.False(treasure.Pay(221));
			Assert.Equal((500, 70, 1), (treasure.silver, treasure.gold, treasure.ruby));

			// Paying 150 breaks the ruby: 70 + 100 = 170 gold, minus 150, leaves 20, and the
			// silver is untouched.
			Assert.True(treasure.Pay(150));
			Assert.Equal((500, 20, 0), (treasure.silver, treasure.gold, treasure.ruby));
			// Paying 60 takes the last 20 gold and 400 silver, worth 40 gold, leaving 100 silver.
			Assert.True(treasure.Pay(60));
			Assert.Equal((100, 0, 0), (treasure.silver, treasure.gold, treasure.ruby));

			// A ruby is broken into gold when gold and silver fall short.
			Treasure ruby = Plunder.GetByData(Master.instance.emptyTreasure) as Treasure;
			ruby.Add(0, 0, 1);
			Assert.True(ruby.Pay(50));
			Assert.Equal((0, 50, 0), (ruby.silver, ruby.gold, ruby.ruby));
		}

		[Fact]
		public void OngoingDamageIsLoweredByResistAndAZeroIntervalDealsNone()
		{
			StartGame();
			// A copy of the loaded asset is edited, so the private fields set below do not change
			// the shared resource.
			AspectInfo fire = Object.Instantiate(Resources.Load<AspectInfo>("Dungeon/Aspects/Fire"));
			AspectOngoingData ongoing = Scenes.Get<AspectOngoingData>(fire, "m_ongoingData");
			Scenes.Set(ongoing, "m_duration", 3);
			Scenes.Set(ongoing, "m_damage", 3);
			Scenes.Set(ongoing, "m_interval", 1);
			AssaultDamage damage = new AssaultDamage();
			Scenes.Set(damage, "m_aspect", fire);
			Attributes resist = new Attributes();
			// Fire resist of 2, taken off each tick's damage of 3.
			resist.TuneResist(new AspectTune(AspectInfo.Kind.FIRE, 2));

			// 3 less a resist of 2 on each of 4 ticks, times the hit point scale of 10.
			Assert.Equal(40, damage.CalculateDamage(null, null, null, resist).normalOngoing);
			AssaultData critical = ScriptableObject.CreateInstance<AssaultData>();
			Scenes.Set(critical, "m_damage", damage);
			BoostData boost = ScriptableObject.CreateInstance<BoostData>();
			Scenes.Set(boost, "m_criticalAssault", critical);
			// The critical boost's ongoing damage is computed the same way, also 40.
			Assert.Equal(40, damage.CalculateDamage(null, boost, null, resist).criticalBoost.boostOngoing);

			// With an interval of 0 the ongoing effect never completes and deals no damage,
			// however often it is polled.
			Scenes.Set(ongoing, "m_interval", 0);
			AspectOngoing ticks = new AspectOngoing(null, fire);
			Assert.False(ticks.IsComplete(resist, out int dealt));
			Assert.False(ticks.IsComplete(resist, out dealt));
			Assert.Equal(0, dealt);
		}

		[Fact]
		public void ATroopWithAnEmptyHenchmanEntryStillGivesItsLeader()
		{
			StartGame();
			TroopData troop = ScriptableObject.CreateInstance<TroopData>();
			Scenes.Set(troop, "m_leader", Resources.Load<ScriptableObject>("Dungeon/Monsters/Rat"));
			// One henchman entry left at its defaults; AddMonsters still yields exactly one
			// monster, the rat leader.
			Scenes.Set(troop, "m_henchmen", new List<TroopHenchman> { new TroopHenchman() });
			List<MonsterInterface> monsters = new List<MonsterInterface>();
			troop.AddMonsters(monsters);
			Assert.Equal("Rat", Assert.Single(monsters).name);
		}
	}
}
