/*
 * Checks game rules one group per test: pathfinding, shadow-cast field of view, generated floors,
 * gambling NPCs, quest counters, item effects, damage, blocking, revival, cooldowns, arrows, range
 * markers and enemy turns. Most tests begin from Arena, which clears enemies and nearby pickups.
 * They then place prefabs at offsets from the player and Tap an offset, which lets the player act
 * on that tile and runs one second of game time. Reach reads board cells through GetMapa, treating
 * 0 as open and 3 as a wall that may be crossed when looking for secret areas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SilverlightShadowCasting;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The rules the jobs rest on, related cases grouped.</summary>
public class RuleTests : GameTest
{
	[Fact]
	public void PathfindingGoesAroundBlocksAndEnemies()
	{
		StartRun();
		// The grid is indexed map[x][y]. The wall at x 6, covering y 3 to 5, blocks the straight
		// line from (4,4) to (8,4).
		int[][] map = new int[16][];
		for (int x = 0; x < 16; x++)
			map[x] = new int[16];
		for (int y = 3; y < 6; y++)
			map[6][y] = 1;
		Pathfinder.SetMap(map);
		// This is set after SetMap, so (6,6) also holds a nonzero value the path must avoid. The
		// detour therefore has to cross x 6 at y 2 or lower, or at y 7 or higher.
		Pathfinder.map[6][6] = 5;

		List<Int2> path = Pathfinder.CalculatePath(new Int2(4, 4), new Int2(8, 4));
		// The path comes back goal first, so path[0] is (8,4), and the loop below shows the start
		// cell is not included.
		Assert.Equal(8, path[0].X);
		Assert.Equal(4, path[0].Y);
		Int2 last = new Int2(4, 4);
		for (int i = path.Count - 1; i >= 0; i--)
		{
			Assert.Equal(1, Math.Abs(path[i].X - last.X) + Math.Abs(path[i].Y - last.Y));
			Assert.Equal(0, Pathfinder.map[path[i].X][path[i].Y]);
			last = path[i];
		}
	}

	[Fact]
	public void FieldOfViewStopsAtWallsAndTheRadius()
	{
		HashSet<(int, int)> walls = new HashSet<(int, int)> { (12, 9), (12, 10), (12, 11) };
		List<(int, int)> lit = new List<(int, int)>();
		List<(int, int)> asked = new List<(int, int)>();
		// The origin is (10,10) with radius 5. The first callback answers whether a cell blocks
		// light and records every cell asked about; the second records each lit cell.
		ShadowCaster.ComputeFieldOfViewWithShadowCasting(10, 10, 5,
			(x, y) => { asked.Add((x, y)); return walls.Contains((x, y)); },
			(x, y) => lit.Add((x, y)));

		Assert.Equal(lit.Count, lit.Distinct().Count());
		Assert.Contains((10, 10), lit);
		// The wall at (12,10) is itself lit, but it shades (13,10) and (15,10) behind it.
		Assert.Contains((12, 10), lit);
		// (10,15) and (7,6) lie exactly at distance 5, since 3*3 + 4*4 = 25, so both are lit;
		// (10,16) lies outside.
		Assert.Contains((10, 15), lit);
		Assert.Contains((7, 6), lit);
		Assert.DoesNotContain((13, 10), lit);
		Assert.DoesNotContain((15, 10), lit);
		Assert.DoesNotContain((10, 16), lit);
		// Every lit or queried cell satisfies dx*dx + dy*dy <= 25, so nothing beyond the radius is
		// even asked about.
		Assert.All(lit.Concat(asked), c => Assert.True((c.Item1 - 10) * (c.Item1 - 10) + (c.Item2 - 10) * (c.Item2 - 10) <= 25));
		Assert.DoesNotContain((14, 10), asked);
	}

	[Fact]
	public void SideRoomsStayOnTheBoardOnlyTheGoldRoomIsSecretAndNoEnemyStartsOnTheExit()
	{
		// Seed 7 is used to build 25 floors, and the enemy list is emptied before each
		// SetupScene(3).
		StartRun(7);
		for (int floor = 0; floor < 25; floor++)
		{
			GameManager.instance.enemies.Clear();
			Board.SetupScene(3);
			Engine.Step();
			Vector3 start = Player.transform.position;
			// open holds what is reachable over 0 cells only; secret may also cross cells of value
			// 3.
			HashSet<(int, int)> open = Reach(start, false), secret = Reach(start, true);
			Assert.All(Tagged("Chest").Concat(Object.FindObjectsOfType<NPC>().Select(n => n.gameObject)),
				g => Assert.Contains(((int)g.transform.position.x, (int)g.transform.position.y), open));
			// On every floor, exactly 9 open cells must be reachable only by crossing a 3 cell,
			// and no chest or NPC may sit among them.
			Assert.Equal(9, secret.Count(c => !open.Contains(c) && Board.GetMapa(c.Item1, c.Item2) == 0));
			Vector3 exit = Engine.Objects.Single(g => g.tag == "Exit").transform.position;
			Assert.DoesNotContain(Object.FindObjectsOfType<Enemy>(), e => e.transform.position == exit);
		}
	}

	/// <summary>
	/// This is a breadth-first flood. Neighbours are enqueued freely and seen.Add drops repeats. A
	/// nonzero cell stops the walk unless it is a 3 and secret walls may be crossed.
	/// </summary>
	static HashSet<(int, int)> Reach(Vector3 start, bool throughSecretWalls)
	{
		HashSet<(int, int)> seen = new HashSet<(int, int)>();
		Queue<(int, int)> queue = new Queue<(int, int)>();
		queue.Enqueue(((int)start.x, (int)start.y));
		while (queue.Count > 0)
		{
			(int x, int y) = queue.Dequeue();
			int cell = Board.GetMapa(x, y);
			if ((cell != 0 && !(throughSecretWalls && cell == 3)) || !seen.Add((x, y)))
				continue;
			queue.Enqueue((x + 1, y));
			queue.Enqueue((x - 1, y));
			queue.Enqueue((x, y + 1));
			queue.Enqueue((x, y - 1));
		}
		return seen;
	}

	[Fact]
	public void GamblersRaiseTheirChanceOnALossAndResetItOnAWin()
	{
		Player p = Arena();
		p.gold = 30;
		NPC gambler = Place(Board.gambles[0], 1, 0).GetComponent<NPC>();
		// With chance 0 the first gamble loses: gold falls from 30 to 10, so it cost 20. The loss
		// raises the chance to 10 and the cost to 40.
		gambler.chance = 0;
		Engine.Step();
		Tap(1, 0);
		Assert.Equal(10, p.gold);
		Assert.Equal(10, gambler.chance);
		Assert.Equal(40, gambler.cost);

		Tap(1, 0);
		Assert.Equal(10, p.gold);
		Assert.Equal(40, gambler.cost);

		p.gold = 40;
		p.items.Add(MiscItems.Gambler);
		int items = Object.FindObjectsOfType<ItemSell>().Length;
		// With 10 gold against a cost of 40, the previous tap changed nothing. Holding the Gambler
		// item with 40 gold, this gamble must give chance 15, cost 80 and one more ItemSell.
		Tap(1, 0);
		Assert.Equal(15, gambler.chance);
		Assert.Equal(80, gambler.cost);
		Assert.Equal(items + 1, Object.FindObjectsOfType<ItemSell>().Length);

		Place(Item("Misc_Clover"), -1, 0);
		Tap(-1, 0);
		Place(Item("Misc_Relic"), 1, 0);
		Tap(1, 0);
		int wins = 0;
		// Once the Clover and Relic are held, GetChances(16) must win 440 to 560 times out of
		// 2000, which is about 25 percent.
		for (int i = 0; i < 2000; i++)
			wins += p.GetChances(16) ? 1 : 0;
		Assert.InRange(wins, 440, 560);
	}

	[Fact]
	public void QuestCountersKeepTheirBestAndSaveUnderTheirNames()
	{
		StartAtMain();
		SystemInfo info = Object.FindObjectOfType<SystemInfo>();
		// HaveGold keeps its best value, so the 50 stays when the second call reports 10. Combo
		// keeps 3 over 2, while the two gambles add up to 50 under Shrine256.
		info.AddGold(5, 50);
		info.AddGold(-40, 10);
		info.CompleteCombo(3);
		info.CompleteCombo(2);
		info.AddGamble(30);
		info.AddGamble(20);
		info.AddKill();
		info.AddKillRanged();
		info.AddDeath();
		Dictionary<string, int> expected = new Dictionary<string, int>
		{
			{ "HaveGold", 50 }, { "Combo", 3 }, { "Shrine256", 50 }, { "Kill100", 1 }, { "Kill100WithBow", 1 }, { "Die100", 1 },
		};
		foreach (KeyValuePair<string, int> pair in expected)
		{
			Assert.Equal(pair.Value, PlayerPrefs.GetInt(pair.Key));
			Assert.Equal(pair.Value, info.quests.Single(q => q.type.ToString() == pair.Key).qtAtual);
		}

		// A completed quest stops counting: another kill leaves 250 in memory and the saved 1
		// unchanged.
		info.quests[0].qtAtual = 250;
		info.quests[0].isComplete = true;
		info.AddKill();
		Assert.Equal(250, info.quests[0].qtAtual);
		Assert.Equal(1, PlayerPrefs.GetInt("Kill100"));
	}

	[Fact]
	public void PassiveItemsChangeThePlayerWhenPickedUp()
	{
		Player p = Arena();
		MiscItems[] pickups = { MiscItems.ArmorGreen, MiscItems.ArmorRed, MiscItems.HeartGold, MiscItems.HeartFuel, MiscItems.Aljava, MiscItems.HelmGreen, MiscItems.HelmRed, MiscItems.Shielding, MiscItems.GlassShield };
		foreach (MiscItems type in pickups)
			Object.Instantiate(Item("Misc_" + type)).GetComponent<Misc>().GetItem();
		// These are the totals after all nine pickups. With hpMax at 7 the health bar shows 7
		// hearts, and the shield's first heart is cyan.
		Assert.Equal(7f, p.hpMax);
		Assert.Equal(3f, p.hp);
		Assert.Equal(15, p.gold);
		Assert.Equal(115, p.lampFuel);
		Assert.Equal(2, p.bullets);
		Assert.Equal(7, p.maxRange);
		Assert.Equal(4, p.minRange);
		Assert.Equal(4f, p.shieldMax);
		Assert.Equal(7, p.GetComponent<HealthBar>().hearts.Count);
		Assert.Equal(Color.cyan, p.GetComponent<ShieldBar>().hearts[0].GetComponent<UnityEngine.UI.Image>().color);

		p.items.Add(MiscItems.Magnet);
		p.items.Add(MiscItems.SpikyShoes);
		// The gold prefab is set to 4 before the coin is placed, so collecting it gives at least
		// 15 + 4 = 19.
		GameManager.instance.gold.GetComponent<Gold>().SetQt(4);
		GameObject coin = Place(GameManager.instance.gold, -1, -1);
		Enemy dummy = PlaceEnemy(Board.enemyTiles1[1], 1, 1);
		dummy.Stun(9);
		dummy.movementSpeedA = 1;
		// Stepping right, past the diagonal coin, must collect it, and must leave the stunned
		// dummy next to the new tile at 1.5 HP.
		Tap(1, 0);
		Assert.False(coin.activeSelf);
		Assert.True(p.gold >= 19);
		Assert.Equal(1.5f, dummy.GetHP());
	}

	[Fact]
	public void DamageAddsBonusesThenDoublesThenHalves()
	{
		Player p = Arena();
		// Bonuses add first: the three items and two combos reach 3.5, and Bloody at 1 hp adds 1,
		// giving 4.5.
		Assert.Equal(1f, p.GetDamage());
		p.items.AddRange(new[] { MiscItems.HalfDamage, MiscItems.FullDamage, MiscItems.Combo });
		p.AddCombo();
		p.AddCombo();
		Assert.Equal(3.5f, p.GetDamage());
		p.items.Add(MiscItems.Bloody);
		p.hp = 1;
		Assert.Equal(4.5f, p.GetDamage());
		// Each GetDamage call counts these down. With both active, damage doubles and halves to
		// 4.5; with the buff alone it is 9; with neither it is 4.5 again.
		p.BuffDmg(2);
		p.DebuffDmg(1);
		Assert.Equal(4.5f, p.GetDamage());
		Assert.Equal(9f, p.GetDamage());
		Assert.Equal(4.5f, p.GetDamage());
		// Invincibility adds 1 more, giving 5.5.
		p.Invincible(1);
		Assert.Equal(5.5f, p.GetDamage());
	}

	[Fact]
	public void CounterAttacksFollowTheBlockOrder()
	{
		Player p = Arena();
		Enemy dummy = Place(Board.enemyTiles1[1], 1, 0).GetComponent<Enemy>();
		dummy.hpBase = 50;
		dummy.SetNormalEnemy();
		Engine.Step();
		dummy.Stun(50);
		Do("key Space");

		// Under the block debuff the hit goes to hp, leaving 2.5, while the shield stays at 3 and
		// the debuff ends. The next hit drops the shield from 3 to 2.
		p.DecreaseBlock(1);
		Tap(1, 0);
		Assert.Equal(2.5f, p.hp);
		Assert.Equal(3f, p.shield);
		Assert.Equal(0, p.blockDebuffTurns);

		Tap(1, 0);
		Assert.Equal(2.5f, p.hp);
		Assert.Equal(2f, p.shield);

		p.shield = 0;
		// The block absorbs one hit and then ends, so the following hit with no shield costs 0.5
		// hp.
		p.Block(1);
		Tap(1, 0);
		Assert.Equal(2.5f, p.hp);
		Assert.Equal(0, p.blockTurns);
		Tap(1, 0);
		Assert.Equal(2f, p.hp);

		p.shield = 3;
		// A Retaliate elite still costs 0.5 hp even with a shield of 3.
		dummy.type = EliteType.Retaliate;
		Tap(1, 0);
		Assert.Equal(1.5f, p.hp);
	}

	[Fact]
	public void TheAnkhRevivesBeforeTheSecondAnkhAndDeathIsFinal()
	{
		Player p = Arena();
		Place(Item("Misc_Ankh2"), 1, 0);
		// Ankh2 is picked up first, yet the plain Ankh must be the one used at the first death.
		Tap(1, 0);
		Place(Item("Misc_Ankh"), -1, 0);
		Tap(-1, 0);
		// The first lethal hit revives at 1 hp with 50 fuel and damage 2. The Ankh2 revival leaves
		// 0.5 hp, no fuel and damage 5.
		p.OnHit(5);
		Assert.Equal(1f, p.hp);
		Assert.Equal(50, p.lampFuel);
		Assert.Equal(new[] { MiscItems.Ankh2 }, p.items);
		Assert.Equal(2f, p.GetDamage());
		p.OnHit(1);
		Assert.Equal(0.5f, p.hp);
		Assert.Equal(0, p.lampFuel);
		Assert.Equal(5f, p.GetDamage());
		Assert.Empty(p.items);
		p.OnHit(1);
		// The third death is final: two seconds later the score window is showing and Die100 is
		// saved as 1.
		Do("wait 2");
		Assert.True(p.windowScore.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("Die100"));
	}

	[Fact]
	public void ActiveItemsWaitOutTheirCooldown()
	{
		Player p = Arena();
		p.items.Add(MiscItems.Watch);
		Place(Item("Active_Heal"), 1, 0);
		Tap(1, 0);
		ActiveItem heal = p.activeItem.GetComponent<ActiveItem>();
		Assert.Equal(2, heal.CDMax);
		p.OnHit(2);
		p.UseActive();
		Do("wait 1");
		Assert.Equal(1.5f, p.hp);
		// A second use during the cooldown heals nothing, and three skipped turns bring the
		// cooldown to 0.
		p.UseActive();
		Do("wait 1");
		Assert.Equal(1.5f, p.hp);
		for (int i = 0; i < 3; i++)
			Do("call Player SkipTurn");
		Assert.Equal(0, heal.CDAtual);
		Assert.Equal("0", p.cooldownText.text);
		p.UseActive();
		Do("wait 1");
		Assert.Equal(2f, p.hp);
	}

	[Fact]
	public void WallsStopArrowsAndArrowItemsSplashAndReturnThem()
	{
		Player p = Room1();
		// Room1's fixed walls stand between the player and this dummy three tiles up.
		Enemy behind = PlaceEnemy(Board.enemyTiles1[1], 0, 3);
		Do("key Space", "key Space");
		Tap(0, 3);
		// The blocked arrow leaves the dummy at 2 HP, leaves no projectile, and still spends the
		// only arrow.
		Assert.Equal(2f, behind.GetHP());
		Assert.Empty(Tagged("Projectile"));
		Assert.Equal(0, p.bullets);

		p.bullets = 1;
		p.items.Add(MiscItems.ArrowExplode);
		p.items.Add(MiscItems.KillingBlow);
		Enemy target = PlaceEnemy(Board.enemyTiles1[0], -2, 0);
		Enemy weak = PlaceEnemy(Board.enemyTiles1[0], -1, 1);
		weak.OnHit(0.5f);
		Enemy neighbour = PlaceEnemy(Board.enemyTiles1[1], -2, -1);
		Do("key Space", "key Space");
		// The splash kills both the target and the pre-hit weak enemy, takes the neighbour to 1.5
		// HP, and the arrow returns to the count.
		Tap(-2, 0);
		Assert.True(target == null);
		Assert.True(weak == null);
		Assert.Equal(1.5f, neighbour.GetHP());
		Assert.Equal(1, p.bullets);
	}

	[Fact]
	public void NoMarkerLeavesTheBoardOrStepsOntoItsBorder()
	{
		Player p = Arena();
		p.items.Add(MiscItems.Astral);
		// At (1,1), beside the border, no range marker may sit below 1, yet at least one marker
		// must exist.
		p.SetPosition(new Vector3(1, 1));
		Assert.DoesNotContain(p.weaponRange, m => m != null && (m.transform.position.x < 1 || m.transform.position.y < 1));
		Assert.Contains(p.weaponRange, m => m != null);

		// On the boss board at (2,4) with the bow, no marker may sit left of x 0 and no error may
		// be logged.
		Do("call Main Camera ReloadBoss");
		p.SetPosition(new Vector3(2, 4));
		Do("key Space", "key Space");
		Assert.Same(p.bow.GetComponent<Weapon>(), p.GetWeapon());
		Assert.DoesNotContain(p.weaponRange, m => m != null && m.transform.position.x < 0);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ATapOutsideEveryMarkerDoesNothing()
	{
		Player p = Arena();
		Vector3 at = p.transform.position;
		// Offset (5,5) and offset (0,0), the player's own tile, hit no marker. So there is no
		// move, no fuel is spent, and the turn stays the player's.
		Tap(5, 5);
		Tap(0, 0);
		Assert.Equal(at, p.transform.position);
		Assert.Equal(100, p.lampFuel);
		Assert.True(GameManager.instance.playersTurn);
	}

	[Fact]
	public void EnemiesMoveByTheirPatternAndStopChasingTheStealthy()
	{
		Player p = Arena();
		Enemy roller = PlaceEnemy(Board.enemyTiles1[4], -2, 0);
		Enemy archer = PlaceEnemy(Board.enemyTiles1[2], 0, -1);
		archer.Stun(2);
		List<float> xs = new List<float>();
		for (int i = 0; i < 6; i++)
		{
			Do("call Player SkipTurn");
			// Packs x and y into one float so Distinct counts positions; more than two positions
			// means the roller kept moving.
			xs.Add(roller.transform.position.x + roller.transform.position.y * 100);
		}
		Assert.True(xs.Distinct().Count() > 2);

		// Stealth 9 must keep a placed slime still for two turns; once stealth is cleared, three
		// turns cost the player hp.
		p.Stealth(9);
		Enemy slime = PlaceEnemy(Board.enemyTiles1[0], 1, 1);
		Vector3 at = slime.transform.position;
		Do("call Player SkipTurn", "call Player SkipTurn");
		Assert.Equal(at, slime.transform.position);

		p.Stealth(0);
		float hp = p.hp;
		Do("call Player SkipTurn", "call Player SkipTurn", "call Player SkipTurn");
		Assert.True(p.hp < hp);
	}

	[Fact]
	public void AnEnemyThePoisonKillsTakesNoFurtherAction()
	{
		Player p = StartRun();
		p.Equip(Object.Instantiate(Item("Active_Poison")));
		Engine.Step();
		int enemies = GameManager.instance.enemies.Count;
		Do("call Player UseActive", "call Player SkipTurn", "call Player SkipTurn", "wait 1");
		Assert.True(GameManager.instance.enemies.Count < enemies);
		Assert.True(GameManager.instance.playersTurn);

		// The enemy after a poison kill still acts in that turn.
		Enemy first = PlaceEnemy(Board.enemyTiles1[0], -1, -1), next = PlaceEnemy(Board.enemyTiles1[0], 1, 1);
		first.OnHit(first.GetHP() - 0.5f);
		first.Poison(1);
		next.Poison(1);
		// The first enemy has 0.5 HP left, so its poison tick kills it. The next enemy must still
		// take its own 0.5 tick in the same turn.
		first.sawPlayer = next.sawPlayer = true;
		float hp = next.GetHP();
		Do("call Player SkipTurn");
		// Relies on a destroyed UnityEngine.Object comparing equal to null.
		Assert.True(first == null);
		Assert.Equal(hp - 0.5f, next.GetHP());
	}

	[Fact]
	public void WallsStopLineMoversInTheDark()
	{
		Player p = Arena(19);
		Vector3 at = p.transform.position;
		List<Enemy> rollers = new List<Enemy>();
		// Puts a roller on every open inner cell more than 12 steps from the player where (x+y)
		// mod 7 is 0, and marks each one as having seen the player.
		for (int x = 1; x < Board.columns - 1; x++)
			for (int y = 1; y < Board.rows - 1; y++)
				if (Board.GetMapa(x, y) == 0 && Math.Abs(x - at.x) + Math.Abs(y - at.y) > 12 && (x + y) % 7 == 0)
				{
					Enemy e = PlaceEnemy(Board.enemyTiles1[4], x - at.x, y - at.y);
					e.sawPlayer = true;
					rollers.Add(e);
				}
		for (int turn = 0; turn < 12; turn++)
		{
			Do("call Player SkipTurn");
			// After each of 12 turns, every roller still alive must stand on an open cell.
			Assert.All(rollers.Where(e => e != null), e => Assert.Equal(0, Board.GetMapa((int)e.transform.position.x, (int)e.transform.position.y)));
		}
		Assert.Empty(Engine.Errors);
	}
}
