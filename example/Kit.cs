// The host's building kit: scene objects, UI pieces and blank placeholder prefabs, made in code
// where Unity would load them from scene and prefab files.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Kit builds scene objects and prefabs in code. Prefab-building methods call each other, so a
	/// prefab often holds other prefabs made inside its own setup.
	/// </summary>
	public static class Kit
	{
		/// <summary>
		/// These layer numbers are shared with PlayScene, which turns BlockingLayer into the mask 1
		/// &lt;&lt; 8 = 256 for the player and enemies.
		/// </summary>
		public const int BlockingLayer = 8;
		public const int ItemLayer = 9;
		public const int FloorLayer = 10;

		/// <summary>
		/// The cache keeps one sprite per name for the whole run. Host compares sprites by
		/// reference, so the names used for a bar's sprites must match the ones its hearts are
		/// given.
		/// </summary>
		static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

		/// <summary>A blank placeholder sprite; the same name gives the same sprite.</summary>
		public static Sprite Sprite(string name)
		{
			Sprite s;
			if (!sprites.TryGetValue(name, out s))
				sprites[name] = s = new Sprite(name);
			return s;
		}

		public static AudioClip Clip(string name, float seconds = 0.3f)
		{
			// Unlike sprites, each call makes a new clip, even for a name already used.
			return new AudioClip(name, seconds);
		}

		public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
		{
			GameObject go = new GameObject(name);
			// The object is parented before its position is set, so the given coordinates are
			// applied after it is placed under the parent.
			if (parent != null)
				go.transform.SetParent(parent);
			go.transform.position = new Vector3(x, y, z);
			return go;
		}

		/// <summary>Builds a prefab: an object outside the scene, to be instantiated.</summary>
		public static GameObject Prefab(string name, Action<GameObject> setup)
		{
			// The previous mode is saved and restored in finally rather than set back to false.
			// Prefabs built inside another prefab's setup, as in GameManagerPrefab, leave the
			// outer build still in asset mode. The mode is restored even if setup throws.
			bool was = Engine.AssetMode;
			Engine.AssetMode = true;
			try
			{
				GameObject go = new GameObject(name);
				setup(go);
				return go;
			}
			finally
			{
				Engine.AssetMode = was;
			}
		}

		/// <summary>
		/// This overload adds a renderer and fills it from the sprite cache by name, on the given
		/// sorting layer.
		/// </summary>
		public static SpriteRenderer Sprite(GameObject go, string sprite, string layer = "Default")
		{
			SpriteRenderer r = go.AddComponent<SpriteRenderer>();
			r.sprite = Sprite(sprite);
			r.sortingLayerName = layer;
			return r;
		}

		public static BoxCollider2D Box(GameObject go, bool trigger, int layer = 0)
		{
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			box.isTrigger = trigger;
			// Box also sets the object's layer. A default of 0 leaves the object off the item,
			// floor and blocking layers.
			go.layer = layer;
			return box;
		}

		public static GameObject Canvas()
		{
			GameObject canvas = new GameObject("Canvas");
			// The canvas is given a 1200 by 800 rect and the "Canvas" tag.
			canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1200, 800);
			canvas.tag = "Canvas";
			return canvas;
		}

		public static GameObject Camera(float x = 0, float y = 0, float size = 5)
		{
			// The camera sits at z = -10 and carries the MainCamera tag.
			GameObject cam = Obj("Main Camera", null, x, y, -10);
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>().orthographicSize = size;
			return cam;
		}

		public static Text Text(string name, Transform parent, string text = "", float x = 0, float y = 0)
		{
			GameObject go = Obj(name, parent, x, y);
			Text t = go.AddComponent<Text>();
			t.text = text;
			return t;
		}

		public static Image Image(string name, Transform parent, string sprite = null, float x = 0, float y = 0)
		{
			GameObject go = Obj(name, parent, x, y);
			Image i = go.AddComponent<Image>();
			i.sprite = sprite == null ? null : Sprite(sprite);
			return i;
		}

		/// <summary>
		/// An info window, hidden at first, with the children the scripts look it up by: "A/B" is a
		/// text B inside A, a name ending in Image an image, any other name a text.
		/// </summary>
		public static GameObject Window(string name, Transform canvas, params string[] parts)
		{
			// The window itself is an image with the "Window" sprite, and parts are created under
			// it in the order given.
			GameObject w = Image(name, canvas, "Window").gameObject;
			foreach (string part in parts)
			{
				string[] path = part.Split('/');
				Transform parent = w.transform;
				for (int i = 0; i < path.Length - 1; i++)
					parent = parent.FindChild(path[i]) ?? Image(path[i], parent, "Button").transform;
				string leaf = path[path.Length - 1];
				if (leaf.EndsWith("Image"))
					Image(leaf, parent, "Blank");
				else
					Text(leaf, parent);
			}
			// Because the window is inactive, Host.Find and Look skip it and its children until
			// something activates it.
			w.SetActive(false);
			return w;
		}

		public static ItemSelectDescription Describe(GameObject go, string name, string kind)
		{
			ItemSelectDescription d = go.AddComponent<ItemSelectDescription>();
			d.nameItemEnglish = name;
			d.nameItem = name;
			// Both the English and Portuguese fields are filled. The Portuguese ones are marked
			// "(pt)" or use Portuguese words.
			d.descriptionInEnglish = name + ": " + kind + ".";
			d.description = name + ": " + kind + " (pt).";
			d.descriptionActivateInEnglish = name + " used.";
			d.descriptionActivate = name + " usado.";
			return d;
		}

		public static ItemSell Sell(GameObject go, ItemRarity rarity, ItemType type, float quantity = 0)
		{
			ItemSell s = go.AddComponent<ItemSell>();
			s.rarity = rarity;
			s.type = type;
			// The cost rises by 15 for each step of the rarity's underlying value. A rarity with
			// value 2 costs 10 + 30 = 40.
			s.cost = 10 + 15 * (int)rarity;
			s.quantity = quantity;
			return s;
		}

		static Vector2[] Area(params int[] xy)
		{
			// Values are read as x, y pairs. An odd trailing value is dropped by the integer
			// division.
			Vector2[] area = new Vector2[xy.Length / 2];
			for (int i = 0; i < area.Length; i++)
				area[i] = new Vector2(xy[2 * i], xy[2 * i + 1]);
			return area;
		}

		/// <summary>
		/// Cross lists the four orthogonal neighbours as x, y pairs, and is used as the reach of
		/// the dagger, shovel, broken weapon and plain boots.
		/// </summary>
		public static readonly int[] Cross = { 0, 1, 0, -1, 1, 0, -1, 0 };

		/// <summary>
		/// Pickup makes the base shared by items lying on the board: a trigger collider on the item
		/// layer and a sprite on the Items sorting layer.
		/// </summary>
		static GameObject Pickup(string name, string tag, string sprite)
		{
			return Prefab(name, go =>
			{
				go.tag = tag;
				Sprite(go, sprite, "Items");
				Box(go, true, ItemLayer);
			});
		}

		/// <summary>A marker that DestroyAnim removes after its short animation.</summary>
		public static GameObject Effect(string name)
		{
			return Prefab(name, go =>
			{
				Sprite(go, name);
				go.AddComponent<DestroyAnim>();
			});
		}

		public static GameObject Weapon(WeaponType type, ItemRarity rarity, params int[] area)
		{
			// Bows are tagged "Bow" and all other weapons "Weapon". Each weapon gets a new "Slash"
			// effect prefab of its own.
			GameObject prefab = Pickup("Weapon_" + type, type == WeaponType.Bow ? "Bow" : "Weapon", "Weapon" + type);
			Weapon w = prefab.AddComponent<Weapon>();
			w.type = type;
			w.area = Area(area);
			w.animationHold = Effect("Slash");
			prefab.AddComponent<Equip>().pickUp = true;
			Describe(prefab, type.ToString(), "weapon");
			Sell(prefab, rarity, ItemType.Weapon);
			return prefab;
		}

		public static GameObject Boots(string name, ItemRarity rarity, params int[] area)
		{
			GameObject prefab = Pickup(name, "Boots", name);
			prefab.AddComponent<Boots>().area = Area(area);
			prefab.AddComponent<Equip>().pickUp = true;
			Describe(prefab, name, "boots");
			Sell(prefab, rarity, ItemType.Boots);
			return prefab;
		}

		public static GameObject Active(ActiveItems type, ItemRarity rarity, GameObject fire, GameObject playerTrap)
		{
			GameObject prefab = Pickup("Active_" + type, "ActiveItem", "Active" + type);
			ActiveItem a = prefab.AddComponent<ActiveItem>();
			a.type = type;
			a.CDMax = 4;
			// Fire and Trap items reuse the prefabs passed in. Every other active item gets a new
			// "Blast" effect.
			a.go = type == ActiveItems.Fire ? fire : (type == ActiveItems.Trap ? playerTrap : Effect("Blast"));
			prefab.AddComponent<Equip>().pickUp = true;
			Describe(prefab, type.ToString(), "active item");
			Sell(prefab, rarity, ItemType.Active);
			return prefab;
		}

		public static GameObject Misc(MiscItems type, ItemRarity rarity)
		{
			GameObject prefab = Pickup("Misc_" + type, "Misc", "Misc" + type);
			prefab.AddComponent<Misc>().type = type;
			Describe(prefab, type.ToString(), "passive item");
			Sell(prefab, rarity, ItemType.Passive);
			return prefab;
		}

		public static GameObject Potion(string english, string portuguese, Color color)
		{
			// A potion starts as a Misc item and is then renamed, tinted and given its colour
			// names. Its descriptions are overwritten with the generic potion text.
			GameObject prefab = Misc(MiscItems.Potion, ItemRarity.Uncommon);
			prefab.name = "Potion_" + english;
			prefab.GetComponent<SpriteRenderer>().color = color;
			Potion p = prefab.AddComponent<Potion>();
			p.colorNameEnglish = english;
			p.colorName = portuguese;
			ItemSelectDescription d = prefab.GetComponent<ItemSelectDescription>();
			d.descriptionInEnglish = "potion.";
			d.description = "Pocao";
			return prefab;
		}

		public static GameObject Resource(string name, string tag, ItemRarity rarity, float quantity)
		{
			GameObject prefab = Pickup(name, tag, name);
			Describe(prefab, name, "resource");
			Sell(prefab, rarity, ItemType.Passive, quantity);
			return prefab;
		}

		/// <summary>The fire that traps, the Fire boss and the Fire item shoot.</summary>
		public static GameObject Fire()
		{
			return Prefab("Fire", go =>
			{
				Sprite(go, "Fire", "Units");
				Box(go, true);
				// Nothing blocks a fire's step: it burns what it reaches and dies on a wall tile.
				go.AddComponent<Fire>();
			});
		}

		// The types of the achievement items, in quest order.
		static readonly MiscItems[] Achievements = { MiscItems.Relic, MiscItems.Astral, MiscItems.ExplosiveGold, MiscItems.Combo, MiscItems.Ankh2, MiscItems.Gambler, MiscItems.SaplingRed, MiscItems.Sacred, MiscItems.Aghanim };

		/// <summary>
		/// The item prefabs SystemInfo and the Play scene share: one per weapon type, boots, one per
		/// ActiveItems value that UseItem handles, one per MiscItems value (potions and achievement
		/// items apart).
		/// </summary>
		public static List<GameObject> Items()
		{
			GameObject fire = Fire();
			GameObject playerTrap = Prefab("PlayerTrap", go =>
			{
				go.tag = "Trap";
				Sprite(go, "PlayerTrap", "Items");
				Box(go, true, ItemLayer);
			});
			List<GameObject> items = new List<GameObject>
			{
				Weapon(WeaponType.Dagger, ItemRarity.Common, Cross),
				Weapon(WeaponType.LongSword, ItemRarity.Uncommon, 0, 1, 0, -1, 1, 0, -1, 0, 0, 2, 0, -2, 2, 0, -2, 0),
				Weapon(WeaponType.Bow, ItemRarity.Rare, 0, 2, 0, -2, 2, 0, -2, 0, 0, 3, 0, -3, 3, 0, -3, 0),
				Weapon(WeaponType.Shovel, ItemRarity.Common, Cross),
				Weapon(WeaponType.Broken, ItemRarity.Common, Cross),
				Boots("Boots_Jump", ItemRarity.Uncommon, 0, 1, 0, -1, 1, 0, -1, 0, 0, 2, 0, -2, 2, 0, -2, 0),
			};
			// Each entry's rarity cycles through the first four rarity values by position. The
			// first gets value 0, the fifth value 0 again.
			ActiveItems[] actives =
			{
				ActiveItems.DamageRoom, ActiveItems.Fire, ActiveItems.d6, ActiveItems.Pet, ActiveItems.Swap,
				ActiveItems.Teleport, ActiveItems.Stealth, ActiveItems.Invincible, ActiveItems.Stun,
				ActiveItems.Confusion, ActiveItems.Poison, ActiveItems.DamageRange, ActiveItems.Heal,
				ActiveItems.TeleportShop, ActiveItems.Trap,
			};
			for (int i = 0; i < actives.Length; i++)
				items.Add(Active(actives[i], (ItemRarity)(i % 4), fire, playerTrap));
			int n = 0;
			// Potions and achievement items are left out here. Because n counts only the items
			// that are added, rarities cycle over the added items without gaps.
			foreach (MiscItems type in Enum.GetValues(typeof(MiscItems)))
				if (type != MiscItems.Potion && Array.IndexOf(Achievements, type) < 0)
					items.Add(Misc(type, (ItemRarity)(n++ % 4)));
			// The order matters elsewhere: PlayScene takes the dagger at index 0 and the bow at
			// index 2 as starting equipment.
			return items;
		}

		/// <summary>Items that completed achievements add to the chest pool, one per quest.</summary>
		public static List<GameObject> AchievementItems()
		{
			List<GameObject> items = new List<GameObject>();
			// Every achievement item is legendary, in the order of the Achievements array.
			foreach (MiscItems type in Achievements)
				items.Add(Misc(type, ItemRarity.Legendary));
			return items;
		}
	}
}
