/*
 * Drives the menu scenes through host commands, where "call X M" runs method M on the object named
 * X, and checks Engine.SceneName, the screen text from Look and SystemInfo's fields. Saved
 * progress is tested by writing PlayerPrefs and then calling StartAtMain again, which restarts the
 * game on the same data folder so the values are read at start. Sound tests capture Console
 * output, because the host prints each sound it plays there.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using Soomla.Store;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Jobs 1 to 4 and 26 to 28: the menu scenes and what SystemInfo keeps.</summary>
public class MenuTests : GameTest
{
	[Fact]
	public void MainMenuScattersStarsMovesThePlanetAndLoadsEachScene()
	{
		StartAtMain();
		// Instantiated objects carry the prefab name plus "(Clone)", and the main scene is
		// expected to scatter exactly 100 stars.
		Assert.Equal(100, Engine.Objects.Count(o => o.name == "Star(Clone)"));
		float x = Find("Planet").transform.position.x;
		Do("wait 1");
		Assert.True(Find("Planet").transform.position.x < x);

		// This is called directly rather than through Do, so the camera can be checked after a
		// single Engine.Step, before the Item scene has loaded.
		Object.FindObjectOfType<Menu>().LoadPedia();
		float size = Camera.main.orthographicSize;
		Engine.Step();
		Assert.True(Camera.main.orthographicSize < size);
		Do("wait 1");
		Assert.Equal("Item", Engine.SceneName);
		Do("call ItemPedia LoadMenu");

		// Each triple holds the Menu method, the scene it must load, and the object whose LoadMenu
		// goes back to Main.
		foreach (string[] button in new[] { new[] { "LoadOptions", "Options", "Options" }, new[] { "LoadQuests", "Quest", "QuestMenu" }, new[] { "LoadPedia", "Item", "ItemPedia" } })
		{
			Do("call Menu " + button[0]);
			Assert.Equal(button[1], Engine.SceneName);
			Do("call " + button[2] + " LoadMenu");
		}

		// Without the PlayedTutorial flag that StartRun sets, the first Load is expected to start
		// Tutorial1. After Player.LoadMain, the second Load gives an empty level name and the
		// level 1 text.
		Do("call Menu Load");
		Assert.Equal("Tutorial1", Player.levelName);
		Do("call Player LoadMain", "call Menu Load");
		Assert.Equal("", Player.levelName);
		Assert.Contains("StageBossText: Level 1", Look());
	}

	[Fact]
	public void SystemInfoSurvivesSceneLoadsAndReadsSavedProgress()
	{
		StartAtMain();
		// An opt_music of 1 must read back as music off. Kill100 must appear as the first quest's
		// count, and FindItem as the seventh quest done.
		PlayerPrefs.SetInt("opt_music", 1);
		PlayerPrefs.SetInt("Kill100", 7);
		PlayerPrefs.SetInt("FindItem", 1);
		StartAtMain();
		SystemInfo info = Object.FindObjectOfType<SystemInfo>();
		Assert.False(info.music);
		Assert.Equal(7, info.quests[0].qtAtual);
		Assert.True(info.quests[6].isComplete);

		Do("call Menu LoadOptions", "call Options LoadMenu");
		Assert.Equal("Main", Engine.SceneName);
		// Leaving Main and coming back must keep the same SystemInfo and must not create a second
		// one.
		Assert.Same(info, Object.FindObjectsOfType<SystemInfo>().Single());
		Assert.Equal(9, info.quests.Count(q => q != null));
	}

	[Fact]
	public void OptionsAreShownSavedAndKeptAcrossARestart()
	{
		StartAtMain();
		Do("call Menu LoadOptions", "call Options SwapSFX", "call Options SwapMusic", "call Options SwapLanguage");
		string screen = Look();
		// Look prints each object's name before its text, which is why the labels appear twice.
		Assert.Contains("SFX: SFX: OFF", screen);
		Assert.Contains("Music: Music: OFF", screen);
		Assert.Contains("Language: Language: Portuguese", screen);
		Assert.False(Object.FindObjectOfType<SoundManager>().musicSource.isPlaying);

		StartAtMain();
		Do("call Menu LoadOptions");
		Assert.Contains("Language: Language: Portuguese", Look());
		Assert.Contains("SFX: SFX: OFF", Look());

		// ClearData goes back to Main with the defaults: English, both sound switches on, and the
		// saved language reset to 0.
		Do("call Options ClearData");
		Assert.Equal("Main", Engine.SceneName);
		SystemInfo info = Object.FindObjectOfType<SystemInfo>();
		Assert.Equal(SystemLanguage.English, info.lang);
		Assert.True(info.sfx && info.music);
		Assert.Equal(0, PlayerPrefs.GetInt("opt_language"));
	}

	[Fact]
	public void MusicChangesTrackAndEffectsFollowTheOptions()
	{
		// What the host prints is what a player hears.
		StringWriter heard = new StringWriter();
		// The console is restored in finally, so a failing assertion does not leave later tests
		// writing into this buffer.
		TextWriter console = Console.Out;
		Console.SetOut(heard);
		try
		{
			StartAtMain();
			SoundManager sound = Object.FindObjectOfType<SoundManager>();
			AudioClip first = sound.musicSource.clip;
			Assert.True(sound.musicSource.isPlaying);
			Assert.Contains("[sound] " + first.name + " (pitch 1.00)", heard.ToString());
			// Waiting one second past the first clip's length lets that clip end, and the manager
			// must then be playing a different clip.
			Do("wait " + (first.length + 1));
			Assert.NotSame(first, sound.musicSource.clip);
			Assert.True(sound.musicSource.isPlaying);

			AudioClip hit = Kit.Clip("Hit");
			sound.RandomizeSfx(hit);
			Assert.Same(hit, sound.efxSource.clip);
			// RandomizeSfx must set the effect pitch between lowPitchRange and highPitchRange.
			Assert.InRange(sound.efxSource.pitch, sound.lowPitchRange, sound.highPitchRange);
			Assert.Contains("[sound] Hit (pitch ", heard.ToString());

			Do("call Menu LoadOptions", "call Options SwapSFX", "call Options SwapMusic");
			// With music off, the stop is printed, later effects print nothing, and no new track
			// starts in the next 30 seconds.
			Assert.Contains("[sound] " + sound.musicSource.clip.name + " stopped", heard.ToString());
			sound.RandomizeSfx(Kit.Clip("Other"));
			Assert.DoesNotContain("[sound] Other", heard.ToString());
			Do("wait 30");
			Assert.False(sound.musicSource.isPlaying);
		}
		finally
		{
			Console.SetOut(console);
		}
	}

	[Fact]
	public void QuestScreenListsQuestsAndOpensABox()
	{
		StartAtMain();
		// A Kill100 of 12 shows as 12/250 and the completed game as Achieved, and one box is
		// expected to be available to open.
		PlayerPrefs.SetInt("Kill100", 12);
		PlayerPrefs.SetInt("CompleteGame", 1);
		PlayerPrefs.SetInt("TopScore", 345);
		StartAtMain();
		Do("call Menu LoadQuests");
		string screen = Look();
		Assert.Contains("Name: Assassin", screen);
		Assert.Contains("Left: 12/250", screen);
		Assert.Contains("Left: Achieved", screen);
		Assert.Contains("BoxCount: 1", screen);
		Assert.Contains("TopScoreText: Top Score: 345", screen);

		// One second of animation passes before fire reveals the item. The second fire plus two
		// seconds closes the box and spends it.
		Do("call QuestMenu OpenBox", "wait 1", "fire");
		Assert.Contains("New Item!", Look());
		Do("fire", "wait 2");
		Assert.Equal(0, Object.FindObjectOfType<SystemInfo>().boxes);
		Assert.Contains("BoxCount: 0", Look());

		// A second box in the same visit opens and closes as the first did.
		Object.FindObjectOfType<SystemInfo>().boxes = 1;
		Do("call QuestMenu OpenBox", "wait 1", "fire");
		Assert.Contains("New Item!", Look());
		Do("fire", "wait 2");
		Assert.DoesNotContain("New Item!", Look());
		Assert.False(Object.FindObjectOfType<QuestMenu>().backAlpha.activeSelf);
	}

	[Fact]
	public void BuyingABoxGivesOneOnlyWhenTheMarketAnswersPaid()
	{
		StartAtMain();
		Do("call Menu LoadQuests", "call QuestMenu LoadMenu", "call Menu LoadQuests");
		SystemInfo info = Object.FindObjectOfType<SystemInfo>();
		Do("call QuestMenu BuyBox");
		Assert.Equal(1, info.boxes);
		info.boxes = 0;
		Do("call QuestMenu OpenBox");
		try
		{
			Market.AnswerPaidInTest(true);
			Do("call QuestMenu BuyBox");
		}
		finally
		{
			// This runs even if the purchase throws, so the paid answer stays off for every other
			// test.
			Market.AnswerPaidInTest(false);
		}
		Assert.Equal(1, info.boxes);
		Assert.Contains("BoxCount: 1", Look());
		Do("call QuestMenu OpenBox", "wait 1", "fire");
		Assert.Contains("New Item!", Look());
		Assert.Equal(0, info.boxes);
	}

	[Fact]
	public void AnUnknownStoreItemIsLoggedNotThrown()
	{
		StartAtMain();
		Do("call Menu LoadQuests");
		// Buying an unknown id straight from the store throws, but BuyBox through the menu must
		// record nothing in Engine.Errors.
		Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => StoreInventory.BuyItem("nothing"));
		Object.FindObjectOfType<QuestMenu>().BuyBox();
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EncyclopediaShowsItemsAndTheirInfo()
	{
		StartAtMain();
		Do("call Menu LoadPedia");
		SystemInfo info = Object.FindObjectOfType<SystemInfo>();
		Assert.Equal(info.items.Count + info.itemsAchievements.Count, Engine.Objects.Count(o => o.name == "ItemImage(Clone)"));
		Assert.Contains("Text 1: You can find these items in chests.", Look());
		Assert.Equal(2, Engine.Objects.Count(o => o.activeInHierarchy && o.GetComponent<UnityEngine.UI.Text>() != null && o.GetComponent<UnityEngine.UI.Text>().text == "New"));

		Do("call ItemImage(Clone)#2 OnButton");
		string screen = Look();
		Assert.Contains("WindowInfoName: LongSword", screen);
		Assert.Contains("WindowInfoType: Uncommon Weapon", screen);
		// Opening one item's info clears its New label, leaving one of the two.
		Assert.Equal(1, Engine.Objects.Count(o => o.activeInHierarchy && o.GetComponent<UnityEngine.UI.Text>() != null && o.GetComponent<UnityEngine.UI.Text>().text == "New"));

		// Achievement items stay black and closed until their quest is done.
		Do("call ItemPedia CloseWindowInfo", "call ItemImage(Clone)#" + (info.items.Count + 1) + " OnButton");
		Assert.DoesNotContain("WindowInfoName", Look());
		Do("call ItemPedia LoadMenu");
		Assert.Equal("Main", Engine.SceneName);
	}

	[Fact]
	public void TutorialPicturesLoadFromTheMenuAndGoBack()
	{
		StartAtMain();
		// LoaderScene.Load opens the tutorial pictures and OnClickB returns to Main. A game over
		// during a run also leads to the Tutorial scene.
		Do("call LoaderScene Load");
		Assert.Equal("Tutorial", Engine.SceneName);
		Do("call CameraTutorial OnClickB");
		Assert.Equal("Main", Engine.SceneName);
		StartRun();
		Do("call GameManager(Clone) GameOver");
		Assert.Equal("Tutorial", Engine.SceneName);
	}
}
