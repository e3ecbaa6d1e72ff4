// The scenes Main, Options, Item, Quest and Tutorial, built in code with the objects their scripts
// look up by name, tag or field. The Play scene is in PlayScene.cs.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static class Scenes
	{
		/// <summary>
		/// Engine keeps one builder per name, and a later registration replaces an earlier one.
		/// Reset leaves this registry alone, so registering once before the first LoadScene is
		/// enough. Loading a name that was never registered logs an error and keeps the current
		/// scene.
		/// </summary>
		public static void Register()
		{
			Engine.RegisterScene("Main", MainMenu);
			Engine.RegisterScene("Options", Options);
			Engine.RegisterScene("Item", Item);
			Engine.RegisterScene("Quest", Quest);
			Engine.RegisterScene("Tutorial", Tutorial);
			Engine.RegisterScene("Play", PlayScene.Build);
		}

		/// <summary>
		/// Each builder runs inside Engine.Load, which holds back every Awake until the builder
		/// returns. Fields set below after AddComponent, such as items, planet and star, are
		/// therefore already in place when the scripts wake.
		/// </summary>
		static void MainMenu()
		{
			Kit.Camera();
			Transform canvas = Kit.Canvas().transform;
			Kit.Text("Title", canvas, "Dungeon", 600, 700);
			Kit.Image("ShipInit", canvas, "Ship", 600, 300);
			Kit.Text("BoxUnlocked", canvas, "A surprise box is waiting", 600, 120);
			Kit.Image("ItemUnlocked", canvas, "NewItem", 600, 160);

			GameObject system = Kit.Obj("SystemInfo");
			SystemInfo info = system.AddComponent<SystemInfo>();
			info.items = Kit.Items();
			// Two chest items are new to the encyclopedia.
			info.items[1].GetComponent<ItemSelectDescription>().isNew = true;
			info.items[2].GetComponent<ItemSelectDescription>().isNew = true;
			info.itemsAchievements = Kit.AchievementItems();
			info.quest = Kit.Prefab("Quest", go => go.AddComponent<global::Quest>());
			info.clickSound = Kit.Clip("Click");

			GameObject sound = Kit.Obj("SoundManager");
			SoundManager sm = sound.AddComponent<SoundManager>();
			sm.efxSource = sound.AddComponent<AudioSource>();
			sm.musicSource = sound.AddComponent<AudioSource>();
			sm.musicas = new List<AudioClip> { Kit.Clip("Theme A", 20), Kit.Clip("Theme B", 25), Kit.Clip("Theme C", 30) };

			Kit.Obj("Begin", null, 12, 2);
			Kit.Obj("End", null, -12, 2);
			GameObject planet = Kit.Obj("Planet", null, 12, 2);
			Kit.Sprite(planet, "Planet");
			Menu menu = Kit.Obj("Menu").AddComponent<Menu>();
			menu.planet = planet;
			menu.star = Kit.Prefab("Star", go =>
			{
				Kit.Sprite(go, "Star");
				go.AddComponent<Animator>();
				go.AddComponent<StarMove>();
			});
			menu.loading = Kit.Text("Loading", null, "Loading...").gameObject;
			// The object is switched off during the build, so Load's Awake pass skips it. Any
			// script on it wakes only when it is first activated, through
			// Engine.ActivationChanged.
			menu.loading.SetActive(false);
			Kit.Obj("LoaderScene").AddComponent<LoaderScene>();
		}

		static void Options()
		{
			Kit.Camera();
			Transform canvas = Kit.Canvas().transform;
			Options options = Kit.Obj("Options").AddComponent<Options>();
			options.sfx = Kit.Text("SFX", canvas, "SFX", 600, 500);
			options.music = Kit.Text("Music", canvas, "Music", 600, 400);
			options.language = Kit.Text("Language", canvas, "Language", 600, 300);
		}

		static void Item()
		{
			Kit.Camera();
			Transform canvas = Kit.Canvas().transform;
			Kit.Obj("Base", null, 600, 560);
			Kit.Obj("Base 1", null, 600, 150);
			Kit.Text("Text 1", canvas, "", 600, 760);
			Kit.Text("Text 3", canvas, "", 600, 220);
			Kit.Text("TextLegendary", canvas, "", 600, 250);
			ItemPedia pedia = Kit.Obj("ItemPedia").AddComponent<ItemPedia>();
			pedia.itemImage = Kit.Prefab("ItemImage", go =>
			{
				go.AddComponent<RectTransform>();
				go.AddComponent<Image>();
				go.AddComponent<ItemSelectDescription>();
				go.AddComponent<ItemSell>();
			});
			pedia.windowInfo = Kit.Window("WindowInfo", canvas, "WindowInfoImage", "WindowInfoText", "WindowInfoName", "WindowInfoType");
			pedia.fontNew = new Font();
		}

		static void Quest()
		{
			Kit.Camera();
			Transform canvas = Kit.Canvas().transform;
			QuestMenu menu = Kit.Obj("QuestMenu").AddComponent<QuestMenu>();
			menu.barraFill = Kit.Image("BarraFill", canvas, "Bar", 200, 740).gameObject;
			menu.level = Kit.Text("Level", canvas, "", 100, 740);
			menu.xp = Kit.Text("XP", canvas, "", 300, 740);
			menu.boxCount = Kit.Text("BoxCount", canvas, "", 1000, 740);
			menu.boxImage = Kit.Image("BoxImage", canvas, "BoxClose", 1000, 600).gameObject;
			menu.openParticle = Kit.Obj("OpenParticle", canvas, 1000, 600);
			menu.backAlpha = Kit.Image("BackAlpha", canvas, "Blank", 600, 400).gameObject;
			// With alpha 0, the black backdrop is fully transparent until its colour is changed.
			menu.backAlpha.GetComponent<Image>().color = new Color(0, 0, 0, 0);
			menu.item = Kit.Image("BoxItem", canvas, "Item", 1000, 600).gameObject;
			menu.item.AddComponent<FloatingBehavior>();
			menu.lightFundo = Kit.Image("LightFundo", canvas, "Light", 1000, 600).gameObject;
			menu.lightFundo.AddComponent<LightFundo>();
			// The object is inactive from the start, so LightFundo's Awake and Start wait until it
			// is switched on.
			menu.lightFundo.SetActive(false);
			menu.boxImageOpen = Kit.Sprite("BoxOpen");
			menu.boxImageTampa = Kit.Sprite("BoxLid");
			menu.boxImageClose = Kit.Sprite("BoxClose");
			// Nine rows step down 60 units from y 640: row 0 sits at 640 and row 8 at 160.
			for (int i = 0; i < 9; i++)
			{
				GameObject info = Kit.Obj("QuestInfo " + i, canvas, 300, 640 - 60 * i);
				// Every row has children named Name, Description and Left, nine of each.
				// Engine.FindByName returns the first active one created, which is row 0's, so a
				// lookup by name alone cannot tell the rows apart.
				Kit.Text("Name", info.transform);
				Kit.Text("Description", info.transform);
				Kit.Text("Left", info.transform);
				// If QuestMenu declares questInfos as a public List field left null, AddComponent
				// has already filled it with an empty list, so Add works here without setup.
				menu.questInfos.Add(info);
			}
			Kit.Text("TopScoreText", canvas, "", 1000, 200);
			Kit.Text("Journal", canvas, "Journal", 1000, 500);
			Kit.Obj("SpawnBottom", canvas, 1000, 100);
		}

		static void Tutorial()
		{
			Kit.Camera();
			Transform canvas = Kit.Canvas().transform;
			Kit.Text("TutorialPicture", canvas, "How to play: move, attack, find the exit.", 600, 400);
			Kit.Obj("CameraTutorial").AddComponent<CameraTutorial>();
		}
	}
}
