/*
 * Exercises the store through its slot lists and confirm popup, then checks the result in
 * save_0.txt. OpenStore plays slot 0 with the given gold and an optional change to the save, then
 * moves from the map to the store. SelectList, Row and Action find the showing list and row by
 * their labels, and Confirm accepts the popup. Saved reloads the save file and flattens its
 * plunders into one string, so a single assert covers the whole inventory. The last test opens the
 * item folio from the title instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Dungeon;
using QuareVia;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// The store's jobs (buy, refill, repair, sell, equip, leave) and the item folio.
	/// </summary>
	public class StoreTests : GameTest
	{
		/// <summary>Plays slot 0 as MapTests does and goes from the map to the store.</summary>
		static StoreScene OpenStore(int gold, Action<GameSave> change = null)
		{
			MapTests.PlaySlot0(0, gold, change);
			Object.FindObjectOfType<MapScene>().ButtonStore();
			MapTests.Settle();
			return Object.FindObjectOfType<StoreScene>();
		}

		static void AddToSave(GameSave save, string type, string variant)
		{
			save.player.plunders.Add(Plunder.GetByName(type, variant).GetSave());
		}

		static void SelectList(string label)
		{
			// First throws if no list carries that label, which fails the test.
			Object.FindObjectsOfType(typeof(SlotListModel)).Cast<SlotListModel>().First(l => l.slotObj.listName == label).OnListButton();
		}

		/// <summary>The showing item row of that name.</summary>
		static SlotItemModel Row(string name)
		{
			return Object.FindObjectsOfType(typeof(SlotItemModel)).Cast<SlotItemModel>().First(r => Scenes.Get<Text>(r, "m_displayName").text == name);
		}

		static string Action(string name)
		{
			SlotItemModel row = Row(name);
			Text button = Scenes.Get<Text>(row, "m_actionButtonText");
			// A row shows either an action button or a plain label; whichever is active in the
			// hierarchy holds the text the player sees.
			return button.gameObject.activeInHierarchy ? button.text : Scenes.Get<Text>(row, "m_actionLabelText").text;
		}

		static void Confirm(StoreScene store)
		{
			Scenes.Get<PopupOneModel>(store, "m_confirmPopup").ButtonOptionOne();
		}

		static Inventory Inventory(StoreScene store) => Scenes.Get<Player>(store, "m_player").inventory;

		/// <summary>The plunders in save_0.txt: each variant with its gold, uses or wear.</summary>
		string Saved
		{
			get
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(Path.Combine(m_dataPath, "save_0.txt"));
				// Each entry is the variant followed by gold + uses + degrade summed, so a 20-gold
				// purse reads Purse20 and a 3-use potion Potion3. Entries are joined with commas
				// in save order.
				return string.Join(",", GameSave.ParseXml(doc.DocumentElement).player.plunders.Select(p => p.variant + (p.gold + p.uses + p.degrade)));
			}
		}

		[Fact]
		public void BuyingSpendsTheGoldAndSavesTheItemButNotWhatIsTooDear()
		{
			StoreScene store = OpenStore(50);
			SelectList("Weapons");
			Row("Staff").OnActionButton();
			Confirm(store);

			// Buying the staff from 50 gold leaves Purse20, so the staff costs 30.
			Assert.Equal("Potion3,Purse20,Leather0,Boots0,Sword0,Staff0", Saved);
			SelectList("Rings");
			Assert.Equal("Cost 60", Action("Iron Ring"));
			Row("Iron Ring").OnActionButton();
			Assert.False(MapTests.Shows("Do you wish to buy"));
			// The ring costs 60, more than the 20 left, so no buy prompt appears.
			Assert.False(MapTests.Shows("Gold Ring"));
		}

		[Fact]
		public void RefillingTopsThePotionsUpToTwenty()
		{
			StoreScene store = OpenStore(100);
			// Topping 3 potions up to 20 costs 85 for 17, which is 5 each; 100 gold then leaves
			// 15.
			Assert.Equal("Buy 85", Action("Potion"));
			Row("Potion").OnActionButton();
			Confirm(store);

			Assert.Equal("Potion20,Purse15,Leather0,Boots0,Sword0", Saved);
		}

		[Fact]
		public void RepairingAWornItemPaysForItsWear()
		{
			StoreScene store = OpenStore(50, save => save.player.plunders[1].degrade = 40);
			SelectList("Repair");
			// Wear 40 on the armour costs 12, so 50 − 12 leaves 38 and the repaired armour drops
			// off the Repair list.
			Assert.Equal("Repair 12", Action("Leather Armor"));
			Row("Leather Armor").OnActionButton();
			Confirm(store);

			Assert.Equal("Potion3,Purse38,Leather0,Boots0,Sword0", Saved);
			Assert.False(MapTests.Shows("Leather Armor"));
		}

		[Fact]
		public void SellingPaysAQuarterButTheLastDefaultItemStays()
		{
			StoreScene store = OpenStore(0, save => AddToSave(save, "Primary", "Staff"));
			SelectList("Weapons");
			// A quarter of the staff's 30, rounded down, is 7.
			Assert.Equal("Sell 7", Action("Staff"));
			Row("Staff").OnActionButton();
			Confirm(store);
			Assert.Equal("Potion3,Purse7,Leather0,Boots0,Sword0", Saved);

			SelectList("Boots");
			Assert.Equal("Cannot sell last", Action("Boots"));
			Row("Boots").OnActionButton();
			Assert.False(MapTests.Shows("Do you wish to sell"));
		}

		[Fact]
		public void SellingTheWornRingWearsTheNextWithItsTraits()
		{
			StoreScene store = OpenStore(0, save => { AddToSave(save, "Ring", "IronRing"); AddToSave(save, "Ring", "GoldRing"); });
			SelectList("Rings");
			Row("Iron Ring").OnActionButton();
			Confirm(store);
			// Once the iron ring is sold, the gold ring is worn and the inventory's health trait
			// becomes 3.
			Assert.Equal(3, Inventory(store).attributes.GetTrait(TraitInfo.Kind.HEALTH));
		}

		[Fact]
		public void EquippingPutsTheItemFirstButNotAScroll()
		{
			StoreScene store = OpenStore(0, save => { AddToSave(save, "Primary", "Staff"); AddToSave(save, "Scroll", "FireScroll"); });
			SelectList("Weapons");
			Row("Staff").OnItemButton();
			store.ButtonEquip();
			// The equipped staff now comes before the sword in the save.
			Assert.Equal("Potion3,Purse0,Leather0,Boots0,Staff0,Sword0,FireScroll3", Saved);

			SelectList("Scrolls");
			Row("Fire Scroll").OnItemButton();
			Assert.False(Scenes.Get<InputButton>(store, "m_equipButton").uiButton.interactable);
		}

		[Fact]
		public void LeavingIsRefusedOverSixOfAKindAndBuyingAtSix()
		{
			StoreScene store = OpenStore(100);
			SelectList("Weapons");
			// Five more swords plus the starting one make six primaries, so buying the staff is
			// refused.
			Inventory(store).GetSlotChoices(SlotData.Kind.PRIMARY).AddRange(Enumerable.Range(0, 5).Select(i => Plunder.GetByName("Primary", "Sword")));
			Row("Staff").OnActionButton();
			Assert.True(MapTests.Shows("You have the maximum of these items"));
			Confirm(store);

			// A seventh sword blocks leaving; removing the one at index 6 brings the count back to
			// six, and leaving then goes to the Academy.
			Inventory(store).GetSlotChoices(SlotData.Kind.PRIMARY).Add(Plunder.GetByName("Primary", "Sword"));
			SceneExitModel exit = Object.FindObjectOfType<SceneExitModel>();
			exit.ButtonExit();
			MapTests.Settle();
			Assert.True(MapTests.Shows("You must sell extras before exiting the store"));
			Assert.Equal("Store", MapTests.Scene);

			Confirm(store);
			Inventory(store).GetSlotChoices(SlotData.Kind.PRIMARY).RemoveAt(6);
			exit.ButtonExit();
			MapTests.Settle();
			Assert.Equal("Academy", MapTests.Scene);
		}

		[Fact]
		public void TheFolioListsEachItemOwnedCommonOrRareAndExitsToTheTitle()
		{
			StartGame();
			RunUntil(() => MapTests.Scene == "Title" && !InterfaceStack.inTransition);
			// Recording the staff in the folio marks it Owned. The sword stays Common, and the
			// rare ring never owned hides its name and details.
			Master.instance.AddFolioPlunder(Plunder.GetByName("Primary", "Staff"));
			Object.FindObjectOfType<TitleScene>().ButtonPlunderFolio();
			MapTests.Settle();

			SelectList("Weapons");
			Assert.Equal(("Owned", "Common"), (Action("Staff"), Action("Sword")));
			SelectList("Rings");
			Assert.Equal(("Common", "Rare"), (Action("Iron Ring"), Action("UNKNOWN NAME")));
			Row("UNKNOWN NAME").OnItemButton();
			Assert.Contains("No information", Scenes.Get<Text>(Scenes.Get<SlotDetailModel>(Object.FindObjectOfType<PlunderScene>(), "m_detailModel"), "m_text").text);
			Row("Iron Ring").OnItemButton();
			Assert.Contains("Iron Ring", Scenes.Get<Text>(Scenes.Get<SlotDetailModel>(Object.FindObjectOfType<PlunderScene>(), "m_detailModel"), "m_text").text);

			Object.FindObjectOfType<SceneExitModel>().ButtonExit();
			MapTests.Settle();
			Assert.Equal("Title", MapTests.Scene);
		}
	}
}
