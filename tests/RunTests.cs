/*
 * Plays a whole game through the GameTest harness and checks a run's floor and turn rules by what
 * the scene holds afterwards. Each test builds a run with StartAtMain and the menu, StartRun,
 * Arena or Room1. It then feeds script commands to Do, such as "key D", "wait 1" or "call Player
 * SkipTurn", and taps tiles with Tap. Place, PlaceEnemy and Tap take offsets from the player's
 * tile, so expected positions are the player's position plus those offsets. Results are read from
 * Player, Board, GameManager.instance, the enemies, and the HUD text that Look returns, and
 * Engine.Errors is checked where a step must log no exception.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Jobs 5 to 13: a run's floor, sight, moves, attacks, the enemies' turn and pickups.</summary>
public class RunTests : GameTest
{
	[Fact]
	public void NewRunBuildsAFloorAndBootsTheHud()
	{
		StartAtMain();
		// The flag is set before Load so the menu starts a normal floor.
		// TutorialRoomsGuideThePlayerBackToMain leaves it unset and lands in the tutorial rooms.
		PlayerPrefs.SetInt("PlayedTutorial", 1);
		Do("call Menu Load");
		Assert.Contains("DescricaoMisc: System Initializing", Look());
		// After "fire" the setup time is 0.5, and six seconds later the HUD reports the boot
		// finished with three full hearts, three full shields and 100 fuel.
		Do("fire");
		Assert.Equal(0.5f, Player.setupTime);
		Do("wait 6");
		string screen = Look();
		Assert.Contains("DescricaoMisc: Initialization complete", screen);
		Assert.Contains("Health: full full full", screen);
		Assert.Contains("Shield: full full full", screen);
		Assert.Contains("FoodText: x100", screen);

		// A generated floor has exactly one exit and at least one secret wall, chest, enemy and
		// shop, gambler or enchanter NPC.
		Assert.Single(Tagged("Exit"));
		Assert.NotEmpty(Tagged("SecretWall"));
		Assert.NotEmpty(Tagged("Chest"));
		Assert.NotEmpty(GameManager.instance.enemies);
		Assert.Contains(Object.FindObjectsOfType<NPC>(), n => n.type == NPCType.Shop || n.type == NPCType.Gambler || n.type == NPCType.Enchanter);

		Arrow arrow = Object.FindObjectOfType<Arrow>();
		Assert.False(arrow.enabledItem);
		// Taking a key switches the arrow on and aims it at the exit. With the player three tiles
		// left of and below the exit, it reads north-east a second later.
		Place(Item("Misc_Key"), 1, 0);
		Tap(1, 0);
		Assert.True(arrow.enabledItem);
		Assert.Equal(Tagged("Exit")[0].transform, arrow.exit);
		Player.SetPosition(arrow.exit.position + new Vector3(-3, -3));
		Do("wait 1");
		Assert.Contains("Arrow: north-east", Look());

		// After the reload the level is 2, and a Sapling misc lies at (3, 3).
		Do("call Main Camera Reload");
		Assert.Equal(2, GameManager.instance.level);
		Assert.Contains(Object.FindObjectsOfType<Misc>(), m => m.type == MiscItems.Sapling && m.transform.position == new Vector3(3, 3));
	}

	[Fact]
	public void LightFollowsFuelAndWallsCastShadows()
	{
		// The player stands at (4, 3), and shadowMap is indexed [x][y]. So (6, 4), two right and
		// one up, is lit (non-zero), while (4, 6), three up, is 0.
		Player p = Room1();
		Assert.NotEqual(0, Board.shadowMap[6][4]);
		Assert.Equal(0, Board.shadowMap[4][6]);
		Assert.Contains("Board around (4, 3)", Look());

		// Two enemies of one kind: the one at offset (0, 3) stands on the dark tile (4, 6) and has
		// not seen the player, while the one at (-2, 1) has.
		Enemy hidden = PlaceEnemy(Board.enemyTiles1[1], 0, 3);
		Enemy seen = PlaceEnemy(Board.enemyTiles1[1], -2, 1);
		Assert.False(hidden.sawPlayer);
		Assert.True(seen.sawPlayer);
		// The shadow sprite over (4, 6) stays opaque until Binoculos is owned and ComputeShadows
		// runs again, after which its alpha is 0.
		Assert.Equal(1f, Board.shadows[4][6].GetComponent<SpriteRenderer>().color.a);
		p.items.Add(MiscItems.Binoculos);
		Board.ComputeShadows();
		Assert.Equal(0f, Board.shadows[4][6].GetComponent<SpriteRenderer>().color.a);

		// At 0 fuel even (6, 4) goes dark. Vision with 100 fuel lights (4, 6), which plain fuel
		// left dark.
		p.lampFuel = 0;
		Board.ComputeShadows();
		Assert.Equal(0, Board.shadowMap[6][4]);
		p.items.Add(MiscItems.Vision);
		p.lampFuel = 100;
		Board.ComputeShadows();
		Assert.NotEqual(0, Board.shadowMap[4][6]);
		// Vision lights up to the board's edge and no further.
		p.SetPosition(new Vector3(Board.columns - 2, Board.rows - 2));
		Assert.NotEqual(0, Board.shadowMap[Board.columns - 1][Board.rows - 2]);
		p.SetPosition(new Vector3(4, 3));

		// RemoveShadows toggles: the first call clears the shadow at (9, 8), and the second makes
		// it opaque again.
		Do("call Main Camera RemoveShadows");
		Assert.Equal(0f, Board.shadows[9][8].GetComponent<SpriteRenderer>().color.a);
		Do("call Main Camera RemoveShadows");
		Assert.Equal(1f, Board.shadows[9][8].GetComponent<SpriteRenderer>().color.a);
	}

	[Fact]
	public void MovingCostsFuelGivesBackShieldAndFarMarkersTeleport()
	{
		// Worked costs: one step right takes fuel from 100 to 99 and raises the shield from 1 to
		// 1.5, which the HUD draws as a full, a half and an empty icon.
		Player p = Arena();
		Vector3 start = p.transform.position;
		p.shield = 1;
		Do("key D");
		Assert.Equal(start + new Vector3(1, 0), p.transform.position);
		Assert.Equal(99, p.lampFuel);
		Assert.Equal(1.5f, p.shield);
		Assert.Contains("FoodText: x99", Look());
		Assert.Contains("Shield: full half empty", Look());

		// Tapping left walks from start + 1 back to start, spending fuel 99 to 98, and takes the
		// boots. A marker then appears two tiles left, and jumping there spends one more fuel,
		// reaching 97 at start - 2.
		Place(Item("Boots_Jump"), -1, 0);
		Tap(-1, 0);
		Assert.Contains(p.weaponRange, m => m != null && m.transform.position.x == p.transform.position.x - 2);
		Tap(-2, 0, 2);
		Assert.Equal(start - new Vector3(2, 0), p.transform.position);
		Assert.Equal(97, p.lampFuel);
		// A key takes the first marker on its side: one step, one turn.
		Do("key D", "wait 1");
		Assert.Equal(start - new Vector3(1, 0), p.transform.position);
		Assert.Equal(96, p.lampFuel);

		// With GroundTime owned, only the move made after two others is checked, and it leaves the
		// fuel unchanged.
		p.items.Add(MiscItems.GroundTime);
		Tap(1, 0);
		Tap(-1, 0);
		int fuel = p.lampFuel;
		Tap(1, 0);
		Assert.Equal(fuel, p.lampFuel);
	}

	[Fact]
	public void MeleeHitsGetBlockedKillsDropGoldAndCount()
	{
		Player p = Arena();
		// Space turns every marker into an attack marker. One hit leaves the dummy at 1 HP and the
		// shield at 2, and a second hit a second later kills it.
		Enemy dummy = PlaceEnemy(Board.enemyTiles1[1], 1, 0);
		Do("key Space");
		Assert.All(p.weaponRange, m => Assert.Equal(SelectType.Attack, m.GetComponent<Select>().type));
		Tap(1, 0);
		Assert.Equal(1f, dummy.GetHP());
		Assert.Equal(2f, p.shield);

		// The kill counts in the first quest, in the Kill100 preference and in enemiesKilled, and
		// drops gold on the dummy's tile.
		SystemInfo info = Object.FindObjectOfType<SystemInfo>();
		Do("wait 1");
		Tap(1, 0);
		Assert.True(dummy == null);
		Assert.Equal(1, info.quests[0].qtAtual);
		Assert.Equal(1, PlayerPrefs.GetInt("Kill100"));
		Assert.Equal(1, p.enemiesKilled);
		Assert.Contains(Tagged("Gold"), g => g.transform.position == p.transform.position + new Vector3(1, 0));

		// With Dark material the hit leaves the victim alive as a shadow instead of killing it.
		p.weapon.GetComponent<Weapon>().material = WeaponMaterial.Dark;
		Enemy victim = PlaceEnemy(Board.enemyTiles1[0], 0, 1);
		// Its poison icons go with its hearts when it turns; the heartless shadow, with no enemy
		// to follow, takes the poison's next tick and gives the turn back.
		victim.Poison(2);
		GameObject[] icons = victim.GetComponent<HealthBar>().debuffs.ToArray();
		Do("key Space");
		Tap(0, 1);
		Assert.True(victim != null && victim.isShadow);
		Assert.All(icons, i => Assert.True(i == null));
		Do("call Player SkipTurn");
		Assert.Empty(Engine.Errors);
		Assert.True(GameManager.instance.playersTurn);
	}

	[Fact]
	public void BowShotsFlyStickAndDropTheArrow()
	{
		Player p = Arena();
		SystemInfo info = Object.FindObjectOfType<SystemInfo>();
		Enemy target = PlaceEnemy(Board.enemyTiles1[1], -2, 0);
		// Heal's cooldown is set to 3 so that its fall to 2 proves the bow shot took exactly one
		// turn.
		p.Equip(Object.Instantiate(Item("Active_Heal")));
		Engine.Step();
		p.activeItem.GetComponent<ActiveItem>().CDAtual = 3;
		// Two presses of Space make the bow the weapon in use.
		Do("key Space", "key Space");
		Assert.Same(p.bow.GetComponent<Weapon>(), p.GetWeapon());
		Tap(-2, 0);
		// The shot uses the single arrow (bullets 0), and the arrow sticks in the target while the
		// target stays at 1 HP.
		Assert.Equal(0, p.bullets);
		// One shot is one turn.
		Assert.Equal(2, p.activeItem.GetComponent<ActiveItem>().CDAtual);
		Assert.True(target.hasArrow);
		Assert.Equal(1f, target.GetHP());
		// Once the target is finished, its arrow lies on the target's tile, no longer flying. Two
		// steps left reach that tile and bring bullets back to 1.
		target.OnHit(1);
		Do("wait 1");
		Assert.Contains(Tagged("Projectile"), a => a.transform.position == p.transform.position - new Vector3(2, 0) && !a.GetComponent<Bullet>().isFlying);
		Tap(-1, 0);
		Tap(-1, 0);
		Do("wait 1");
		Assert.Equal(1, p.bullets);

		// A kill by bow counts in the second quest.
		Enemy hunted = PlaceEnemy(Board.enemyTiles1[0], 2, 0);
		Do("key Space", "key Space");
		Tap(2, 0);
		Do("wait 1");
		Assert.True(hunted == null);
		Assert.Equal(1, info.quests[1].qtAtual);

		// A wall stops a shot: no arrow lies behind it, and its flight ends cleanly.
		p.bullets = 1;
		// The wall sits directly above the player, and the shot aims two tiles up, past it.
		Place(Board.wallTiles[0], 0, 1);
		Do("key Space", "key Space");
		Tap(0, 2);
		Assert.DoesNotContain(Tagged("Projectile"), a => a.transform.position.y > p.transform.position.y);
		Assert.Empty(Engine.Errors);

		// Arrows, dropped or missed, the player's trap and ExplosiveGold's coin go with their floor.
		p.bullets = 1;
		Do("key Space", "key Space");
		Tap(2, 0);
		p.items.Add(MiscItems.ExplosiveGold);
		p.AddGold(1);
		Tap(-1, 0);
		p.Equip(Object.Instantiate(Item("Active_Trap")));
		Engine.Step();
		Do("call Player UseActive");
		// The objects are gathered by tag before the reload so their references can be checked
		// afterwards. A destroyed Unity object compares equal to null.
		GameObject[] left = Tagged("Projectile").Concat(Tagged("GoldExplode")).Concat(Tagged("Trap")).ToArray();
		Assert.Equal(4, left.Length);
		Do("call Main Camera Reload");
		Assert.All(left, a => Assert.True(a == null));
	}

	[Fact]
	public void ShovelDigsAWallAndAstralWalksThroughOne()
	{
		Player p = Arena(13);
		// A floor tile of a generated floor below an inner wall.
		Vector3 at = Enumerable.Range(1, Board.columns - 2).SelectMany(x => Enumerable.Range(1, Board.rows - 3).Select(y => new Vector3(x, y)))
			.First(c => Board.GetMapa((int)c.x, (int)c.y) == 0 && Board.GetMapa((int)c.x, (int)c.y + 1) == 1 && Board.GetMapa((int)c.x, (int)c.y + 2) == 1);
		p.SetPosition(at);
		// Two taps up with the shovel dig the wall above, setting its map value to 0. After two
		// more presses of Space, W steps onto the dug tile.
		p.weapon = Object.Instantiate(Item("Weapon_Shovel"));
		Do("key Space");
		Tap(0, 1);
		Tap(0, 1);
		Assert.Equal(0, Board.GetMapa((int)at.x, (int)at.y + 1));
		Do("key Space", "key Space", "key W");
		Assert.Equal(at + new Vector3(0, 1), p.transform.position);

		// With Astral owned and the markers rebuilt by SetRange, a tap up lands on y + 2, which
		// the search chose as a wall tile.
		p.items.Add(MiscItems.Astral);
		p.SetRange();
		Tap(0, 1);
		Assert.Equal(at + new Vector3(0, 2), p.transform.position);
	}

	[Fact]
	public void EnemiesThatSawThePlayerChaseAndBumpAttack()
	{
		Player p = Arena();
		// The slime two tiles left has seen the player, and a tap over it shows its move counter
		// as 0/1.
		Enemy slime = PlaceEnemy(Board.enemyTiles1[0], -2, 0);
		Assert.True(slime.sawPlayer);
		Assert.DoesNotContain("UIMoveText(Clone)", Look());
		Tap(-2, 0, 0.1f);
		Assert.Contains("UIMoveText(Clone): 0/1", Look());
		// After one skip the slime stands next to the player with movementSpeedA 1. The next skip
		// leaves hp at 3, and the one after costs half a heart, to 2.5.
		Do("call Player SkipTurn");
		Assert.Equal(p.transform.position + new Vector3(-1, 0), slime.transform.position);
		Assert.Equal(1, slime.movementSpeedA);
		Do("call Player SkipTurn");
		Assert.Equal(3f, p.hp);
		Do("call Player SkipTurn");
		Assert.Equal(2.5f, p.hp);

		// An archer's shot that hits the player takes half a heart and ends its flight cleanly.
		slime.OnHit(10);
		// The slime is killed first, so the archer three tiles right is the only enemy. Two turns
		// later hp is 2.
		Enemy archer = PlaceEnemy(Board.enemyTiles1[2], 3, 0);
		Do("call Player SkipTurn", "call Player SkipTurn");
		Assert.Equal(2f, p.hp);
		Assert.Empty(Engine.Errors);

		// An archer turned shadow with no other enemy aims at itself: its line holds nothing, and
		// the turn comes back.
		archer.ShadowTransform();
		Do("call Player SkipTurn");
		Assert.Empty(Engine.Errors);
		Assert.True(GameManager.instance.playersTurn);
	}

	[Fact]
	public void SkippingATurnCostsFuelAndLetsEnemiesAct()
	{
		// The enemy that seed 13 places on the start tile is destroyed there and never joins the turn.
		StartRun(13);
		Assert.All(GameManager.instance.enemies, e => Assert.True(e != null));
		Player p = Arena();
		// One skip spends one fuel (100 to 99), moves the slime and hands the turn back.
		Enemy slime = PlaceEnemy(Board.enemyTiles1[0], -2, 0);
		Vector3 before = slime.transform.position;
		Do("call Player SkipTurn");
		Assert.Equal(99, p.lampFuel);
		Assert.NotEqual(before, slime.transform.position);
		Assert.True(GameManager.instance.playersTurn);
	}

	[Fact]
	public void PickupsFillTheirCounters()
	{
		Player p = Arena();
		// With Wallet owned, a pile set to 8 gives 10 gold, and the HUD shows it.
		p.items.Add(MiscItems.Wallet);
		GameManager.instance.gold.GetComponent<Gold>().SetQt(8);
		Place(GameManager.instance.gold, 1, 0);
		Tap(1, 0);
		Assert.Equal(10, p.gold);
		Assert.Contains("GoldText: x10", Look());

		// From 1 hp, with HeartDouble owned, the heart pickup ends at 3.
		p.hp = 1;
		p.GetComponent<HealthBar>().UpdateHP(1);
		p.items.Add(MiscItems.HeartDouble);
		Place(Board.hpTiles[1], -1, 0);
		Tap(-1, 0);
		Assert.Equal(3f, p.hp);

		// The step spends one fuel and the pickup adds 10.
		int fuel = p.lampFuel;
		Place(Board.fuelTiles[0], 1, 0);
		Tap(1, 0);
		Assert.Equal(fuel - 1 + 10, p.lampFuel);

		// The resource at index 3 leaves the player with 2 arrows.
		Place(Board.resourceTiles[3], -1, 0);
		Tap(-1, 0);
		Assert.Equal(2, p.bullets);

		// Taking the long sword leaves the dagger on the floor. Stepping off and back takes a
		// dagger again, but as a different object from the one first held.
		GameObject dagger = p.weapon;
		Place(Item("Weapon_LongSword"), 1, 0);
		Tap(1, 0);
		Assert.Equal(WeaponType.LongSword, p.weapon.GetComponent<Weapon>().type);
		Tap(-1, 0);
		Tap(1, 0);
		Assert.Equal(WeaponType.Dagger, p.weapon.GetComponent<Weapon>().type);
		Assert.NotSame(dagger, p.weapon);

		Place(Item("Active_Heal"), -1, 0);
		Tap(-1, 0);
		Assert.Equal(ActiveItems.Heal, p.activeItem.GetComponent<ActiveItem>().type);

		Place(GameManager.instance.potions[0], 0, 1);
		Tap(0, 1);
		Assert.Contains(MiscItems.Potion, p.items);
		Assert.Contains("DescricaoMisc: A Red potion.", Look());

		// Each bow swap likewise gives a new GameObject, both for the picked-up bow and for the
		// one taken back.
		GameObject oldBow = p.bow;
		Place(Item("Weapon_Bow"), 0, -1);
		Tap(0, -1);
		Assert.NotSame(oldBow, p.bow);
		GameObject newBow = p.bow;
		Tap(0, 1);
		Tap(0, -1);
		Assert.NotSame(newBow, p.bow);
	}
}
