using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

/// <summary>
/// This class handle saving and loading games.
/// </summary>
public static class SaveLoad {
	/// <summary>
	/// Saved instance of the GameManager.
	/// </summary>
	public static GameManager savedGame;
	/// <summary>
	/// Saves the game.
	/// </summary>
	public static void Save(){
		// Whatever GameManager.instance holds is serialized, replacing any earlier savedGames.gd.
		// GameManager must therefore be serializable.
		savedGame = GameManager.instance;
		BinaryFormatter bf = new BinaryFormatter();
		// The file is closed even when serializing throws.
		using(FileStream file = File.Create(Application.persistentDataPath+ "/savedGames.gd")){
			bf.Serialize(file,savedGame);
		}
	}
	/// <summary>
	/// Loads the game.
	/// </summary>
	public static void Load(){
		// Without a save file nothing changes, and GameManager.instance keeps its value.
		if(File.Exists(Application.persistentDataPath+ "/savedGames.gd")){
			BinaryFormatter bf = new BinaryFormatter();
			using(FileStream file = File.Open(Application.persistentDataPath + "/savedGames.gd", FileMode.Open)){
				savedGame = (GameManager)bf.Deserialize(file);
			}
			// Replaced only after the file is closed.
			GameManager.instance = savedGame;
		}
	}
}
