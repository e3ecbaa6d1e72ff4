/*
 * Checks what the player meets on and around a floor. The topics are shops and NPC prices, chests,
 * keys and secret walls, exits and boss floors, bosses, fire traps and active items. The bag,
 * death and revival, pause, the tutorial rooms, achievements, the timed fuel mode and the debug
 * panel are covered as well. Like RunTests, it builds runs through GameTest, acts through Do, Tap
 * and Place with offsets from the player, and asserts on fields, prefs, ad counts, the scene name
 * and Look's HUD text. Several tests pass turns with "call Player SkipTurn" so that turn-based
 * effects such as price labels, cooldowns, traps and boss skills get a chance to run.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Jobs 14 to 25, 29 and 30: what the player meets on a floor and around it.</summary>
public class WorldTests : GameTest
{
	[Fact]
	public void ShopSellsOnlyForEnoughGoldAtItsShownPrice()
	{
		Player p = Arena();
		GameObject compass = Place(Item("Misc_Compass"), 1, 0);
		// SetSell makes the compass a shop item, and its price label appears once a turn has
		// passed.
		compass.GetComponent<ItemSell>().SetSell();
		Do("call Player SkipTurn");
		Assert.Contains("PriceText(Clone): 10G", Look());

		// With 5 gold the purchase is refused: gold, the item and the inventory are unchanged.
		p.gold = 5;
		Tap(1, 0);
		Assert.Equal(5, p.gold);
		Assert.True(compass.activeSelf);
		Assert.DoesNotContain(MiscItems.Compass, p.items);

		// With 25 gold, stepping away and back buys it and leaves 15, so the shown price of 10 is
		// what is charged.
		p.gold = 25;
		Tap(-1, 0);
		Tap(1, 0);
		Assert.Equal(15, p.gold);
		Assert.Contains(MiscItems.Compass, p.items);

		// Food is charged only when taken, and a bought item's label goes.
		ItemSell food = Place(Board.hpTiles[1], -1, 0).GetComponent<ItemSell>();
		// At full health the food is not taken, so nothing is charged. After one hit, stepping
		// back buys it for 10 (15 to 5), disables it and, a turn later, removes every price label.
		food.SetSell();
		Tap(-1, 0);
		Assert.Equal(15, p.gold);
		Assert.True(food.gameObject.activeSelf);
		p.OnHit(1);
		Tap(1, 0);
		Tap(-1, 0);
		Assert.Equal(5, p.gold);
		Assert.Contains("GoldText: x5", Look());
		Assert.False(food.gameObject.activeSelf);
		Do("call Player SkipTurn");
		Assert.DoesNotContain("PriceText", Look());

		// With Sale owned the sword is priced 12, and taking Cheap halves that to 6.
		p.items.Add(MiscItems.Sale);
		ItemSell sword = Place(Item("Weapon_LongSword"), 0, 1).GetComponent<ItemSell>();
		sword.SetSell();
		Assert.Equal(12, sword.cost);
		Place(Item("Misc_Cheap"), -1, 0);
		Tap(-1, 0);
		Assert.Equal(6, sword.cost);
	}

	[Fact]
	public void NpcsTakeTheirPriceAndDoubleIt()
	{
		Player p = Arena();
		SystemInfo info = Object.FindObjectOfType<SystemInfo>();
		// From 100 gold, the enchanter charges 20 (80 left), doubles its cost to 40, changes the
		// weapon's material and adds 20 to the sixth quest.
		p.gold = 100;
		NPC enchanter = Place(Board.gambles[1], 1, 0).GetComponent<NPC>();
		Engine.Step();
		Tap(1, 0);
		Assert.Equal(80, p.gold);
		Assert.Equal(40, enchanter.cost);
		Assert.NotEqual(WeaponMaterial.Normal, p.weapon.GetComponent<Weapon>().material);
		Assert.Equal(20, info.quests[5].qtAtual);
		Assert.Contains("PriceText(Clone): 40G", Look());

		// This NPC takes half a heart, leaving hp 2.5, and no gold.
		NPC evil = Place(Board.gambles[2], -1, 0).GetComponent<NPC>();
		Engine.Step();
		Tap(-1, 0);
		Assert.Equal(2.5f, p.hp);
		Assert.Equal(80, p.gold);

		// The NPC above charges 20 (80 to 60), after which its cost reads 40.
		Place(Board.gambles[3], 0, 1);
		Engine.Step();
		Tap(0, 1);
		Assert.Equal(60, p.gold);
		Assert.Equal(40, Board.gambles.Length == 4 ? Object.FindObjectsOfType<NPC>().Single(n => n.type == NPCType.Consumable && n.transform.position == p.transform.position + new Vector3(0, 1)).cost : 0);
	}

	[Fact]
	public void ChestsGiveItemsAndTheKeyOpensGoldChestsAndSecretWalls()
	{
		Player p = Arena();
		Vector3 at = p.transform.position;
		// With no common or uncommon item left in the pool, a chest still gives one.
		Board.itemPool.RemoveAll(i => i.GetComponent<ItemSell>().rarity < ItemRarity.Rare);
		// Opening the chest removes it and leaves an item on its tile.
		Place(Board.chest, 1, 0);
		Tap(1, 0);
		Assert.DoesNotContain(Tagged("Chest"), c => c.transform.position == at + new Vector3(1, 0));
		Assert.Contains(Object.FindObjectsOfType<ItemSell>(), i => i.transform.position == at + new Vector3(1, 0));

		// Without a key the gold chest stays shut. The key is fetched from above, and the player
		// steps back before opening the chest, which uses the key up and yields a Rare item.
		Place(Board.chestGold, -1, 0);
		Tap(-1, 0);
		Assert.Single(Tagged("ChestGold"), c => c.transform.position == at + new Vector3(-1, 0));
		Place(Item("Misc_Key"), 0, 1);
		Tap(0, 1);
		Tap(0, -1);
		Assert.Contains(MiscItems.Key, p.items);
		Tap(-1, 0);
		Assert.Empty(Tagged("ChestGold"));
		Assert.DoesNotContain(MiscItems.Key, p.items);
		ItemSell prize = Object.FindObjectsOfType<ItemSell>().First(i => i.transform.position == at + new Vector3(-1, 0));
		Assert.Equal(ItemRarity.Rare, prize.rarity);

		// The map under the placed secret wall is set to 3 first. Once Lockpick is owned and
		// SetRange rebuilds the markers, a tap removes the wall and the map value becomes 0.
		Board.SetMapa((int)at.x, (int)at.y - 1, 3);
		Place(Board.secretWall, 0, -1);
		p.items.Add(MiscItems.Lockpick);
		p.SetRange();
		Tap(0, -1);
		Assert.DoesNotContain(Tagged("SecretWall"), w => w.transform.position == at - new Vector3(0, 1));
		Assert.Equal(0, Board.GetMapa((int)at.x, (int)at.y - 1));
	}

	[Fact]
	public void TheExitLeadsToTheNextFloorTheBossStageAndTheEnd()
	{
		Player p = StartRun();
		// The ad count is read before leaving, and reaching floor 2 shows exactly one ad.
		int ads = Advertisement.ShowCount;
		// An enemy killed two tiles below leaves gold there, which later shows that drops go with
		// their floor.
		Enemy slain = PlaceEnemy(Board.enemyTiles1[0], 0, -2);
		Vector3 at = slain.transform.position;
		slain.OnHit(10);
		Engine.Step();
		GameObject drop = Tagged("Gold").Single(g => g.transform.position == at);
		Vector3 exit = Tagged("Exit")[0].transform.position;
		p.SetPosition(exit - new Vector3(0, 1));
		// A key during the beam-out does nothing.
		Engine.PressKey(KeyCode.W);
		Engine.Run(0.5f);
		Engine.PressKey(KeyCode.D);
		Engine.Run(0.2f);
		Assert.Equal(exit, p.transform.position);
		Do("wait 1");
		Assert.Equal(2, GameManager.instance.level);
		// What the last floor's enemies dropped went with it.
		Assert.True(drop == null);
		Assert.Equal(ads + 1, Advertisement.ShowCount);
		Assert.Contains("StageBossText: Level 2", Look());
		Place(Board.gambles[1], 0, 1);

		// Two reloads from floor 2 reach floor 4, whose only enemy has a Boss component.
		Do("call Main Camera Reload");
		Do("call Main Camera Reload");
		Assert.Equal(4, GameManager.instance.level);
		Assert.Contains("StageBossText: Stage Boss", Look());
		Assert.NotNull(GameManager.instance.enemies.Single().GetComponent<Boss>());
		// No price label outlives its NPC or item.
		Assert.Equal(GameManager.instance.npcs.Count + GameManager.instance.sellItems.Count, Engine.Objects.Count(o => o.name == "PriceText(Clone)"));

		// From level 6 with 100 kills, stepping into the exit wins the game and completes the
		// eighth quest. Three seconds later the game is back at Main with a positive TopScore.
		GameManager.instance.level = 6;
		Do("call Main Camera Reload");
		p.enemiesKilled = 100;
		exit = Tagged("Exit")[0].transform.position;
		p.SetPosition(exit - new Vector3(0, 1));
		Do("key W", "wait 1");
		string screen = Look();
		Assert.Contains("StageBossText: Game Completed", screen);
		Assert.Contains("WindowInfoName: You win.", screen);
		Assert.Contains("WindowInfoName: Achievement Complete", screen);
		Assert.True(Object.FindObjectOfType<SystemInfo>().quests[7].isComplete);
		Do("wait 3");
		Assert.Equal("Main", Engine.SceneName);
		Assert.True(PlayerPrefs.GetInt("TopScore") > 0);
	}

	[Fact]
	public void BossesShootFiresOrSpawnAndLeaveAChest()
	{
		Player p = StartRun();
		GameObject fireBoss = Board.bossTiles.Single(b => b.name == "Boss_Fire"), spawnBoss = Board.bossTiles.Single(b => b.name == "Boss_Spawn");
		// Narrowing bossTiles to one prefab makes ReloadBoss place that boss.
		Board.bossTiles = new System.Collections.Generic.List<GameObject> { spawnBoss };
		Do("call Main Camera ReloadBoss");
		Enemy spawner = GameManager.instance.enemies.Single();
		Assert.Equal(BossType.Spawn, spawner.GetComponent<Boss>().type);
		// At most three skips are allowed for the spawner to add an enemy.
		for (int i = 0; i < 3 && GameManager.instance.enemies.Count == 1; i++)
			Do("call Player SkipTurn");
		Assert.True(GameManager.instance.enemies.Count > 1);
		// Boxed in, it spawns nothing that turn.
		for (int i = 0; i < 8; i += 2)
			Board.InstantiateBoard(Board.chest, spawner.transform.position + new Vector3(Kit.Cross[i], Kit.Cross[i + 1]));
		int spawned = Object.FindObjectsOfType<Enemy>().Length;
		// With movementTurnsA at 0, SkillUse spawns nothing here, so the enemy count is unchanged.
		spawner.movementTurnsA = 0;
		spawner.GetComponent<Boss>().SkillUse();
		Engine.Step();
		Assert.Equal(spawned, Object.FindObjectsOfType<Enemy>().Length);

		Board.bossTiles = new System.Collections.Generic.List<GameObject> { fireBoss };
		Do("call Main Camera ReloadBoss");
		Enemy boss = GameManager.instance.enemies.Single();
		// The spawned enemies went with their floor.
		Assert.Single(Object.FindObjectsOfType<Enemy>());
		// At most six skips are allowed for fires to appear. Four appear at once, and the next
		// turn moves them.
		for (int i = 0; i < 6 && GameManager.instance.fires.Count == 0; i++)
			Do("call Player SkipTurn");
		Assert.Equal(4, GameManager.instance.fires.Count);
		Vector3 fire = GameManager.instance.fires[0].transform.position;
		Do("call Player SkipTurn");
		Assert.NotEqual(fire, GameManager.instance.fires[0].transform.position);

		// After 3 damage, with movementTurnsA at 1, SkillUse adds 8 fires.
		boss.OnHit(3);
		int fires = GameManager.instance.fires.Count;
		boss.movementTurnsA = 1;
		boss.GetComponent<Boss>().SkillUse();
		Assert.Equal(fires + 8, GameManager.instance.fires.Count);

		// Killing the boss activates the exit and leaves exactly one chest.
		boss.OnHit(10);
		Do("wait 1");
		Assert.True(Board.exitInstance.activeSelf);
		Assert.Single(Tagged("Chest"));
	}

	[Fact]
	public void FireTrapsFireEveryCdMaxPlusOneTurnsAndLeaveWithTheFloor()
	{
		Player p = Arena();
		Trap trap = Place(Board.traps[0], -2, 0).GetComponent<Trap>();
		// The step lets the trap register in GameManager.instance.traps.
		Engine.Step();
		Assert.Contains(trap, GameManager.instance.traps);
		// With cdAtual at 0 the trap fires on the first skip, and then on every fourth, which
		// gives "F---F---" over eight turns.
		trap.cdAtual = 0;
		string fired = "";
		for (int i = 0; i < 8; i++)
		{
			Do("call Player SkipTurn");
			fired += trap.GetComponent<SpriteRenderer>().sprite == trap.spriteActive ? "F" : "-";
		}
		Assert.Equal("F---F---", fired);
		// The reload drops the trap from the list and leaves no destroyed entries in it.
		Do("call Main Camera Reload");
		Assert.DoesNotContain(trap, GameManager.instance.traps);
		Assert.All(GameManager.instance.traps, t => Assert.True(t != null));
	}

	[Fact]
	public void ActiveItemsActThenCoolDown()
	{
		Player p = Arena();
		// Using Stun shows cooldown 4 and disables the button, and the enemy three tiles left
		// stays put on the next turn. Three more skips enable the button again.
		Place(Item("Active_Stun"), 1, 0);
		Tap(1, 0);
		Enemy e = PlaceEnemy(Board.enemyTiles1[0], -3, 0);
		Do("call Player UseActive");
		Assert.Equal("4", p.cooldownText.text);
		Assert.False(p.UIActive.GetComponent<Button>().interactable);
		Vector3 at = e.transform.position;
		Do("call Player SkipTurn");
		Assert.Equal(at, e.transform.position);
		Do("call Player SkipTurn", "call Player SkipTurn", "call Player SkipTurn");
		Assert.True(p.UIActive.GetComponent<Button>().interactable);

		// Calling GetItem on a Watch copy lowers the active item's CDMax to 2.
		Object.Instantiate(Item("Misc_Watch")).GetComponent<Misc>().GetItem();
		Assert.Equal(2, p.activeItem.GetComponent<ActiveItem>().CDMax);

		// Swap puts an Interact marker on the enemy's column. Tapping the enemy moves the player
		// onto its tile and the enemy elsewhere.
		p.Equip(Object.Instantiate(Item("Active_Swap")));
		Engine.Step();
		Vector3 it = e.transform.position;
		Do("call Player UseActive");
		Assert.Contains(p.weaponRange, m => m.GetComponent<Select>().type == SelectType.Interact && m.transform.position.x == it.x);
		Engine.Tap(it.x, it.y);
		Engine.Run(1);
		Assert.Equal(it, p.transform.position);
		Assert.NotEqual(it, e.transform.position);

		// One teleport is one turn.
		p.Equip(Object.Instantiate(Item("Active_Teleport")));
		Engine.Step();
		Do("call Player UseActive");
		ActiveItem teleport = p.activeItem.GetComponent<ActiveItem>();
		Assert.Equal(4, teleport.CDAtual);
		// Teleport markers lie only on open tiles, none on rock in the dark.
		Assert.All(p.weaponRange, m => Assert.Equal(0, Board.GetMapa((int)m.transform.position.x, (int)m.transform.position.y)));
		// The target marker is three tiles right, and after the jump CDAtual has fallen from 4 to
		// 3.
		GameObject far = p.weaponRange.First(m => m != null && m.transform.position.x == p.transform.position.x + 3);
		Engine.Tap(far.transform.position.x, far.transform.position.y);
		Engine.Run(2);
		Assert.Equal(far.transform.position.x, p.transform.position.x);
		Assert.Equal(3, teleport.CDAtual);
	}

	[Fact]
	public void TheBagOpensAndItsItemsAreUsed()
	{
		Player p = Arena();
		// When the first effect runs out, the next one's count moves left with its icon.
		DebuffBar bar = p.GetComponent<DebuffBar>();
		p.Poison(1);
		p.BuffDmg(2);
		Do("call Player SkipTurn");
		// The count text sits 30 units right of and 30 below its icon.
		Assert.Equal(bar.debuffs.Single().transform.position + new Vector3(30, -30), bar.debuffsText.Single().transform.position);
		Place(Item("Misc_MedPack"), 1, 0);
		Tap(1, 0);
		Place(GameManager.instance.potions[0], -1, 0);
		Tap(-1, 0);
		Place(Item("Misc_Compass"), 0, 1);
		Tap(0, 1);
		Tap(0, -1);
		// Three misc items taken give three bag entries. The following OnButton calls use the
		// MedPack first, then the potion, then open the compass's window.
		Assert.Equal(3, Engine.Objects.Count(o => o.name == "UIMisc(Clone)"));

		// OpenPause opens the bag here, and after the info window closes, calling it again shuts
		// the bag.
		Do("call Player OpenPause");
		Assert.True(p.UIArmor.GetComponent<BagOpen>().isOpen);
		p.OnHit(1);
		Do("call UIMisc(Clone) UIMiscClick.OnButton", "wait 1");
		Assert.Equal(3f, p.hp);
		Assert.DoesNotContain(MiscItems.MedPack, p.items);

		PotionEffect effect = GameManager.instance.potions[0].GetComponent<Potion>().effect;
		Do("call UIMisc(Clone) UIMiscClick.OnButton", "wait 1");
		Assert.DoesNotContain(MiscItems.Potion, p.items);
		// Only effects other than Heal and TakeDmg leave a counter text.
		if (effect != PotionEffect.Heal && effect != PotionEffect.TakeDmg)
			Assert.Contains("DebuffContText(Clone): ", Look());

		Do("call UIMisc(Clone) UIMiscClick.OnButton");
		Assert.Contains("WindowInfoName: Compass", Look());
		Do("call Player CloseWindowInfo", "call Player OpenPause");
		Assert.False(p.UIArmor.GetComponent<BagOpen>().isOpen);

		GameObject floorItem = Place(Item("Misc_Relic"), -2, 0);
		Vector3 at = floorItem.transform.position;
		// Holding on a floor item opens its window, which is gone a second later.
		Do("hold " + at.x + " " + at.y);
		Assert.Contains("WindowInfoName: Relic", Look());
		Do("wait 1");
		Assert.DoesNotContain("WindowInfoName: Relic", Look());
	}

	[Fact]
	public void DeathShowsTheScoreUnlessAnAnkhRevives()
	{
		Player p = Arena();
		// A Sapling whose roll stands for the Ankh revives, with no Ankh to give up.
		Place(Board.sapling, 0, 1);
		Tap(0, 1);
		p.saplingEffect = MiscItems.Ankh;
		// From 3 hp, a killing hit with the Sapling's Ankh effect revives at 1 hp and keeps the
		// Sapling.
		p.OnHit(3);
		Assert.Equal(1f, p.hp);
		Assert.Contains(MiscItems.Sapling, p.items);
		Place(Item("Misc_Ankh"), 1, 0);
		Tap(1, 0);
		// The real Ankh revives at 1 hp, cuts hpMax to 1 and is used up, so the HUD shows a single
		// heart.
		p.OnHit(3);
		Assert.Equal(1f, p.hp);
		Assert.Equal(1f, p.hpMax);
		Assert.DoesNotContain(MiscItems.Ankh, p.items);
		Assert.Contains("Health: full", Look());

		SystemInfo info = Object.FindObjectOfType<SystemInfo>();
		// Two more hits kill. The death counts in the fifth quest and in Die100, and two seconds
		// later the death window shows floor 1.
		p.OnHit(1);
		p.OnHit(1);
		Assert.Equal(1, info.quests[4].qtAtual);
		Assert.Equal(1, PlayerPrefs.GetInt("Die100"));
		Do("wait 2");
		Assert.Contains("WindowInfoName: You died.", Look());
		Assert.Contains("FloorText: Floor reached: 1", Look());
		// LoadMainDie followed by "fire" shows one ad and returns to Main.
		Do("call Player LoadMainDie");
		int ads = Advertisement.ShowCount;
		Do("fire");
		Assert.Equal(ads + 1, Advertisement.ShowCount);
		Assert.Equal("Main", Engine.SceneName);
	}

	[Fact]
	public void PauseStopsTimeUntilResumedOrQuit()
	{
		Player p = Arena();
		// OpenWindowPause toggles: opening sets timeScale to 0, and it stays 0 while the
		// confirmation is open. After the confirmation closes, the next call restores 1, and
		// LoadMain from the pause also leaves it at 1.
		Do("call Player OpenWindowPause");
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("WindowInfoName: Game paused", Look());
		Do("call Player OpenWindowPauseConfirmation", "call Player OpenWindowPause");
		Assert.Equal(0f, Time.timeScale);
		Do("call Player CloseWindowPauseConfirmation", "call Player OpenWindowPause");
		Assert.Equal(1f, Time.timeScale);
		Do("call Player OpenWindowPause", "call Player LoadMain");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("Main", Engine.SceneName);
	}

	[Fact]
	public void TutorialRoomsGuideThePlayerBackToMain()
	{
		StartAtMain();
		// Without PlayedTutorial set, the menu starts the tutorial rooms. Each room is left
		// through its teleporter, which changes levelName.
		Do("call Menu Load", "fire", "wait 6");
		Assert.Contains("WindowInfoText: Tap the blue area to move.", Look());
		Do("key W", "key D", "key D", "key W", "key W", "key A", "key A", "key A", "key A", "key W");
		Assert.Contains("WindowInfoText: Enter the teleporter to advance to the next level.", Look());
		Do("key W", "key D", "key D", "key W", "wait 1");
		Assert.Equal("Tutorial2", Player.levelName);

		// Room 2: the dagger, its red area and the counter-attack.
		Do("key W", "key W", "key W");
		Assert.Contains("WindowInfoText: Tap the dagger to select it.", Look());
		Do("key Space");
		Assert.Contains("WindowInfoText: Tap the red area to attack.", Look());
		Do("click 4 7");
		Assert.Contains("WindowInfoText: Each shield increases your chance of blocking the counter-attack.", Look());
		Do("key Space", "key Space", "key A", "key W", "key W", "key D", "key W", "wait 1");
		Assert.Equal("Tutorial3", Player.levelName);

		// Room 3: the bow, a kill and the arrow taken back.
		Do("key W", "key W");
		Assert.Contains("WindowInfoText: Tap the dagger and then the bow and arrow.", Look());
		Do("key Space", "key Space");
		Assert.Contains("WindowInfoText: Attack the enemy.", Look());
		Do("click 4 8");
		Assert.Contains("WindowInfoText: Pick up your arrow.", Look());
		Do("wait 1", "key W", "key W");
		Assert.Contains("WindowInfoText: You won't be counter-attacked if you attack with your bow.", Look());
		Do("key W", "key W", "wait 1");
		Assert.Equal("Tutorial4", Player.levelName);

		// Room 4: the watch, a tap on the enemy and its counter-attack.
		Do("call Player SkipTurn", "call Player SkipTurn");
		Assert.Contains("WindowInfoText: Tap over the enemy to see its health and movement.", Look());
		Do("call Player SkipTurn", "call Player SkipTurn", "call Player SkipTurn", "call Player SkipTurn", "click 4 5");
		Assert.Contains("WindowInfoText: When the enemy is brighter, he will move/attack on the next turn.", Look());
		Do("key W", "key Space", "click 4 5");
		Assert.Contains("WindowInfoText: But it will counter-attack you even if he is on cooldown.", Look());
		Do("wait 1", "key Space", "key Space", "key W", "key W", "key W", "key W", "key W", "key W", "wait 1");
		Assert.Equal("Tutorial5", Player.levelName);

		// Room 5: fuel widens the light, and enough of it opens the exit.
		Do("key W");
		Assert.Contains("WindowInfoText: Your vision range increases with fuel amount.", Look());
		Do("key W", "key W", "key A", "key S", "key S", "key D", "key D", "key W");
		Assert.Contains("WindowInfoText: You lose fuel by doing actions.", Look());
		Do("key W", "key W", "key W", "key A", "key W", "wait 1");
		Assert.Equal("Tutorial6", Player.levelName);

		// Room 6: the chests, the bag, the item window and the active item past the wall.
		Do("key A");
		Assert.Contains("WindowInfoText: Open chests to find items.", Look());
		Do("key W", "key W");
		Assert.Contains("WindowInfoText: Open the inventory.", Look());
		Do("key S", "call Player OpenPause");
		Assert.Contains("WindowInfoText: Tap the item to view its description.", Look());
		Do("call UIMisc(Clone) UIMiscClick.OnButton");
		Assert.Contains("WindowInfoType: Common Passive Item", Look());
		Do("call Player CloseWindowInfo", "call Player OpenPause", "key D", "key D", "key W", "key W");
		Assert.Contains("WindowInfoText: Use the Active Item.", Look());
		Do("key S", "call Player UseActive", "click 4 7", "wait 1", "key W", "key W", "wait 2");
		Assert.Equal("Main", Engine.SceneName);
	}

	[Fact]
	public void AchievementsCountSaveAndUnlockTheirItems()
	{
		StartAtMain();
		// Kill100 starts at 249, so one kill reaches 250 and completes the first quest. The first
		// achievement's item is absent from the pool until then.
		PlayerPrefs.SetInt("Kill100", 249);
		Player p = Arena();
		SystemInfo info = Object.FindObjectOfType<SystemInfo>();
		MiscItems relic = info.itemsAchievements[0].GetComponent<Misc>().type;
		Assert.DoesNotContain(Board.itemPool, i => i.GetComponent<Misc>() != null && i.GetComponent<Misc>().type == relic);
		Enemy e = PlaceEnemy(Board.enemyTiles1[0], 1, 0);
		e.OnHit(5);
		Assert.True(info.quests[0].isComplete);
		Assert.Equal(250, PlayerPrefs.GetInt("Kill100"));
		Assert.Contains("WindowInfoName: Achievement Complete", Look());

		// 1200 gold completes the third quest. The other calls and counts set to 100 finish the
		// rest, which completes the ninth quest and sets Achiev to 1.
		p.AddGold(1200);
		Assert.True(info.quests[2].isComplete);
		info.CompleteFindItem();
		info.CompleteGame();
		info.CompleteCombo(5);
		info.AddGamble(2000);
		info.quests[1].qtAtual = 100;
		info.AddKillRanged();
		info.quests[4].qtAtual = 100;
		info.AddDeath();
		Assert.True(info.quests[8].isComplete);
		Assert.Equal(1, PlayerPrefs.GetInt("Achiev"));

		// Returning to Main and loading again puts the unlocked item into the pool.
		Do("call Player LoadMain", "call Menu Load");
		Assert.Contains(info.itemsAchievements[0], Board.itemPool);
	}

	[Fact]
	public void TimedFuelModeDrainsFuelAndTheIntroCanBeSkipped()
	{
		StartAtMain();
		PlayerPrefs.SetInt("PlayedTutorial", 1);
		Do("call Menu Load");
		Player p = Player;
		// StopAnimations cuts the intro short: the HUD is full and fuel is 100 right away.
		Do("call Player StopAnimations");
		Assert.Contains("Health: full full full", Look());
		Assert.Equal(100, p.lampFuel);
		// Nothing of the scan is left, and the player's own markers show.
		Assert.DoesNotContain(Engine.Objects, g => g.name == Board.shadowObject.name + "(Clone)" && g.transform.parent == null);
		Assert.All(p.weaponRange.Where(m => m != null), m => Assert.True(m.GetComponent<SpriteRenderer>().color.a > 0));

		// Timed mode drains 3 to 4 fuel over 3 seconds, and more after two level-ups. The second
		// amount is the total lost minus the first. Swapping back stops the drain.
		p.SwapGameMode();
		Do("wait 3");
		int slow = 100 - p.lampFuel;
		Assert.InRange(slow, 3, 4);
		p.LevelUp();
		p.LevelUp();
		Do("wait 3");
		int fast = 100 - slow - p.lampFuel;
		Assert.True(fast > slow);
		p.SwapGameMode();
		int fuel = p.lampFuel;
		Do("wait 3");
		Assert.Equal(fuel, p.lampFuel);

		// After the skip the player plays as after the full boot.
		Vector3 start = p.transform.position;
		Do("key W", "key D");
		Assert.NotEqual(start, p.transform.position);
	}

	[Fact]
	public void DebugPanelReloadsSpawnsAndZooms()
	{
		Player p = StartRun();
		// The item list shows only after the second Spawn call. Typing 3 spawns a shovel, and
		// empty input logs a FormatException.
		Do("call Main Camera Spawn");
		Assert.DoesNotContain("TextItemId", Look());
		Do("call Main Camera Spawn");
		Assert.Contains("TextItemId1: Spawn", Look());
		Do("type InputItemId 3", "call Main Camera SpawnId InputItemId");
		Assert.Equal(WeaponType.Shovel, p.weapon.GetComponent<Weapon>().type);
		Do("type InputItemId", "call Main Camera SpawnId InputItemId");
		Assert.StartsWith("FormatException", Engine.Errors.Single());

		// CameraDistance toggles the orthographic size between 20 and 3, and the calls made
		// between the two toggles leave it alone.
		Do("call Main Camera CameraDistance");
		Assert.Equal(20f, Camera.main.orthographicSize);
		Do("call Main Camera CameraDistance", "call Main Camera Shake", "call Main Camera ToggleButtons", "call Main Camera ClearMisc");
		Assert.Equal(3f, Camera.main.orthographicSize);

		Do("call Main Camera ReloadBoss");
		Assert.NotNull(GameManager.instance.enemies.Single().GetComponent<Boss>());
		Do("call Main Camera ReloadTutorial");
		// ReloadTutorial sets levelName to "Tutorial" followed by the current level, and
		// HardReload returns to Main.
		Assert.Equal("Tutorial" + GameManager.instance.level, p.levelName);
		Do("call Main Camera HardReload");
		Assert.Equal("Main", Engine.SceneName);
	}
}
