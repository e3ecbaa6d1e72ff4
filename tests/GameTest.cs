using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is global, as Unity's is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the example host with a fresh data folder and a fixed seed, and gives
/// the input a user gives.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string data = Path.Combine(Path.GetTempPath(), "dungeon-tests-" + Guid.NewGuid().ToString("N"));

	protected void StartAtMain(int seed = 1)
	{
		Host.Start(data, seed);
	}

	protected static void Do(params string[] commands)
	{
		foreach (string c in commands)
			Assert.Null(Host.Execute(c));
	}

	protected static string Look()
	{
		return Host.Look();
	}

	protected static GameObject Find(string name)
	{
		return Host.Find(name);
	}

	protected static Player Player { get { return Object.FindObjectOfType<Player>(); } }

	protected static BoardManager Board { get { return GameManager.instance.boardScript; } }

	/// <summary>A returning player's run, past the boot sequence (Fire1 speeds it up).</summary>
	protected Player StartRun(int seed = 1)
	{
		StartAtMain(seed);
		PlayerPrefs.SetInt("PlayedTutorial", 1);
		Do("call Menu Load", "fire", "wait 6");
		Assert.Equal("Play", Engine.SceneName);
		return Player;
	}

	/// <summary>A run with no enemy on the floor and nothing to pick up next to the player.</summary>
	protected Player Arena(int seed = 1)
	{
		Player p = StartRun(seed);
		foreach (Enemy e in GameManager.instance.enemies)
			Object.Destroy(e.gameObject);
		GameManager.instance.enemies.Clear();
		foreach (GameObject go in Engine.Objects)
			if (go.GetComponent<Collider2D>() != null && go.GetComponent<Select>() == null && go != p.gameObject
			    && go.tag != "Floor" && go.tag != "Wall" && Near(go.transform.position, p.transform.position, 2))
				Object.Destroy(go);
		Engine.Step();
		return p;
	}

	/// <summary>A run moved to the first tutorial room's fixed walls, as InitGameTutorial does.</summary>
	protected Player Room1()
	{
		Player p = StartRun();
		GameManager.instance.enemies.Clear();
		Board.SetupSala1();
		Engine.Step();
		return p;
	}

	protected static bool Near(Vector3 a, Vector3 b, float d)
	{
		return Math.Abs(a.x - b.x) <= d && Math.Abs(a.y - b.y) <= d;
	}

	/// <summary>Puts a prefab on the board at the player's position plus an offset, as the board does.</summary>
	protected static GameObject Place(GameObject prefab, float dx, float dy)
	{
		Vector3 p = Player.transform.position;
		return Board.InstantiateBoard(prefab, new Vector3(p.x + dx, p.y + dy));
	}

	/// <summary>An enemy that is never made elite, started and seen by the player.</summary>
	protected static Enemy PlaceEnemy(GameObject prefab, float dx, float dy)
	{
		Enemy e = Place(prefab, dx, dy).GetComponent<Enemy>();
		e.SetNormalEnemy();
		Engine.Step();
		Board.ComputeShadows();
		return e;
	}

	/// <summary>A chest item or an achievement item, by prefab name.</summary>
	protected static GameObject Item(string name)
	{
		foreach (GameObject go in Board.items.Concat(Object.FindObjectOfType<SystemInfo>().itemsAchievements))
			if (go.name == name)
				return go;
		throw new ArgumentException(name);
	}

	protected static void Tap(float dx, float dy, float seconds = 1)
	{
		Vector3 p = Player.transform.position;
		Engine.Tap(p.x + dx, p.y + dy);
		Engine.Run(seconds);
	}

	protected static List<GameObject> Tagged(string tag)
	{
		List<GameObject> found = new List<GameObject>();
		foreach (GameObject go in Engine.Objects)
			if (go.tag == tag && go.activeInHierarchy)
				found.Add(go);
		return found;
	}

	public void Dispose()
	{
		try
		{
			Directory.Delete(data, true);
		}
		catch (IOException)
		{
		}
	}
}
