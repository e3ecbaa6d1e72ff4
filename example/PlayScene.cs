// The Play scene, built in code: the HUD canvas, the player, the camera, the exit arrow, the
// starting equipment and the Loader whose GameManager prefab carries the board's prefabs.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// PlayScene.Build fills the Play scene in order. The creation order is the order Host.Find and
	/// Look walk, so it decides which of two equal names "#1" picks.
	/// </summary>
	public static class PlayScene
	{
		/// <summary>
		/// This is 1 &lt;&lt; 8 = 256, the mask of the blocking layer. It is given to the player
		/// and to every enemy.
		/// </summary>
		const int Blocking = 1 << Kit.BlockingLayer;

		public static void Build()
		{
			Transform c = Kit.Canvas().transform;
			// The description text is made after its background, so both sit at 600, 40 and the
			// text comes later in the object order.
			Kit.Image("DescricaoMiscFundo", c, "Panel", 600, 40);
			Kit.Text("DescricaoMisc", c, "", 600, 40);
			GameObject stage = Kit.Image("StageBoss", c, "Banner", -600, 600).gameObject;
			Kit.Text("StageBossText", stage.transform, "", -600, 600);
			Kit.Obj("End", c, 600, 600);
			Kit.Obj("End2", c, -600, 600);
			Kit.Obj("Start", c, 1800, 600);
			// The weapon slot starts with no sprite. The active, armour and passive slots start
			// with placeholder sprites.
			Image uiWeapon = Kit.Image("UIWeapon", c, null, 60, 60);
			Image uiActive = Kit.Image("UIActive", c, "ActiveEmpty", 140, 60);
			uiActive.gameObject.AddComponent<Button>();
			Image uiArmor = Kit.Image("UIArmor", c, "BagClosed", 220, 60);
			// The bag swaps between these two sprites. Both come from Kit's cache, so they are the
			// same instances as any other "BagOpen" or "BagClosed" lookup.
			BagOpen bag = uiArmor.gameObject.AddComponent<BagOpen>();
			bag.open = Kit.Sprite("BagOpen");
			bag.close = Kit.Sprite("BagClosed");
			GameObject uiMisc = Kit.Image("UIMisc", c, "Slot", 300, 60).gameObject;
			// The passive slot carries the same components as a Misc item on the board, so code
			// that reads an item's description or type can read the slot the same way.
			uiMisc.AddComponent<Misc>();
			uiMisc.AddComponent<ItemSelectDescription>();
			uiMisc.AddComponent<UIMiscClick>();
			// The bag's passive-item slot.
			uiMisc.AddComponent<ItemSell>().type = ItemType.Passive;
			Kit.Image("FuelImage", c, "Fuel", 60, 760);
			Text foodText = Kit.Text("FoodText", c, "", 100, 760);
			Kit.Image("GoldImage", c, "Gold", 60, 720);
			Text goldText = Kit.Text("GoldText", c, "", 100, 720);
			Kit.Image("TimeImage", c, "Watch", 1140, 60);
			Kit.Image("UIPencil", c, "Pencil", 1140, 140);
			Text hpText = Kit.Text("HPText", c, "", 400, 760);
			Text shieldText = Kit.Text("ShieldText", c, "", 400, 720);
			Text killText = Kit.Text("KillText", c, "", 60, 100);
			Text cooldownText = Kit.Text("CooldownText", c, "", 140, 100);
			Kit.Text("DebuffText", c, "", 700, 760);
			GameObject arrowShield = Kit.Image("ArrowShield", c, "Arrow", 400, 680).gameObject;
			// The shield arrow starts hidden, so Look leaves it out until it is activated.
			arrowShield.SetActive(false);
			Kit.Text("TextItemId", c, "Item id:", 900, 400);
			Kit.Text("TextItemId1", c, "Spawn", 900, 360);
			Kit.Text("TextItemId2", c, "Close", 900, 320);
			// The item-id field has no Text of its own. Host's type command writes straight into
			// its InputField under the name "InputItemId".
			Kit.Obj("InputItemId", c, 1000, 400).AddComponent<InputField>();

			// Each part name must match what the scripts look up. The names repeat across windows
			// because they are searched per window.
			GameObject windowInfo = Kit.Window("WindowInfo", c, "WindowInfoImage", "WindowInfoText", "WindowInfoName", "WindowInfoType");
			GameObject windowInfoLittle = Kit.Window("WindowInfoLittle", c, "WindowInfoImage", "WindowInfoText", "WindowInfoName");
			// In the pause window, "WindowInfoImage" and "WindowInfoImage 1" are paths rather than
			// leaves. So they become two buttons, each with a WindowInfoText that SetTexts fills.
			GameObject windowPause = Kit.Window("WindowPause", c, "WindowInfoName", "WindowInfoImage/WindowInfoText", "WindowInfoImage 1/WindowInfoText");
			SetTexts(windowPause, "Game paused", "Continue", "Quit");
			GameObject windowConfirm = Kit.Window("WindowPauseConfirmation", c, "WindowInfoName", "WindowInfoName 1", "WindowInfoImage/WindowInfoText", "WindowInfoImage 1/WindowInfoText");
			SetTexts(windowConfirm, "Are you sure?", "No", "Yes");
			// This runs after SetTexts because SetTexts fills only the title and the two button
			// texts, not the second name line.
			windowConfirm.transform.FindChild("WindowInfoName 1").GetComponent<Text>().text = "You will lose your current progress.";
			GameObject windowScore = Kit.Window("WindowScore", c, "WindowInfoName", "EnemyText", "TimeText", "FloorText", "ScoreText");

			// The Play camera is zoomed in to an orthographic size of 3, against Kit's default of
			// 5.
			GameObject camera = Kit.Camera(0, 0, 3);
			CameraFollow follow = camera.AddComponent<CameraFollow>();

			// These two prefabs are shared by the player's bars and by every enemy and boss built
			// in GameManagerPrefab.
			GameObject uiHeart = Kit.Prefab("UIHeart", go => go.AddComponent<Image>());
			GameObject moveText = Kit.Prefab("UIMoveText", go => go.AddComponent<Text>());

			GameObject p = Kit.Obj("Player");
			p.tag = "Player";
			Player player = p.AddComponent<Player>();
			// The player is given the health bar first and then the shield and debuff bars, all
			// feeding their heart images from the same UIHeart prefab.
			Hearts(p.AddComponent<HealthBar>(), uiHeart);
			ShieldBar shieldBar = p.AddComponent<ShieldBar>();
			shieldBar.full = Kit.Sprite("ShieldFull");
			shieldBar.half = Kit.Sprite("ShieldHalf");
			shieldBar.empty = Kit.Sprite("ShieldEmpty");
			// There are no separate falling sprites. The fall and flip variants reuse the full and
			// half shield sprites.
			shieldBar.fullFall = shieldBar.full;
			shieldBar.halfFall = shieldBar.halfFallFlip = shieldBar.half;
			shieldBar.UIHeart = uiHeart;
			DebuffBar debuffs = p.AddComponent<DebuffBar>();
			debuffs.dmgIncrease = Kit.Sprite("DamageUp");
			debuffs.dmgDecrease = Kit.Sprite("DamageDown");
			debuffs.poison = Kit.Sprite("Poisoned");
			debuffs.shieldUp = Kit.Sprite("DefenseUp");
			debuffs.shieldDown = Kit.Sprite("DefenseDown");
			debuffs.UIHeart = uiHeart;
			Kit.Sprite(p, "Player", "Units");
			Kit.Box(p, false, Kit.BlockingLayer);
			p.AddComponent<Rigidbody2D>();
			p.AddComponent<Animator>();

			// The item list is built once. The same prefabs supply the starting weapon and bow
			// here and become the board's item pool in GameManagerPrefab.
			List<GameObject> items = Kit.Items();
			player.foodText = foodText;
			player.HPText = hpText;
			player.shieldText = shieldText;
			player.killText = killText;
			player.goldText = goldText;
			player.cooldownText = cooldownText;
			player.arrowShield = arrowShield;
			// The player's goldLess prefab has an Equip component and a quantity of 1, unlike the
			// board's Gold coin, which has a quantity of 5 and no Equip.
			player.goldLess = Kit.Prefab("GoldLess", go =>
			{
				go.tag = "GoldExplode";
				Kit.Sprite(go, "Coin", "Items");
				Kit.Box(go, true, Kit.ItemLayer);
				go.AddComponent<Gold>().qt = 1;
				go.AddComponent<Equip>();
			});
			// The player starts with 3 health and 3 shield. The lamp has 100 fuel, 10 range per
			// fuel, and a light range of 2 to 6.
			player.hpMax = 3;
			player.shieldMax = 3;
			player.lampFuel = 100;
			player.lampRangePerFuel = 10;
			player.minRange = 2;
			player.maxRange = 6;
			player.setupTime = 1;
			player.tutorialSprite = Kit.Sprite("Tutorial");
			player.achievementSprite = Kit.Sprite("Achievement");
			// Both step sounds point to one clip, since Kit.Clip makes a new clip per call.
			player.moveSound1 = player.moveSound2 = Kit.Clip("Step");
			player.eatSound = Kit.Clip("Eat");
			player.pickupSound = Kit.Clip("Pickup");
			player.pickupCoinSound = Kit.Clip("Coin");
			player.hitSound = Kit.Clip("Hit");
			player.shootSound = Kit.Clip("Shoot");
			player.teleportSound = Kit.Clip("Teleport");
			player.gameOverSound = Kit.Clip("GameOver");
			player.explosionSound = Kit.Clip("Explosion");
			player.hitPlayerSound = Kit.Clip("Hurt");
			player.windowInfo = windowInfo;
			player.windowInfoLittle = windowInfoLittle;
			player.windowPause = windowPause;
			player.windowPauseConfirmation = windowConfirm;
			player.windowScore = windowScore;
			// The indices depend on Kit.Items' order: 0 is the dagger and 2 the bow. Reordering
			// that list would change the starting equipment.
			player.weapon = Equipped(items[0], "Weapon_Dagger");
			player.bow = Equipped(items[2], "Weapon_Bow");
			// The white boots are made only here, with the Cross reach, and are not part of the
			// item pool.
			player.boots = Equipped(Kit.Boots("Boots_White", ItemRarity.Common, Kit.Cross), "Boots_White");
			player.UIWeapon = uiWeapon;
			player.UIArmor = uiArmor;
			player.UIActive = uiActive;
			player.UIMiscBase = uiMisc;
			player.UIMoveText = moveText;
			player.selectObj = Kit.Prefab("Select", go =>
			{
				Kit.Sprite(go, "Marker");
				Kit.Box(go, true);
				go.AddComponent<Select>();
			});
			player.bullet = Arrow("Projectile");
			// The mask is the blocking layer given to every object that Kit.Box placed on it, such
			// as walls, NPCs, enemies and the player.
			player.blockingLayer = Blocking;
			// The camera follows the player's transform, set after the player exists.
			follow.target = p.transform;

			GameObject arrow = Kit.Obj("Arrow");
			Kit.Sprite(arrow, "ExitArrow", "Units");
			arrow.AddComponent<Arrow>();

			// Loader is made last and holds only the GameManager prefab. The board's prefabs all
			// hang off that prefab.
			Kit.Obj("Loader").AddComponent<Loader>().gameManager = GameManagerPrefab(items, uiHeart, moveText);
		}

		static void SetTexts(GameObject window, string name, string first, string second)
		{
			// Every lookup assumes the part names passed to Kit.Window, and fails with a null
			// reference if one is missing.
			window.transform.FindChild("WindowInfoName").GetComponent<Text>().text = name;
			window.transform.FindChild("WindowInfoImage").FindChild("WindowInfoText").GetComponent<Text>().text = first;
			window.transform.FindChild("WindowInfoImage 1").FindChild("WindowInfoText").GetComponent<Text>().text = second;
		}

		static void Hearts(HealthBar bar, GameObject uiHeart)
		{
			bar.full = Kit.Sprite("HeartFull");
			bar.half = Kit.Sprite("HeartHalf");
			bar.empty = Kit.Sprite("HeartEmpty");
			bar.fullFall = bar.full;
			// As with the shield, the fall and flip sprites reuse the half heart.
			bar.halfFall = bar.halfFallFlip = bar.half;
			bar.poison = Kit.Sprite("Poison");
			bar.corrosion = Kit.Sprite("Corrosion");
			bar.stun = Kit.Sprite("Stun");
			bar.pet = Kit.Sprite("Pet");
			bar.confusion = Kit.Sprite("Confusion");
			bar.UIHeart = uiHeart;
		}

		/// <summary>The starting equipment: a copy of the item parked off the board.</summary>
		static GameObject Equipped(GameObject prefab, string name)
		{
			// The copy is renamed so it carries the given name rather than the one Instantiate
			// gives it. It is placed at 100, 100, far from the tiles.
			GameObject go = Object.Instantiate(prefab);
			go.name = name;
			go.transform.position = new Vector3(100, 100, 0);
			return go;
		}

		/// <summary>
		/// The tag doubles as the prefab name, giving "Projectile" for the player and
		/// "EnemyProjectile" for enemies. Each has three sprites for flight and for sticking.
		/// </summary>
		static GameObject Arrow(string tag)
		{
			return Kit.Prefab(tag, go =>
			{
				go.tag = tag;
				Kit.Sprite(go, "Arrow", "Items");
				Kit.Box(go, true, Kit.ItemLayer);
				go.AddComponent<Rigidbody2D>();
				Bullet b = go.AddComponent<Bullet>();
				b.arrow = Kit.Sprite("Arrow");
				b.stuck = Kit.Sprite("ArrowStuck");
				b.stuckFront = Kit.Sprite("ArrowStuckFront");
			});
		}

		static GameObject Enemy(string name, MovePattern pattern, AttackType attack, int speed, float hp, GameObject uiHeart, GameObject moveText, int turns = 1)
		{
			// Every enemy gets its own projectile prefab, made before its body. Both are built in
			// asset mode because this runs inside GameManagerPrefab's setup.
			GameObject bullet = Arrow("EnemyProjectile");
			return Kit.Prefab(name, go =>
			{
				go.tag = "Enemy";
				Enemy e = go.AddComponent<Enemy>();
				e.movementPattern = pattern;
				e.attack = attack;
				// Ranged enemies reach 4 tiles and melee ones 1 tile.
				e.attackRange = attack == AttackType.Ranged ? 4 : 1;
				e.moveSpeedBase = speed;
				e.hpBase = hp;
				e.movementTurns = turns;
				e.UIMoveText = moveText;
				e.bullet = bullet;
				e.blockingLayer = Blocking;
				Hearts(go.AddComponent<HealthBar>(), uiHeart);
				go.AddComponent<Animator>();
				Kit.Sprite(go, name, "Units");
				Kit.Box(go, false, Kit.BlockingLayer);
				go.AddComponent<Rigidbody2D>();
			});
		}

		static GameObject Boss(string name, BossType type, MovePattern pattern, int speed, GameObject go, GameObject uiHeart, GameObject moveText)
		{
			// Bosses are melee enemies with 6 health plus a Boss component. go is what the boss
			// uses: the shared fire prefab, or the Slime prefab for the spawning boss.
			GameObject boss = Enemy(name, pattern, AttackType.Melee, speed, 6, uiHeart, moveText);
			Boss b = boss.AddComponent<Boss>();
			b.type = type;
			b.go = go;
			return boss;
		}

		static GameObject Blocker(string name, string tag)
		{
			return Kit.Prefab(name, go =>
			{
				go.tag = tag;
				Kit.Sprite(go, name, "Units");
				// Blockers take a solid collider on the blocking layer and a sprite named after
				// the prefab.
				Kit.Box(go, false, Kit.BlockingLayer);
			});
		}

		static GameObject Npc(string name, NPCType type)
		{
			GameObject npc = Blocker(name, "NPC");
			npc.AddComponent<NPC>().type = type;
			return npc;
		}

		static GameObject Wall(string name, int hp)
		{
			GameObject wall = Blocker(name, "Wall");
			Wall w = wall.AddComponent<Wall>();
			// Ordinary walls take 2 hits. The outer walls get 1000, far more than the others.
			w.hp = hp;
			w.dmgSprite = Kit.Sprite("WallCracked");
			w.chopSound1 = w.chopSound2 = Kit.Clip("Chop");
			return wall;
		}

		static GameObject GameManagerPrefab(List<GameObject> items, GameObject uiHeart, GameObject moveText)
		{
			return Kit.Prefab("GameManager", go =>
			{
				// The BoardManager is added before the GameManager on the same prefab, so
				// GameManager.instance.boardScript can refer to it.
				BoardManager board = go.AddComponent<BoardManager>();
				GameManager gm = go.AddComponent<GameManager>();
				// One fire prefab is shared by the game manager, the Fire boss and the fire trap.
				GameObject fire = Kit.Fire();

				gm.goldText = Kit.Prefab("PriceText", t => t.AddComponent<Text>());
				gm.gold = Kit.Prefab("Gold", g =>
				{
					g.tag = "Gold";
					Kit.Sprite(g, "Coin", "Items");
					Kit.Box(g, true, Kit.ItemLayer);
					g.AddComponent<Gold>().qt = 5;
				});
				gm.floatingText = Kit.Prefab("FloatingText", t =>
				{
					t.AddComponent<Text>();
					t.AddComponent<FloatingText>();
				});
				gm.floatingImage = Kit.Prefab("FloatingImage", t =>
				{
					t.AddComponent<Image>();
					t.AddComponent<FloatingImage>();
				});
				gm.moveBlock = Kit.Prefab("MoveBlock", t => Kit.Sprite(t, "MoveBlock"));
				gm.fire = fire;
				gm.potions = new List<GameObject>
				{
					Kit.Potion("Red", "Vermelha", Color.red), Kit.Potion("Blue", "Azul", Color.blue),
					Kit.Potion("Green", "Verde", Color.green), Kit.Potion("Yellow", "Amarela", Color.yellow),
					Kit.Potion("Cyan", "Ciano", Color.cyan), Kit.Potion("Gray", "Cinza", Color.gray),
				};

				board.exit = Kit.Prefab("Exit", e =>
				{
					e.tag = "Exit";
					Kit.Sprite(e, "Exit", "Items");
					Kit.Box(e, true, Kit.ItemLayer);
				});
				board.floorTiles = new GameObject[2];
				for (int i = 0; i < 2; i++)
					board.floorTiles[i] = Kit.Prefab("Floor", f =>
					{
						f.tag = "Floor";
						Kit.Sprite(f, "Floor" + i, "Floor");
						Kit.Box(f, true, Kit.FloorLayer);
						f.AddComponent<Ground>();
					});
				board.wallTiles = new GameObject[5];
				for (int i = 0; i < 5; i++)
					board.wallTiles[i] = Wall("Wall" + i, 2);
				board.outerWallTiles = new[] { Wall("OuterWall0", 1000), Wall("OuterWall1", 1000) };

				// The Slime is kept in a variable because the spawning boss reuses the same
				// prefab.
				GameObject melee = Enemy("Slime", MovePattern.WaitMove, AttackType.Melee, 1, 1, uiHeart, moveText);
				board.enemyTiles1 = new[]
				{
					melee,
					Enemy("Dummy", MovePattern.Static, AttackType.Melee, 0, 2, uiHeart, moveText),
					Enemy("Archer", MovePattern.WaitMove, AttackType.Ranged, 2, 1, uiHeart, moveText),
					Enemy("Runner", MovePattern.WaitMoveMove, AttackType.Melee, 2, 1, uiHeart, moveText),
					Enemy("Roller", MovePattern.Line, AttackType.Melee, 1, 1, uiHeart, moveText),
				};
				board.enemyTiles2 = new[]
				{
					Enemy("Ogre", MovePattern.WaitMove, AttackType.Melee, 1, 2, uiHeart, moveText),
					Enemy("Turret", MovePattern.Static, AttackType.Ranged, 1, 2, uiHeart, moveText),
					Enemy("Hunter", MovePattern.WaitMove, AttackType.Ranged, 2, 2, uiHeart, moveText),
					Enemy("Rusher", MovePattern.WaitMoveMove, AttackType.Melee, 2, 2, uiHeart, moveText),
					Enemy("Boulder", MovePattern.Line, AttackType.Melee, 1, 2, uiHeart, moveText),
				};
				// The third tier shares the second tier's array, not a copy.
				board.enemyTiles3 = board.enemyTiles2;
				board.bossTiles = new List<GameObject>
				{
					Boss("Boss_Fire", BossType.Fire, MovePattern.WaitMoveMove, 3, fire, uiHeart, moveText),
					Boss("Boss_Spawn", BossType.Spawn, MovePattern.WaitMove, 2, melee, uiHeart, moveText),
				};
				// The pool is built from the same item prefabs that the player's starting dagger
				// and bow were copied from.
				board.items = items.ToArray();
				board.traps = new[]
				{
					Kit.Prefab("FireTrap", t =>
					{
						Kit.Sprite(t, "TrapOff", "Items");
						Trap trap = t.AddComponent<Trap>();
						trap.type = TrapType.Fire;
						trap.cdMax = 3;
						trap.go = fire;
						trap.spriteActive = Kit.Sprite("TrapOn");
						trap.spriteDisable = Kit.Sprite("TrapOff");
					}),
				};
				board.resourceTiles = new List<GameObject>
				{
					Kit.Resource("Food", "Food", ItemRarity.Common, 1),
					Kit.Resource("Fuel", "Fuel", ItemRarity.Common, 20),
					Kit.Resource("ShieldCharge", "Shield", ItemRarity.Uncommon, 1),
					Kit.Resource("Arrows", "Bullet", ItemRarity.Uncommon, 1),
					Kit.Misc(MiscItems.CardGold, ItemRarity.Rare),
					Kit.Misc(MiscItems.CardShield, ItemRarity.Rare),
					Kit.Misc(MiscItems.CardShop, ItemRarity.Rare),
					Kit.Misc(MiscItems.CardGamble, ItemRarity.Rare),
					Kit.Misc(MiscItems.CardConsumable, ItemRarity.Rare),
					Kit.Misc(MiscItems.CardWeapon, ItemRarity.Rare),
					Kit.Misc(MiscItems.MedPack, ItemRarity.Legendary),
				};
				board.fuelTiles = new List<GameObject>
				{
					Kit.Resource("FuelSmall", "Fuel", ItemRarity.Common, 10),
					Kit.Resource("FuelMedium", "Fuel", ItemRarity.Common, 25),
					Kit.Resource("FuelLarge", "Fuel", ItemRarity.Common, 50),
				};
				board.hpTiles = new List<GameObject>
				{
					Kit.Resource("FoodSmall", "Food", ItemRarity.Common, 0.5f),
					Kit.Resource("FoodMedium", "Food", ItemRarity.Common, 1),
					Kit.Resource("FoodLarge", "Food", ItemRarity.Common, 2),
				};
				board.sapling = Kit.Misc(MiscItems.Sapling, ItemRarity.Legendary);
				// Shadows start fully opaque. Host.Board treats an alpha above 0.99 as dark, so
				// tiles stay blank until their shadow is lightened.
				board.shadowObject = Kit.Prefab("Shadow", s => Kit.Sprite(s, "Shadow", "Shadow").color = new Color(0, 0, 0, 1));
				board.shopKeeper = Npc("ShopKeeper", NPCType.Shop);
				board.gambles = new[]
				{
					Npc("NPC_Gamble", NPCType.Gambler), Npc("NPC_Enchanter", NPCType.Enchanter),
					Npc("NPC_Evil", NPCType.Evil), Npc("NPC_Consumable", NPCType.Consumable),
				};
				board.lever = Blocker("Lever", "Lever");
				// The Lever component is added after Blocker returns. It is still built in asset
				// mode because this runs inside the GameManager prefab's setup.
				board.lever.AddComponent<Lever>();
				board.secretWall = Blocker("SecretWall", "SecretWall");
				board.chest = Blocker("Chest", "Chest");
				board.chestGold = Blocker("ChestGold", "ChestGold");
				// The tutorial's teleport item gets a null trap prefab, which Active uses only for
				// the Trap type.
				board.tutorialItems = new List<GameObject> { Kit.Misc(MiscItems.Vision, ItemRarity.Common), Kit.Active(ActiveItems.Teleport, ItemRarity.Common, fire, null) };
				board.tutorialText = Kit.Prefab("TutorialText", t =>
				{
					t.tag = "TutorialText";
					// The tutorial text has a trigger collider on the item layer but no sprite,
					// and Host.Rank gives it rank 0, so it never shows on the board.
					Kit.Box(t, true, Kit.ItemLayer);
					t.AddComponent<TutorialText>();
				});
			});
		}
	}
}
