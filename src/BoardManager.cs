/*
 * Builds and runs the game board: random dungeon floors made of non-overlapping rooms joined by
 * L-shaped corridors, fixed tutorial and boss rooms, and the enemies, loot, shops and chests
 * placed in them. The int grid mapa is the shared map state: 0 floor, 1 wall, 2 border, 3 secret
 * wall. Each setup fills mapa, creates wall objects from it, hands it to Pathfinder and calls
 * ComputeShadows. ComputeShadows runs a field of view from the player's lamp into shadowMap and
 * repaints the per-cell overlay, tiles, HUDs and nearby enemies from it. GetItemFromList and
 * GetResourceWithGold keep counters that make better rolls likelier after common ones. Objects
 * made through InstantiateBoard sit under a "Board" object that the next setup destroys.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using SilverlightShadowCasting;

public partial class BoardManager : MonoBehaviour
{

	/// <summary>
	/// A min/max pair set in the inspector. BoardSetup passes roomSize to Random.Range(int, int),
	/// whose upper bound is exclusive, so the default 4 to 10 gives room sides of 4 to 9 cells.
	/// </summary>
	[Serializable]
	public class Count
	{
		public int minimum;
		public int maximum;

		public Count (int min, int max)
		{
			minimum = min;
			maximum = max;
		}
	}
	
	/// <summary>
	/// Size of random floors in cells. Tutorial and boss setup overwrite columns and rows with 15,
	/// so Awake saves the inspector values in columnsHold and rowsHold and BoardSetup restores them
	/// from there.
	/// </summary>
	public int columns = 40;
	public int rows = 40;

	public int columnsHold;
	public int rowsHold;

	/// <summary>
	/// Margin for random room placement. With 12, BoardSetup starts rooms at cell 8 or later and
	/// ends them before columns - 8 (rows - 8 for offY), leaving an 8-cell band of solid rock on
	/// each side.
	/// </summary>
	private int offX = 12;
	private int offY = 12;

	/// <summary>
	/// Number of placement attempts, not of rooms: an attempt that overlaps an accepted room is
	/// dropped.
	/// </summary>
	public int roomCount = 20;
	public Count roomSize = new Count (4, 10);

	public Count wallCount = new Count (5, 9);
	public Count foodCount = new Count (1, 5);

	public GameObject exit;
	public GameObject[] floorTiles;
	public GameObject[] wallTiles;
	public GameObject[] foodTiles;
	public GameObject[] enemyTiles1;
	public GameObject[] enemyTiles2;
	public GameObject[] enemyTiles3;
	public List<GameObject> bossTiles;
	public GameObject[] outerWallTiles;
	public GameObject[] items;
	public GameObject[] traps;

	public List<GameObject> resourceTiles;

	public List<GameObject> itemPool;
	public List<GameObject> fuelTiles;
	public List<GameObject> hpTiles;

	public GameObject sapling;

	public GameObject bulletTile;

	public GameObject playerObject;
	public GameObject shadowObject;

	public GameObject shopKeeper;
	public int tutorialLevel = -1;

	public GameObject[] gambles;

	public GameObject lever;
	public GameObject secretWall;

	public GameObject chest;
	public GameObject chestGold;

	public List<GameObject> tutorialItems;

	public GameObject exitInstance;

	/// <summary>
	/// Tile objects per cell, filled only by BoardSetup and created inactive. ComputeShadows shows
	/// them on lit cells and hides them on dark ones, and checks them for null first.
	/// </summary>
	private GameObject[][] floors;
	private GameObject[][] walls;

	public List<GameObject> tutorialTexts;
	public GameObject tutorialText;

	private Transform boardHolder;

	public int level;

	/// <summary>
	/// Interior cells, without the outer ring, added by InitiliseList. RandomPosition removes each
	/// cell it returns, so no cell is handed out twice until the list is filled again.
	/// </summary>
	private List<Vector3> gridPositions = new List<Vector3> ();

	/// <summary>
	/// Counters that steer the rarity rolls in GetItemFromList and GetResourceWithGold; both rise
	/// or fall with each pick, as worked through in those methods.
	/// </summary>
	int chanceItem = 100;
	int chanceResource = 100;

	public Vector3 shopKeeperPos;

	/// <summary>
	/// Counts of each rarity picked by GetItemFromList. They only go up, and BoardSetup logs them
	/// at the end of every floor.
	/// </summary>
	public int commonC = 0, uncommonC = 0, rareC = 0, legendaryC = 0;

	public List<GameObject> resources;

	/// <summary>
	/// Builds the item pool once per component. Index 0 of items stays out of it. An achievement
	/// item is added when the quest with the same index is complete, so quests needs at least as
	/// many entries as itemsAchievements. GetItemFromList removes each item it returns, so the pool
	/// shrinks for as long as this component lives.
	/// </summary>
	public void Awake(){
		itemPool = new List<GameObject> ();
		for (int i = 1; i < items.Length; i++) {
			itemPool.Add (items [i]);
		}

		List<GameObject> achiItens = FindObjectOfType<SystemInfo> ().itemsAchievements;
		for (int i = 0; i < achiItens.Count; i++) {
			if (FindObjectOfType<SystemInfo> ().quests [i].isComplete) {
				itemPool.Add (achiItens [i]);
			}
		}
			

		// Saved before any setup can overwrite columns and rows with the 15 by 15 tutorial size.
		columnsHold = columns;
		rowsHold = rows;
	}

	/// <summary>
	/// Refills gridPositions with every cell from 1 to columns - 2 and 1 to rows - 2. On a 40 by 40
	/// board that is 38 * 38 = 1444 cells.
	/// </summary>
	void InitiliseList () {
		gridPositions.Clear ();

		for (int x = 1; x < columns - 1; x++) {
			for (int y = 1; y < rows - 1; y++) {
				gridPositions.Add (new Vector3 (x, y, 0f));
			}
		}
	}

	/// <summary>
	/// Any non-zero code counts as a wall, including the border (2) and secret walls (3). The lower
	/// bound test is strict, so column 0, row 0 and cells off the board read as open, while GetMapa
	/// reports off-board cells as 2.
	/// </summary>
	public bool IsWall(int x, int y){
		if (x > 0 && x < columns && y > 0 && y < rows) {
			return mapa [x][y] != 0;
		}
		return false;
	}

	/// <summary>
	/// Wall components of the wall objects made by the tutorial setups. BoardSetup resets it to an
	/// empty list.
	/// </summary>
	private List<Wall> paredes;

	/// <summary>
	/// One overlay sprite per cell. ComputeShadows sets its alpha to 1 on dark cells, 0.5 on lit
	/// edge cells and 0 on lit cells.
	/// </summary>
	public GameObject[][] shadows;
	/// <summary>
	/// Rebuilt from zero on every ComputeShadows: 0 unseen, 1 lit, 2 lit with at least one unseen
	/// 4-neighbour.
	/// </summary>
	public int[][] shadowMap;
	/// <summary>
	/// Set to true for each lit cell inside the repaint window. Nothing here clears it; a setup
	/// reallocates it.
	/// </summary>
	public bool[][] revealedMap;

	/// <summary>
	/// Indexed [x][y], with columns arrays of rows cells each. It is replaced on every setup, so
	/// Pathfinder.SetMap is called again afterwards.
	/// </summary>
	public int[][] mapa;

	/*-------------Fog of War/ Shadow Casting Calculations--------*/

	public void ComputeShadows(){
		// The player is found by tag on every call. shadows, revealedMap and mapa must already
		// exist, so this can only run after BoardSetup or BoardSetupTutorial has allocated them.
		playerObject = GameObject.FindGameObjectWithTag ("Player");
		shadowMap = new int[columns][];
		for (int i = 0; i < columns; i++) {
			shadowMap [i] = new int[rows];
		}
		Player activePlayer = playerObject.GetComponent<Player> ();
		// Lamp range is fuel divided by fuel per cell, clamped to [minRange, maxRange]. With
		// lampFuel 100 and lampRangePerFuel 20 the range is 5; if maxRange is 4 it becomes 4.
		int calc = activePlayer.lampFuel / activePlayer.lampRangePerFuel;
		int range = calc > activePlayer.maxRange ? activePlayer.maxRange : 
			(calc < activePlayer.minRange ? activePlayer.minRange : calc);
		// The field of view is centred on endHold, while the enemy filter and the repaint window
		// below use the player's transform position.
		Vector3 pos = playerObject.GetComponent<Player> ().endHold;
		CalculateSubShadow (range, pos, ref shadowMap);

		// Marks lit cells that touch an unseen cell. The test only looks for 0 and the pass only
		// writes 2, so the order of visiting gives the same result. Cells on the outer ring are
		// skipped and never become 2.
		for (int i = 0; i < columns; i++) {
			for (int j = 0; j < rows; j++) {
				if (i > 0 && i < columns -1 && j > 0 && j < rows -1){
					if(shadowMap[i + 1][j] == 0 || shadowMap[i - 1][j] == 0 || shadowMap[i][j + 1] == 0 || shadowMap[i][j - 1] == 0){
						if (shadowMap [i] [j] == 1) {
							shadowMap [i] [j] = 2;
						}
					}
				}
			}
		}

		// Only enemies strictly less than 6 cells away on both axes are updated below; the rest
		// keep their last shadow state.
		List<Enemy> aux = new List<Enemy> ();
		foreach (Enemy enemy in GameManager.instance.enemies) {
			if(enemy.transform.position.x > playerObject.transform.position.x - 6){
				if(enemy.transform.position.y > playerObject.transform.position.y - 6){
					if(enemy.transform.position.x < playerObject.transform.position.x + 6){
						if(enemy.transform.position.y < playerObject.transform.position.y + 6){
							aux.Add (enemy);
						}
					}
				}
			}
		}

		// Collected before the repaint so the BinoculosItem pass at the end can reach items
		// anywhere on the board.
		ItemSell[] itens = FindObjectsOfType<ItemSell> ();
		// Repaints a 14 by 14 window from position - 7 to position + 6. Cells outside it keep
		// their previous colour and tile state. The bounds test leaves out column 0 and row 0.
		for (int i = (int)activePlayer.transform.position.x - 7; i < (int)activePlayer.transform.position.x + 7; i++) {
			for (int j = (int)activePlayer.transform.position.y - 7; j < (int)activePlayer.transform.position.y + 7; j++) {
				if (i > 0 && i < columns && j > 0 && j < rows) {
					float color = 1;
					if (shadowMap [i] [j] == 0) {
						color = 1;
					}
					if (shadowMap [i] [j] == 1) {
						color = 0;
						revealedMap [i] [j] = true;
					}
					if (shadowMap [i] [j] == 2) {
						color = 0.5f;
					}
					// Dark cells hide their floor and wall objects; lit and edge cells show them.
					if (color == 1) {
						if (floors != null) {
							if (floors [i] [j] != null) {
								floors [i] [j].SetActive (false);
							}
						}
						if (walls != null) {
							if (walls [i] [j] != null) {
								walls [i] [j].SetActive (false);
							}
						}
					} else {

						if (floors != null) {
							if (floors [i] [j] != null) {
								floors [i] [j].SetActive (true);
							}
						}
						if (walls != null) {
							if (walls [i] [j] != null) {
								walls [i] [j].SetActive (true);
							}
						}
					}
					// A shop item's HUD is shown on a lit or edge cell and hidden on a dark one.
					foreach (ItemSell sell in GameManager.instance.sellItems) {
						if (sell.transform.position.x == i) {
							if (sell.transform.position.y == j && sell.isSell) {
								if (shadowMap [i] [j] > 0) {
									sell.EnableHUD ();
								} else {
									sell.DisableHUD ();
								}
							}
						}
					}
					// Only Gambler, Enchanter and Consumable NPCs get their HUD switched; other
					// NPC types are left as they are.
					foreach (NPC npc in GameManager.instance.npcs) {
						if (npc.transform.position.x == i) {
							if (npc.transform.position.y == j) {
								if (npc.type == NPCType.Gambler || npc.type == NPCType.Enchanter || npc.type == NPCType.Consumable) {
									if (shadowMap [i] [j] > 0) {
										npc.EnableHUD ();
									} else {
										npc.DisableHUD ();
									}
								}
							}
						}

					}
					// A visible enemy is marked as having seen the player. With Binoculos, the
					// overlay on the enemy's own cell becomes clear even when that cell is dark.
					foreach (Enemy enemy in aux) {
						if (enemy.transform.position.x == i) {
							if (enemy.transform.position.y == j) {
								if (shadowMap [i] [j] > 0) {
									enemy.sawPlayer = true;
									enemy.OffShadow ();
								} else {
									enemy.OnShadow ();
								}
								if (UnityEngine.Object.FindObjectOfType<Player> ().HasMiscItem (MiscItems.Binoculos)) {
									color = 0;
								}
							}
						}
					}
					// The alpha is applied after the enemy check so the Binoculos override takes
					// effect.
					shadows [i] [j].GetComponent<SpriteRenderer> ().color = new Color (0, 0, 0, color);
				}
			}
		}

		// With BinoculosItem every item collected at the start gets a clear overlay wherever it is
		// on the board, not only inside the repaint window. This runs after the window pass, so it
		// wins over it.
		if (FindObjectOfType<Player> ().HasMiscItem (MiscItems.BinoculosItem)) {
			for (int i = 0; i < itens.Length; i++) {
				if (itens [i].transform.position.x > 0) {
					if (itens [i].transform.position.x < columns) {
						if (itens [i].transform.position.y > 0) {
							if (itens [i].transform.position.y < rows) {
								shadows [(int)itens [i].transform.position.x] [(int)itens [i].transform.position.y].GetComponent<SpriteRenderer> ().color = new Color (0, 0, 0, 0);
							}
						}
					}
				}
			}
		}
	}

	public void DestroyRocks() {
	}

	/// <summary>
	/// Returns true for dark. Cells off the board, in column 0 or in row 0 also count as dark, and
	/// edge cells (2) count as visible. RerollResources relies on this.
	/// </summary>
	public bool OnShadow(Vector2 pos){
		if (pos.x > 0 && pos.x < columns) {
			if (pos.y > 0 && pos.y < rows) {
				return shadowMap [(int)pos.x] [(int)pos.y] == 0;
			}
		}
		return true;
	}

	/// <summary>
	/// Clears the overlay on the whole board. shadowMap is left as it is, so the next
	/// ComputeShadows paints the shadows again.
	/// </summary>
	public void RemoveShadows() {
		for (int i = 0; i < columns; i++) {
			for (int j = 0; j < rows; j++) {
				shadows [i] [j].GetComponent<SpriteRenderer> ().color = new Color (0f, 0f, 0f, 0f);
			}
		}
	}

	/// <summary>
	/// Adds 1 for each lit cell. ComputeShadows zeroes shadowMap just before, so cells end as 0 or
	/// 1 before the edge pass.
	/// </summary>
	public void AddToShadowMap(ref int[][] map, bool[][] lit) {
		for (int i = 0; i < columns; i++) {
			for (int j = 0; j < rows; j++) {
				map [i] [j] += lit [i] [j] ? 1 : 0;
			}
		}
	}

	/// <summary>
	/// The parameter named shadowMap hides the field of the same name; ComputeShadows passes the
	/// field itself. A fresh lit grid is filled by the ShadowCaster callback and then added to the
	/// map.
	/// </summary>
	private void CalculateSubShadow(int range, Vector3 pos, ref int[][] shadowMap) {
		bool[][] lit = new bool[columns][];
		for (int i = 0; i < columns; i++) {
			lit [i] = new bool[rows];
		}
		// Without Vision, any non-zero map cell (wall, outer wall or secret wall) blocks sight.
		// With Vision, only the board's outer ring blocks it, or in Tutorial6 anything outside the
		// x 1..7, y 1..9 area. A blocking cell is lit itself, so it must lie on the board.
		if (!UnityEngine.Object.FindObjectOfType<Player> ().HasMiscItem (MiscItems.Vision)) {
			ShadowCaster.ComputeFieldOfViewWithShadowCasting ((int)pos.x, (int)pos.y, range,
				(int x1, int y1) => GetMapa (x1, y1) > 0,
				(x2, y2) => {
					lit [x2] [y2] = true;
				});
		} else if(UnityEngine.Object.FindObjectOfType<Player>().levelName == "Tutorial6") {
			ShadowCaster.ComputeFieldOfViewWithShadowCasting ((int)pos.x, (int)pos.y, range,
				(int x1, int y1) => !((x1 > 0 && y1 > 0 && x1 < 8 && y1 < 10)),
				(x2, y2) => {
					lit [x2] [y2] = true;
				});
		}
		else {
			ShadowCaster.ComputeFieldOfViewWithShadowCasting ((int)pos.x, (int)pos.y, range,
				(int x1, int y1) => !((x1 > 0 && y1 > 0 && x1 < columns - 1 && y1 < rows - 1)),
				(x2, y2) => {
					lit [x2] [y2] = true;
				});
		}
		AddToShadowMap (ref shadowMap, lit);
	}

	/// <summary>
	/// The map is changed first so that both Pathfinder.SetMap and the ComputeShadows that follows
	/// see the opened cell.
	/// </summary>
	public void RemoveBlock(int x, int y) {
		SetMapa (x, y, 0);
		// The wall object leaves walls too, or the next ComputeShadows shows it again.
		if (walls != null) {
			walls [x] [y] = null;
		}
		Pathfinder.SetMap (mapa);
		ComputeShadows ();
	}

	/// <summary>
	/// Each rect is pushed one cell left and down and widened by one, so a rect is grown only on
	/// its left and bottom sides. With Rect.Overlaps, a room at x 0 width 4 rejects a room starting
	/// at x 4 and accepts one at x 5, so accepted rooms keep at least one wall column or row
	/// between them.
	/// </summary>
	public bool OverlapOff(Rect r, Rect t){
		Rect rect1 = new Rect (r.x - 1, r.y - 1, r.width + 1, r.height + 1);
		Rect rect2 = new Rect (t.x - 1, t.y - 1, t.width + 1, t.height + 1);
		return rect1.Overlaps (rect2);
	}

	/// <summary>
	/// Lays out every entry of items in rows of five around the player: x offset i % 5 - 3 goes
	/// from -3 to 1, y offset i / 5 + 1 goes upward. Item 7 lands at (-1, 2) from the player.
	/// </summary>
	public void SpawnItems(){
		Player player = FindObjectOfType<Player> ();
		Vector3 playerPos = player.transform.position;
		for (int i = 0; i < items.Length; i++) {
			InstantiateBoard (items [i], playerPos + new Vector3 (i % 5 - 3, i / 5 + 1, 0));
		}
	}

	/// <summary>
	/// Ids at or past items.Length spawn nothing. The item is placed on the player's own cell.
	/// </summary>
	public void SpawnItem(int id){
		if (id < items.Length) {
			Player player = FindObjectOfType<Player> ();
			Vector3 playerPos = player.transform.position;
			InstantiateBoard (items [id], playerPos + new Vector3 (0, 0));
		}
	}

	/// <summary>
	/// Tries below, left, right and above, in that order, and uses the first floor cell (0). When
	/// all four are blocked nothing spawns. The neighbours are read straight from mapa, so pos must
	/// lie at least one cell inside the board.
	/// </summary>
	public void SpawnConsumable(Vector3 pos){
		if (mapa [(int)pos.x] [(int)pos.y - 1] == 0) {
			InstantiateBoard (GetResourceWithGold(), pos + new Vector3 (0, -1));
		} else if (mapa [(int)pos.x - 1] [(int)pos.y] == 0) {
			InstantiateBoard (GetResourceWithGold(), pos + new Vector3 (-1, 0));
		} else if (mapa [(int)pos.x + 1] [(int)pos.y] == 0) {
			InstantiateBoard (GetResourceWithGold(), pos + new Vector3 (1, 0));
		} else if (mapa [(int)pos.x] [(int)pos.y + 1] == 0) {
			InstantiateBoard (GetResourceWithGold(), pos + new Vector3 (0, 1));
		} 
	}

	/// <summary>
	/// r is 0 to 99: 86 to 99 (14%) gives fuelTiles[2], 51 to 85 (35%) gives [1], and 0 to 50 (51%)
	/// gives [0].
	/// </summary>
	public GameObject GetFuel(){
		int r = UnityEngine.Random.Range (0, 100);
		if (r > 85) {
			return fuelTiles [2];
		} else if (r > 50) {
			return fuelTiles [1];
		}
		return fuelTiles [0];
	}

	/// <summary>
	/// r is 0 to 99: 96 to 99 (4%) gives hpTiles[2], 76 to 95 (20%) gives [1], and 0 to 75 (76%)
	/// gives [0].
	/// </summary>
	public GameObject GetHP(){
		int r = UnityEngine.Random.Range (0, 100);
		if (r > 95) {
			return hpTiles [2];
		} else if (r > 75) {
			return hpTiles [1];
		}
		return hpTiles [0];
	}

	/// <summary>
	/// Places a rolled resource right on pos with no map check.
	/// </summary>
	public void SpawnConsumableAtPos(Vector3 pos){
		InstantiateBoard (GetResourceWithGold(), pos);
	}

	/// <summary>
	/// Same neighbour order as SpawnConsumable. GetItemFromList runs only in the chosen branch, so
	/// when no neighbour is free no item is taken from the pool.
	/// </summary>
	public void SpawnItem(Vector3 pos){
		if (mapa [(int)pos.x] [(int)pos.y - 1] == 0) {
			InstantiateBoard (GetItemFromList(), pos + new Vector3 (0, -1));
		} else if (mapa [(int)pos.x - 1] [(int)pos.y] == 0) {
			InstantiateBoard (GetItemFromList(), pos + new Vector3 (-1, 0));
		} else if (mapa [(int)pos.x + 1] [(int)pos.y] == 0) {
			InstantiateBoard (GetItemFromList(), pos + new Vector3 (1, 0));
		} else if (mapa [(int)pos.x] [(int)pos.y + 1] == 0) {
			InstantiateBoard (GetItemFromList(), pos + new Vector3 (0, 1));
		} 
	}
	/// <summary>
	/// Takes an item from the pool and places it on pos with no map check.
	/// </summary>
	public void SpawnItemAtPos(Vector3 pos){
		InstantiateBoard (GetItemFromList(), pos + new Vector3 (0, 0));
	}

	/// <summary>
	/// Same neighbour order as SpawnItem, but with no free neighbour the gamble is placed on pos
	/// itself.
	/// </summary>
	public void SpawnGamble(Vector3 pos){
		Vector3 newPos = pos;
		if (mapa [(int)pos.x] [(int)pos.y - 1] == 0) {
			newPos = pos + new Vector3 (0, -1);
		} else if (mapa [(int)pos.x - 1] [(int)pos.y] == 0) {
			newPos = pos + new Vector3 (-1, 0);
		} else if (mapa [(int)pos.x + 1] [(int)pos.y] == 0) {
			newPos = pos + new Vector3 (1, 0);
		} else if (mapa [(int)pos.x] [(int)pos.y + 1] == 0) {
			newPos = pos + new Vector3 (0, 1);
		} 
		InstantiateBoard (gambles [UnityEngine.Random.Range (0, gambles.Length)], newPos);
	}

	/// <summary>
	/// The shopkeeper stands on the room's centre column, one row below its top row. For a room at
	/// (10, 20) of size 5 by 4: x = (int)12.5 = 12, y = 4 + 20 - 2 = 22, and the three wares go to
	/// (11..13, 21). A roll above 20 (79%) picks an item, otherwise a resource. Each ware needs an
	/// ItemSell component, because SetSell is called on it.
	/// </summary>
	private void SpawnShopkeeper(Rect r){
		Vector3 newPos = new Vector3 ((int)r.center.x, (int)r.size.y + r.position.y - 2);
		shopKeeperPos = newPos;
		InstantiateBoard (shopKeeper, newPos);
		for (int i = 0; i < 3; i++) {
			GameObject go;
			if (UnityEngine.Random.Range (0, 100) > 20) {
				go = InstantiateBoard (GetItemFromList(), newPos + new Vector3 (i - 1, -1));
			}else{
				go = InstantiateBoard (GetResource(), newPos + new Vector3 (i - 1, -1));
			}
			go.GetComponent<ItemSell> ().SetSell();
		}
	}

	/// <summary>
	/// Uses the same spot as SpawnShopkeeper but places no keeper. The first pick is removed from a
	/// copy of gambles so the same entry is not drawn twice, which needs at least two entries. The
	/// two gambles go one cell right and left of it.
	/// </summary>
	private void SpawnCasino(Rect r){
		Vector3 newPos = new Vector3 ((int)r.center.x, (int)r.size.y + r.position.y - 2);
		List<GameObject> ls = new List<GameObject> ();
		for (int i = 0; i < gambles.Length; i++) {
			ls.Add (gambles [i]);
		}
		GameObject go;
		go = ls [UnityEngine.Random.Range (0, ls.Count)];
		InstantiateBoard (go, newPos + new Vector3 (1, 0));
		ls.Remove (go);
		go = ls [UnityEngine.Random.Range (0, ls.Count)];
		InstantiateBoard (go, newPos + new Vector3 (-1, 0));

		shopKeeperPos = newPos;
	}
			
	public int GetMapa(int x, int y){
		// A cell outside the board reads as the border.
		if (x < 0 || y < 0 || x >= columns || y >= rows) {
			return 2;
		}
		return mapa [x][y];
	}

	/// <summary>
	/// Writes without a bounds check, so x and y must lie inside the current columns by rows grid.
	/// </summary>
	public void SetMapa(int x, int y, int v){
		mapa [x] [y] = v;
	}

	/// <summary>
	/// Parenting under boardHolder lets the next setup's Destroy(GameObject.Find("Board")) remove
	/// this object together with the rest of the board.
	/// </summary>
	public GameObject InstantiateBoard(GameObject g, Vector3 pos) {
		GameObject go = Instantiate (g, pos, Quaternion.identity) as GameObject;
		go.transform.SetParent (boardHolder);
		return go;
	}

	/// <summary>
	/// Reuses the 7 by 10 tutorial room and puts a random boss at (4, 7). The exit is hidden when
	/// the room is built.
	/// </summary>
	void BoardSetupBoss(){
		BoardSetupTutorial (7, 10);
		PlaceBoss (new Vector3(4, 7));
		exitInstance.SetActive (false);
		Pathfinder.SetMap (mapa);
		ComputeShadows ();
	}

	/// <summary>
	/// Builds a fixed 15 by 15 board with a walled room. sizeX and sizeY grow by 2 to make room for
	/// the wall rings, so 7 by 10 becomes 9 by 12. Only mapa, enemyMoveMap, shadows and revealedMap
	/// are allocated; floors and walls are left as they were.
	/// </summary>
	void BoardSetupTutorial(int sizeX, int sizeY){
		sizeX += 2;
		sizeY += 2;
		Destroy (GameObject.Find ("Board"));

		columns = 15;
		rows = 15;

		boardHolder = new GameObject ("Board").transform;

		// Both bounds use columns, which works only because the board here is square.
		for (int x = 0; x < columns; x++) {
			for (int y = 0; y < columns; y++) {
				GameObject floor = floorTiles [UnityEngine.Random.Range (0, floorTiles.Length)];
				InstantiateBoard(floor, new Vector3 (x, y, 0));
			}
		}

		GameManager.instance.enemyMoveMap = new int[columns][];
		mapa = new int[columns][];
		for (int i = 0; i < columns; i++) {
			mapa [i] = new int[rows];
			GameManager.instance.enemyMoveMap [i] = new int[rows];
		}
		shadows = new GameObject[columns][];
		revealedMap = new bool[columns][];
		for (int i = 0; i < columns; i++) {
			shadows [i] = new GameObject[rows];
			revealedMap [i] = new bool[rows];
		}
		for (int i = 0; i < columns; i++) {
			for (int j = 0; j < rows; j++) {
				SetMapa(i, j, 0);
				shadows [i] [j] = InstantiateBoard(shadowObject, new Vector3 (i, j, 0));
			}
		}
		// For a 9 by 12 room the exit goes to (4, 9), the top row inside the room.
		Vector3 pos = new Vector3 (sizeX / 2, sizeY - 3);
		exitInstance = InstantiateBoard (exit, pos);
		FindObjectOfType<Arrow> ().SetExit (exitInstance.transform);

		// The outer ring of the 15 by 15 board is marked 1 (wall), not 2 as BoardSetup does.
		for (int i = 0; i < columns; i++) {
			for (int j = 0; j < rows; j++) {
				if (i == 0||i == columns - 1||j == 0||j == rows - 1) {
					SetMapa (i, j, 1);
				}
			}
		}

		// Two nested rings at 0 and 1 from the room's edge. For 9 by 12 this leaves floor at x
		// 2..6 and y 2..9, where the Sala layouts place their walls and objects.
		for (int i = 0; i < sizeX; i++) {
			for (int j = 0; j < sizeY; j++) {
				if (i == 0||i == sizeX - 1||j == 0||j == sizeY - 1) {
					SetMapa (i, j, 1);
				}
			}
		}
		for (int i = 1; i < sizeX - 1; i++) {
			for (int j = 1; j < sizeY - 1; j++) {
				if (i == 1||i == sizeX - 2||j == 1||j == sizeY - 2) {
					SetMapa (i, j, 1);
				}
			}
		}

		// The player starts at (4, 3), the bottom of the room's floor, with the exit at the top.
		FindObjectOfType<Player> ().SetPositionSetup (new Vector3 (sizeX / 2, 3));
		Camera.main.transform.position = FindObjectOfType<Player> ().transform.position;

		paredes = new List<Wall> ();
		for (int x = 0; x < columns; x++) {
			for (int y = 0; y < rows; y++) {
				if (GetMapa (x, y) == 1) {
					GameObject go = InstantiateBoard (wallTiles [4], new Vector3 (x, y, 0));
					paredes.Add (go.GetComponent<Wall> ());
				}
				if (GetMapa(x, y) == 2) {
					InstantiateBoard (outerWallTiles [1], new Vector3 (x, y, 0));
				}
			}
		}
	}

	/// <summary>
	/// Two wall rows cross the room: y 5 from x 2 to 5 leaves a gap at x 6, and y 7 from x 3 to 6
	/// leaves a gap at x 2. The tutorial text sits in that upper gap at (2, 7).
	/// </summary>
	public void SetupSala1(){
		BoardSetupTutorial (7, 10);
		tutorialLevel = 1;
		SetMapa (2, 5, 1);
		SetMapa (3, 5, 1);
		SetMapa (4, 5, 1);
		SetMapa (5, 5, 1);

		SetMapa (3, 7, 1);
		SetMapa (4, 7, 1);
		SetMapa (5, 7, 1);
		SetMapa (6, 7, 1);

		GameObject go = InstantiateBoard (tutorialText, new Vector3 (2, 7));
		go.GetComponent<TutorialText> ().trigger = "Teleport";
		tutorialTexts.Add (go);

		FindObjectOfType<Player> ().SetTutorialTrigger ("Tutorial1");
		FindObjectOfType<Player> ().levelName = "Tutorial1";
		for (int x = 0; x < columns; x++) {
			for (int y = 0; y < rows; y++) {
				if (GetMapa (x, y) == 1) {
					GameObject go1 = InstantiateBoard (wallTiles [4], new Vector3 (x, y, 0));
					paredes.Add (go1.GetComponent<Wall> ());
				}
			}
		}
		ComputeShadows ();
	}

	/// <summary>
	/// One enemy at (4, 7) with an "Adaga" trigger on each of its four neighbours, so the text
	/// fires from whichever side the player comes.
	/// </summary>
	public void SetupSala2(){
		tutorialLevel = 2;
		BoardSetupTutorial (7, 10);
		FindObjectOfType<Player> ().SetTutorialTrigger ("Tutorial2");
		FindObjectOfType<Player> ().levelName = "Tutorial2";

		InstantiateBoard (enemyTiles1 [1], new Vector3 (4, 7));

		GameObject go = InstantiateBoard (tutorialText, new Vector3 (5, 7));
		go.GetComponent<TutorialText> ().trigger = "Adaga";
		tutorialTexts.Add (go);
		go = InstantiateBoard (tutorialText, new Vector3 (3, 7));
		go.GetComponent<TutorialText> ().trigger = "Adaga";
		tutorialTexts.Add (go);
		go = InstantiateBoard (tutorialText, new Vector3 (4, 6));
		go.GetComponent<TutorialText> ().trigger = "Adaga";
		tutorialTexts.Add (go);
		go = InstantiateBoard (tutorialText, new Vector3 (4, 8));
		go.GetComponent<TutorialText> ().trigger = "Adaga";
		tutorialTexts.Add (go);

		SetMapa (2, 2, 1);
		SetMapa (3, 2, 1);
		SetMapa (5, 2, 1);
		SetMapa (6, 2, 1);

		SetMapa (2, 3, 1);

		SetMapa (6, 3, 1);

		SetMapa (2, 9, 1);

		SetMapa (6, 9, 1);

		for (int x = 0; x < columns; x++) {
			for (int y = 0; y < rows; y++) {
				if (GetMapa (x, y) == 1) {
					GameObject go1 = InstantiateBoard (wallTiles [4], new Vector3 (x, y, 0));
					paredes.Add (go1.GetComponent<Wall> ());
				}
			}
		}
		Pathfinder.SetMap (mapa);
		ComputeShadows ();
	}

	/// <summary>
	/// Wall columns at x 2 and 6 from y 2 to 5, plus (3, 5) and (5, 5), leave (4, 5) as the only
	/// way up. The "Ranged" text sits there, with the enemy beyond it at (4, 8).
	/// </summary>
	public void SetupSala3(){
		tutorialLevel = 3;
		BoardSetupTutorial (7, 10);
		GameObject enemy = InstantiateBoard (enemyTiles1 [2], new Vector3 (4, 8));
		enemy.GetComponent<Enemy> ().SetNormalEnemy ();
		GameObject go = InstantiateBoard (tutorialText, new Vector3 (4, 5));
		go.GetComponent<TutorialText> ().trigger = "Ranged";
		tutorialTexts.Add (go);
		FindObjectOfType<Player> ().levelName = "Tutorial3";

		SetMapa (2, 2, 1);
		SetMapa (2, 3, 1);
		SetMapa (2, 4, 1);
		SetMapa (2, 5, 1);

		SetMapa (6, 2, 1);
		SetMapa (6, 3, 1);
		SetMapa (6, 4, 1);
		SetMapa (6, 5, 1);

		SetMapa (3, 5, 1);
		SetMapa (5, 5, 1);

		for (int x = 0; x < columns; x++) {
			for (int y = 0; y < rows; y++) {
				if (GetMapa (x, y) == 1) {
					GameObject go1 = InstantiateBoard (wallTiles [4], new Vector3 (x, y, 0));
					paredes.Add (go1.GetComponent<Wall> ());
				}
			}
		}
		Pathfinder.SetMap (mapa);
		ComputeShadows ();
	}

	/// <summary>
	/// The camera follows the enemy instead of the player on this floor.
	/// </summary>
	public void SetupSala4(){
		BoardSetupTutorial (7, 10);
		GameObject enemy = InstantiateBoard (enemyTiles1 [0], new Vector3 (4, 8));
		enemy.GetComponent<Enemy> ().SetNormalEnemy ();

		Camera.main.GetComponent<CameraFollow> ().target = enemy.transform;

		FindObjectOfType<Player> ().levelName = "Tutorial4";

		SetMapa (2, 2, 1);
		SetMapa (2, 4, 1);
		SetMapa (2, 6, 1);
		SetMapa (2, 8, 1);

		SetMapa (6, 2, 1);
		SetMapa (6, 4, 1);
		SetMapa (6, 6, 1);
		SetMapa (6, 8, 1);

		for (int x = 0; x < columns; x++) {
			for (int y = 0; y < rows; y++) {
				if (GetMapa (x, y) == 1) {
					GameObject go1 = InstantiateBoard (wallTiles [4], new Vector3 (x, y, 0));
					paredes.Add (go1.GetComponent<Wall> ());
				}
			}
		}
		Pathfinder.SetMap (mapa);
		ComputeShadows ();
	}
	/// <summary>
	/// Drains 150 fuel and places a 3 by 3 block of fuelTiles[2] at x 3..5, y 4..6. The exit is
	/// hidden.
	/// </summary>
	public void SetupSala5(){
		BoardSetupTutorial (7, 10);
		FindObjectOfType<Player> ().levelName = "Tutorial5";
		FindObjectOfType<Player> ().RemoveFuel (150);
		InstantiateBoard (fuelTiles [2], new Vector3 (4,4));
		InstantiateBoard (fuelTiles [2], new Vector3 (4,5));
		InstantiateBoard (fuelTiles [2], new Vector3 (4,6));
		InstantiateBoard (fuelTiles [2], new Vector3 (5,4));
		InstantiateBoard (fuelTiles [2], new Vector3 (5,5));
		InstantiateBoard (fuelTiles [2], new Vector3 (5,6));
		InstantiateBoard (fuelTiles [2], new Vector3 (3,4));
		InstantiateBoard (fuelTiles [2], new Vector3 (3,5));
		InstantiateBoard (fuelTiles [2], new Vector3 (3,6));

		SetMapa (2, 2, 1);
		SetMapa (6, 2, 1);
		SetMapa (2, 9, 1);
		SetMapa (6, 9, 1);

		exitInstance.SetActive (false);

		for (int x = 0; x < columns; x++) {
			for (int y = 0; y < rows; y++) {
				if (GetMapa (x, y) == 1) {
					GameObject go1 = InstantiateBoard (wallTiles [4], new Vector3 (x, y, 0));
					paredes.Add (go1.GetComponent<Wall> ());
				}
			}
		}
		Pathfinder.SetMap (mapa);
		ComputeShadows ();
	}
	/// <summary>
	/// The wall row at y 6 spans the whole floor width, x 2 to 6, so the player's side with the two
	/// chests is cut off from the exit at (4, 9). Under Vision, CalculateSubShadow treats
	/// "Tutorial6" separately.
	/// </summary>
	public void SetupSala6(){
		BoardSetupTutorial (7, 10);
		FindObjectOfType<Player> ().levelName = "Tutorial6";

		SetMapa (2, 6, 1);
		SetMapa (3, 6, 1);
		SetMapa (4, 6, 1);
		SetMapa (5, 6, 1);
		SetMapa (6, 6, 1);
		InstantiateBoard (chest, new Vector3 (3,4));
		InstantiateBoard (chest, new Vector3 (5, 4));
		for (int x = 0; x < columns; x++) {
			for (int y = 0; y < rows; y++) {
				if (GetMapa (x, y) == 1) {
					GameObject go1 = InstantiateBoard (wallTiles [4], new Vector3 (x, y, 0));
					paredes.Add (go1.GetComponent<Wall> ());
				}
			}
		}
		Pathfinder.SetMap (mapa);
		ComputeShadows ();
	}

	/// <summary>
	/// Generates a random floor. First the whole map is set to rock, then rooms are carved, the
	/// shop, gold and item rooms are added, then enemies and loot are placed, the rooms are joined,
	/// the border is set and the wall objects are built. At the end come shadows and Pathfinder.
	/// </summary>
	void BoardSetup(){
		columns = columnsHold;
		rows = rowsHold;
		Destroy (GameObject.Find ("Board"));
		floors = new GameObject[columns][];
		walls = new GameObject[columns][];
		for (int i = 0; i < columns; i++) {
			floors [i] = new GameObject[rows];
			walls [i] = new GameObject[rows];
		}

		boardHolder = new GameObject ("Board").transform;

		for (int x = 0; x < columns; x++) {
			for (int y = 0; y < rows; y++) {
				GameObject floor = floorTiles [UnityEngine.Random.Range (0, floorTiles.Length)];
				// Floor tiles start hidden; ComputeShadows shows them once their cell is lit.
				floors[x][y] = InstantiateBoard(floor, new Vector3 (x, y, 0));
				floors [x] [y].SetActive (false);
			}
		}

		GameManager.instance.enemyMoveMap = new int[columns][];
		mapa = new int[columns][];
		for (int i = 0; i < columns; i++) {
			mapa [i] = new int[rows];
			GameManager.instance.enemyMoveMap [i] = new int[rows];
		}
		shadows = new GameObject[columns][];
		revealedMap = new bool[columns][];
		for (int i = 0; i < columns; i++) {
			shadows [i] = new GameObject[rows];
			revealedMap [i] = new bool[rows];
		}
		// Every cell starts as wall (1); rooms and corridors carve floor (0) out of it.
		for (int i = 0; i < columns; i++) {
			for (int j = 0; j < rows; j++) {
				SetMapa(i, j, 1);
				shadows [i] [j] = InstantiateBoard(shadowObject, new Vector3 (i, j, 0));
			}
		}	
		List<Rect> salas = new List<Rect> ();
		for (int n = 0; n < roomCount; n++) {
			// Sizes are 4 to 9. With the default sizes on a 40-wide board, a room of width 9 can
			// start from x 8 to 23, so it ends by x 31.
			int roomSizeX = UnityEngine.Random.Range (roomSize.minimum, roomSize.maximum);
			int roomSizeY = UnityEngine.Random.Range (roomSize.minimum, roomSize.maximum);
			int roomPosX = UnityEngine.Random.Range (2 + offX / 2, columns - roomSizeX - 1 - offX / 2);
			int roomPosY = UnityEngine.Random.Range (2 + offY / 2, rows - roomSizeY - 1 - offY / 2);

			Rect newRoom = new Rect (roomPosX, roomPosY, roomSizeX, roomSizeY);
			bool over = true;
			foreach (var item in salas) {
				if (OverlapOff (newRoom, item)) {
					over = false;
					break;
				}
			}
			// A rejected room leaves nothing behind, so the number of rooms can be lower than
			// roomCount.
			if (over) {
				salas.Add (newRoom);
				for (int i = roomPosX; i < roomSizeX + roomPosX; i++) {
					for (int j = roomPosY; j < roomSizeY + roomPosY; j++) {
						SetMapa (i, j, 0);
					}
				}
			}
		} 
		UnityEngine.Random.Range (0, 2);
		GameObject go = new GameObject ();
		// The exit goes to the centre of the first accepted room and the player to the centre of
		// the last, so at least one room must be accepted.
		go = InstantiateBoard(exit, new Vector3 (((int)salas [0].center.x), (int)salas [0].center.y));
		FindObjectOfType<Arrow> ().SetExit (go.transform);
		int shopRoom = UnityEngine.Random.Range (0, 4);
		int goldRoom = UnityEngine.Random.Range (0, 4);
		int itemRoom = UnityEngine.Random.Range (0, 4);

		// Rerolled until distinct, so the shop, gold and item rooms take three of four different
		// slots.
		while(true){
			if (goldRoom == shopRoom) {
				goldRoom = UnityEngine.Random.Range (0, 4);
			} else {
				break;
			}
		}
		while(true){
			if (itemRoom == shopRoom || itemRoom == goldRoom) {
				itemRoom = UnityEngine.Random.Range (0, 4);
			} else {
				break;
			}
		}

		Rect roomOff,  roomOnPath;
		roomOff = new Rect ();
		roomOnPath = new Rect ();

		// GetOffSala fills roomOnPath and roomOff for the slot and the given size. The room is
		// carved to floor here.
		GetOffSala (shopRoom, salas, ref roomOnPath, ref roomOff, 5, 4);
		for (int i = (int)roomOff.position.x; i <roomOff.size.x + roomOff.position.x; i++) {
			for (int j = (int)roomOff.position.y; j <roomOff.size.y + roomOff.position.y; j++) {
				SetMapa (i, j, 0);
			}
		}
		// A roll above 35 (64%) gives a shopkeeper, otherwise a casino.
		if (UnityEngine.Random.Range (0, 100) > 35) {
			SpawnShopkeeper (roomOff);
		} else {
			SpawnCasino (roomOff);
		}
		// For slots 0 and 1 the start point takes x from roomOnPath and y from roomOff, so both
		// ends share a y and DrawCorridor carves only a horizontal run. For slots 2 and 3 they
		// share an x and the run is vertical. Both are shifted one row down from the centres.
		if (shopRoom == 0 || shopRoom == 1) {
			DrawCorridor (new Vector2 (roomOnPath.center.x, roomOff.center.y) + new Vector2(0, -1), roomOff.center + new Vector2(0, -1));
		} else {
			DrawCorridor (new Vector2 (roomOff.center.x, roomOnPath.center.y) + new Vector2(0, -1), roomOff.center + new Vector2(0, -1));
		}

		GetOffSala (goldRoom, salas, ref roomOnPath, ref roomOff, 3, 3);
		for (int i = (int)roomOff.position.x; i <roomOff.size.x + roomOff.position.x; i++) {
			for (int j = (int)roomOff.position.y; j <roomOff.size.y + roomOff.position.y; j++) {
				SetMapa (i, j, 0);
			}
		}
		// Range(0, 100) > 0 fails only on 0, so the room is filled 99 times in 100.
		if (UnityEngine.Random.Range (0, 100) > 0) {
			SpawnConsumables (roomOff);
		}
		// Uses the same straight line as the corridors but without the shift. Only wall cells on
		// it become 3, so the gold room is reached through a secret wall.
		if (goldRoom == 0 || goldRoom == 1) {
			PlaceSecretWall (new Vector2 (roomOnPath.center.x, roomOff.center.y), roomOff.center + new Vector2(0, 0));
		} else {
			PlaceSecretWall (new Vector2 (roomOff.center.x, roomOnPath.center.y), roomOff.center + new Vector2(0, 0));
		}

		GetOffSala (itemRoom, salas, ref roomOnPath, ref roomOff, 3, 3);
		for (int i = (int)roomOff.position.x; i <roomOff.size.x + roomOff.position.x; i++) {
			for (int j = (int)roomOff.position.y; j <roomOff.size.y + roomOff.position.y; j++) {
				SetMapa (i, j, 0);
			}
		}
		if (UnityEngine.Random.Range (0, 100) > 0) {
				PlaceItemInChest (new Vector3 ((int)roomOff.center.x, (int)roomOff.center.y), false);
		}
		if (itemRoom == 0 || itemRoom == 1) {
			DrawCorridor (new Vector2 (roomOnPath.center.x, roomOff.center.y) + new Vector2(0, -1), roomOff.center + new Vector2(0, -1));
		} else {
			DrawCorridor (new Vector2 (roomOff.center.x, roomOnPath.center.y) + new Vector2(0, -1), roomOff.center + new Vector2(0, -1));
		}

		// 49% of floors pick one room for a gamble. j2 = -1 matches no room index.
		bool gambleRoom = UnityEngine.Random.Range (0, 100) > 50;
		int j2 = -1;
		if (gambleRoom) {
			j2 = UnityEngine.Random.Range (0, salas.Count);
		}
		for (int i = 0; i < salas.Count; i++) {
			Rect r = salas [i];
			// Each room independently gets a trap 49% of the time.
			PlaceEnemies (r, i == j2, UnityEngine.Random.Range (0, 100) > 50);
		}
		// Enemies spawned at the exit are killed at once. They join GameManager.enemies only in
		// their Start, so this floor's are found on the board.
		foreach (var item in FindObjectsOfType<Enemy> ()) {
			if (item.transform.parent == boardHolder && item.transform.position == go.transform.position) {
				item.OnHit (1000, DamageType.Physical);
			}
		}
		FindObjectOfType<Player> ().SetPositionSetup (new Vector3 (((int)salas[salas.Count - 1].center.x), (int)salas[salas.Count - 1].center.y));
		Camera.main.transform.position = FindObjectOfType<Player> ().transform.position;
		FindObjectOfType<Player> ().DestroyAnyTouching ();
		// Each pass takes the first room out and joins it to the nearest room still in the list,
		// so every room ends up linked to the last room left. Only mapa is carved; objects already
		// placed stay where they are.
		while (salas.Count > 1) {
			Rect r = salas [0];
			salas.Remove (r);
			Rect t = Closest (r, salas);
			DrawCorridor (r.center, t.center);
		}

		// On level 2 a 2 by 2 patch at (3, 3) to (4, 4) is cleared for the sapling.
		if (level == 2) {
			SetMapa (3, 3, 0);
			SetMapa (4, 4, 0);
			SetMapa (3, 4, 0);
			SetMapa (4, 3, 0);
			InstantiateBoard (sapling, new Vector3 (3, 3));
		}
		// Set last, so rooms and corridors can never open the outer ring.
		for (int i = 0; i < columns; i++) {
			for (int j = 0; j < rows; j++) {
				if (i == 0||i == columns - 1||j == 0||j == rows - 1) {
					SetMapa (i, j, 2);
				}
			}
		}

		// Walls and border walls are created hidden and stored in walls for ComputeShadows to
		// toggle. Secret walls are not stored, so shadows never hide them.
		paredes = new List<Wall> ();
		for (int i = 0; i < columns; i++) {
			for (int j = 0; j < rows; j++) {
				if (GetMapa (i, j) == 1) {
					walls [i] [j] = InstantiateBoard (wallTiles [4], new Vector3 (i, j, 0));
					walls [i] [j].SetActive (false);
				}
				if (GetMapa(i, j) == 2) {
					walls [i] [j] = InstantiateBoard (outerWallTiles [1], new Vector3 (i, j, 0));
					walls [i] [j].SetActive (false);
				}
				if (GetMapa (i, j) == 3) {
					InstantiateBoard (secretWall, new Vector3 (i, j, 0));
				}
			}
		}
		ComputeShadows ();
		Pathfinder.SetMap (mapa);
		Debug.Log ("Common: " + commonC);
		Debug.Log ("Uncommon: " + uncommonC);
		Debug.Log ("Rare: " + rareC);
		Debug.Log ("Legendary: " + legendaryC);
	}

	/// <summary>
	/// Picks a room from index 1 up to Count - 2, skipping the first and last room of the list at
	/// that moment. The chosen room is removed from the caller's list, so the second pick is a
	/// different room.
	/// </summary>
	public void PlaceItems(List<Rect> salas){
		for (int i = 0; i < 2; i++) {
			Rect r = salas [UnityEngine.Random.Range (1, salas.Count - 1)];
			PlaceItem (r);
			salas.Remove (r);
		}
	}

	/// <summary>
	/// Items with a Weapon component get Generate called on them after they are spawned.
	/// </summary>
	public void PlaceItem(Vector3 pos){
		GameObject go = InstantiateBoard (GetItemFromList(), pos);
		if (go.GetComponent<Weapon> () != null) {
			go.GetComponent<Weapon> ().Generate ();
		}
	}

	/// <summary>
	/// Gathers everything tagged Gold, Food or Fuel and replaces the pieces on visible cells with a
	/// fresh roll at the same spot. Pieces in the dark are left alone.
	/// </summary>
	public void RerollResources(){
		List<GameObject> allRes = new List<GameObject> ();
		GameObject[] auxGos = GameObject.FindGameObjectsWithTag ("Gold");
		for (int i = 0; i < auxGos.Length; i++) {
			allRes.Add (auxGos [i]);
		}
		auxGos = GameObject.FindGameObjectsWithTag ("Food");
		for (int i = 0; i < auxGos.Length; i++) {
			allRes.Add (auxGos [i]);
		}
		auxGos = GameObject.FindGameObjectsWithTag ("Fuel");
		for (int i = 0; i < auxGos.Length; i++) {
			allRes.Add (auxGos [i]);
		}

		for (int i = 0; i < allRes.Count; i++) {
			Vector3 pos = allRes[i].transform.position;
			if (!OnShadow(new Vector2(pos.x, pos.y))) {
				Destroy (allRes[i]);
				allRes [i] = InstantiateBoard (GetResourceWithGold (), pos);
			}
		}
	}

	/// <summary>
	/// Places a chest, or a gold chest, at a random truncated position within r.
	/// </summary>
	public void PlaceItem(Rect r, bool isGold = false){
		InstantiateBoard (isGold ? chestGold : chest, new Vector3 ((int)UnityEngine.Random.Range (r.x, r.xMax), (int)UnityEngine.Random.Range (r.y, r.yMax)));
	}

	public void PlaceItemInChest(Vector3 r, bool isGold = false){
		InstantiateBoard (isGold ? chestGold : chest, r);
	}

	/// <summary>
	/// Fills every cell of r with its own rolled resource.
	/// </summary>
	public void SpawnConsumables(Rect r){
		for (int x = (int)r.x; x < (int)r.xMax; x++) {
			for (int y = (int)r.y; y < (int)r.yMax; y++) {
				InstantiateBoard (GetResourceWithGold(), new Vector3(x, y));
			}
		}
	}

	/// <summary>
	/// Each call uses up the first entry, so tutorial items come out in list order.
	/// </summary>
	public void SpawnItemTutorial(Vector3 pos){
		InstantiateBoard (tutorialItems [0], pos);
		tutorialItems.RemoveAt (0);
	}

	public void SpawnItemFromChest(Vector3 pos){
		GameObject go = InstantiateBoard (GetItemFromList(), pos);
		if (go.GetComponent<Weapon> () != null) {
			go.GetComponent<Weapon> ().Generate ();
		}
	}

	/// <summary>
	/// Passes isRare, so a gold chest gives a rare item while any rare is left in the pool.
	/// </summary>
	public void SpawnItemFromChestGold(Vector3 pos){
		GameObject go = InstantiateBoard (GetItemFromList(true), pos);
		if (go.GetComponent<Weapon> () != null) {
			go.GetComponent<Weapon> ().Generate ();
		}
	}

	/// <summary>
	/// The first draw is a uniform pick from the pool, kept if the chosen rarity is empty.
	/// chanceItem starts at 100, so the first roll of r (0 to 99) cannot pass. Each common pick
	/// takes off 20 and each uncommon 7. After three commons chanceItem is 40, so r &gt; 40 gives a
	/// rare or legendary 59% of the time. A success sets it to 110, which takes at least two
	/// commons to get back under 99.
	/// </summary>
	public GameObject GetItemFromList(bool isRare = false){
		GameObject go = itemPool [UnityEngine.Random.Range (0, itemPool.Count)];

		List<GameObject> commonItens = new List<GameObject> ();
		foreach (var item in itemPool) {
			if (item.GetComponent<ItemSell> ().rarity == ItemRarity.Common) {
				commonItens.Add (item);
			}
		}
		List<GameObject> uncommonItens = new List<GameObject> ();
		foreach (var item in itemPool) {
			if (item.GetComponent<ItemSell> ().rarity == ItemRarity.Uncommon) {
				uncommonItens.Add (item);
			}
		}
		List<GameObject> rareItens = new List<GameObject> ();
		foreach (var item in itemPool) {
			if (item.GetComponent<ItemSell> ().rarity == ItemRarity.Rare) {
				rareItens.Add (item);
			}
		}
		List<GameObject> legendaryItens = new List<GameObject> ();
		foreach (var item in itemPool) {
			if (item.GetComponent<ItemSell> ().rarity == ItemRarity.Legendary) {
				legendaryItens.Add (item);
			}
		}

		int r = UnityEngine.Random.Range (0, 100);
		if (r > chanceItem) {
			// Within the high branch, a roll above 80 (19%) picks a legendary when one is left;
			// otherwise a rare. chanceItem resets even if both lists are empty.
			if (legendaryItens.Count > 0 && UnityEngine.Random.Range (0, 100) > 80) {
				go = legendaryItens [UnityEngine.Random.Range (0, legendaryItens.Count)];
				legendaryC++;
			} else if(rareItens.Count > 0) {
				go = rareItens [UnityEngine.Random.Range (0, rareItens.Count)];
				rareC++;
			}
			chanceItem = 110;
		} else if (UnityEngine.Random.Range (0, 100) > 30 + chanceItem/4 && uncommonItens.Count > 0) {
			go = uncommonItens [UnityEngine.Random.Range (0, uncommonItens.Count)];
			chanceItem -= 7;
			uncommonC++;
		} else if (commonItens.Count > 0) {
			go = commonItens [UnityEngine.Random.Range (0, commonItens.Count)];
			chanceItem -= 20;
			commonC++;
		}
		// Overrides the roll without touching the counters.
		if (isRare && rareItens.Count > 0) {
			go = rareItens [UnityEngine.Random.Range (0, rareItens.Count)]; 
		}
		// Each chosen item leaves the pool, so no item drops twice on a run. A rarity with nothing
		// left keeps the pool item drawn first.
		itemPool.Remove (go);
		return go;
	}

	/// <summary>
	/// The boss is removed from bossTiles, so it is not picked again while this component lives.
	/// </summary>
	private void PlaceBoss(Vector3 pos){
		int rand = UnityEngine.Random.Range (0, bossTiles.Count);
		GameObject go = InstantiateBoard (bossTiles[rand], pos);
		bossTiles.RemoveAt (rand);
		go.GetComponent<Enemy> ().SetNormalEnemy ();
	}

	/// <summary>
	/// Each placed object takes its cell out of positions, so no two share a cell. Enemy count is
	/// area / 12 plus level / 3 (integer division). For a 6 by 8 room on level 5: 48 / 12 + 1 = 5.
	/// Tier is level / 4: levels 0 to 3 use enemyTiles1, 4 to 7 enemyTiles2, 8 to 11 enemyTiles3.
	/// Above that nothing spawns, but the cell is still used up.
	/// </summary>
	private void PlaceEnemies(Rect room, bool placeGamble, bool placeTrap){
		List<Vector3> positions = new List<Vector3> ();
		for (int i = (int)room.x; i < (int)room.xMax; i++) {
			for (int j = (int)room.y; j < (int)room.yMax; j++) {
				positions.Add (new Vector3 (i, j, 0));
			}
		}
			
		for (int i = 0; i < (int)(room.width * room.height / (12) + (level / 3)); i++) {
			Vector3 pos = positions [UnityEngine.Random.Range (0, positions.Count)];
			if (level / 4 == 0) {
				InstantiateBoard (enemyTiles1 [UnityEngine.Random.Range (0, enemyTiles1.Length)], pos);
			}
			if (level / 4 == 1) {
				InstantiateBoard (enemyTiles2 [UnityEngine.Random.Range (0, enemyTiles2.Length)], pos);
			}
			if (level / 4 == 2) {
				InstantiateBoard (enemyTiles3 [UnityEngine.Random.Range (0, enemyTiles3.Length)], pos);
			}
			positions.Remove (pos);
		}
		// Resource count is area / 12 truncated: 4 for 6 by 8, 1 for 4 by 5 (20 / 12 = 1.67).
		for (int i = 0; i < (int)(room.width * room.height / (12)); i++) {
			Vector3 pos = positions [UnityEngine.Random.Range (0, positions.Count)];
			InstantiateBoard (GetResourceWithGold(), pos);
			positions.Remove (pos);
		}
		if (placeTrap) {
			Vector3 pos = positions [UnityEngine.Random.Range (0, positions.Count)];
			InstantiateBoard (traps [UnityEngine.Random.Range (0, traps.Length)], pos);
			positions.Remove (pos);
		}
		if (placeGamble) {
			Vector3 pos = positions [UnityEngine.Random.Range (0, positions.Count)];
			InstantiateBoard (gambles [UnityEngine.Random.Range (0, gambles.Length)], pos);
		}

	}
	public GameObject GetResourceWithGold(){
		List<GameObject> allRes = new List<GameObject> ();
		for (int i = 0; i < resourceTiles.Count; i++) {
			allRes.Add (resourceTiles [i]);
		}
		List<GameObject> common = new List<GameObject> ();
		List<GameObject> uncommon = new List<GameObject> ();
		List<GameObject> rare = new List<GameObject> ();
		List<GameObject> legendary = new List<GameObject> ();

		foreach (var item in allRes) {
			if (item.GetComponent<ItemSell> ().rarity == ItemRarity.Common) {
				common.Add (item);

			}
		}
		foreach (var item in allRes) {
			if (item.GetComponent<ItemSell> ().rarity == ItemRarity.Uncommon) {
				uncommon.Add (item);
			}
		}

		foreach (var item in allRes) {
			if (item.GetComponent<ItemSell> ().rarity == ItemRarity.Rare) {
				rare.Add (item);
			}
		}
		foreach (var item in allRes) {
			if (item.GetComponent<ItemSell> ().rarity == ItemRarity.Legendary) {
				legendary.Add (item);
			}
		}

		// The same gold object goes into the common list twice, doubling its weight. Its quantity,
		// level * 5 up to 19 + level * 5, is the one set by the second call.
		for (int i = 0; i < 2; i++) {
			GameManager.instance.gold.GetComponent<Gold> ().SetQt (UnityEngine.Random.Range (level * 5, 20 + level * 5));
			common.Add (GameManager.instance.gold);
		}
		// chanceResource starts at 100. Each common adds 10 and widens the range of r, so an
		// uncommon (r > 80) goes from 19% at 100 to 69 in 150 at 150. Above 150 the next call
		// always returns a legendary (14%, if any) or a rare. A legendary resets it to 60, where r
		// stays below 60, so the next calls are common until the value passes 81.
		int r = UnityEngine.Random.Range (0, chanceResource);
		if (chanceResource > 150 && UnityEngine.Random.Range (0, 100) > 85 && legendary.Count > 0) {
			chanceResource = 60;
			return legendary [UnityEngine.Random.Range (0, legendary.Count)];
		} else if (chanceResource > 150) {
			chanceResource = 100;
			return rare [UnityEngine.Random.Range (0, rare.Count)];
		} else if (r > 80) {
			
			return uncommon[UnityEngine.Random.Range(0, uncommon.Count)];
		} else {
			chanceResource += 10;
			return common [UnityEngine.Random.Range (0, common.Count)];
		}
	}

	/// <summary>
	/// Fixed odds with no gold or legendary: r &lt; 20 rare (20%), 20 to 49 uncommon (30%), the
	/// rest common (50%).
	/// </summary>
	public GameObject GetResource(){
		List<GameObject> allRes = new List<GameObject> ();
		for (int i = 0; i < resourceTiles.Count; i++) {
			allRes.Add (resourceTiles [i]);
		}
		List<GameObject> common = new List<GameObject> ();
		List<GameObject> uncommon = new List<GameObject> ();
		List<GameObject> rare = new List<GameObject> ();
		foreach (var item in allRes) {
			if (item.GetComponent<ItemSell> ().rarity == ItemRarity.Common) {
				common.Add (item);
			}
		}
		foreach (var item in allRes) {
			if (item.GetComponent<ItemSell> ().rarity == ItemRarity.Uncommon) {
				uncommon.Add (item);
			}
		}
		foreach (var item in allRes) {
			if (item.GetComponent<ItemSell> ().rarity == ItemRarity.Rare) {
				rare.Add (item);
			}
		}
		int r = UnityEngine.Random.Range (0, 100);
		if (r < 20) {
			return rare [UnityEngine.Random.Range (0, rare.Count)];
		} else if (r < 50) {
			return uncommon[UnityEngine.Random.Range(0, uncommon.Count)];
		} else {
			return common [UnityEngine.Random.Range (0, common.Count)];
		}
	}

	/// <summary>
	/// Returns the room whose centre is nearest to r's centre; a tie keeps the earlier room. An
	/// empty list returns a zero Rect.
	/// </summary>
	public Rect Closest(Rect r, List<Rect> salas){

		Rect aux;
		aux = new Rect ();
		float dist = 10000;
		foreach (var item in salas) {
			if (Vector2.Distance (r.center, item.center) < dist) {
				aux = item;
				dist = Vector2.Distance (r.center, item.center);
			}
		}

		return aux;
	}

	/// <summary>
	/// Follows the same L-shaped path as DrawCorridor, but only wall cells (1) on it become secret
	/// walls (3); floor stays floor.
	/// </summary>
	public void PlaceSecretWall(Vector2 p1, Vector2 p2){
		float maxX = p1.x > p2.x ? p1.x : p2.x;
		float maxY = p1.y > p2.y ? p1.y : p2.y;
		float minX = p1.x > p2.x ? p2.x : p1.x;
		float minY = p1.y > p2.y ? p2.y : p1.y;

		if ((p1.x == minX && p1.y == minY) || (p2.x == minX && p2.y == minY)) {
			for (int i = (int)minX; i < (int)maxX; i++) {
				if (GetMapa (i, (int)minY) == 1) {
					SetMapa (i, (int)minY, 3);
				}
			}

			for (int i = (int)minY; i < (int)maxY; i++) {
				if (GetMapa ((int)maxX, i) == 1) {
					SetMapa ((int)maxX, i, 3);
				}
			}
		} else {
			for (int i = (int)minX; i < (int)maxX; i++) {
				if (GetMapa (i, (int)minY) == 1) {
					SetMapa (i, (int)minY, 3);
				}
			}

			for (int i = (int)minY; i < (int)maxY; i++) {
				if (GetMapa ((int)minX, i) == 1) {
					SetMapa ((int)minX, i, 3);
				}
			}
		}
	}

	/// <summary>
	/// Carves an L between two points, with both runs ending one cell before the maximum
	/// coordinate. If either point is the lower-left corner, it carves row minY then column maxX.
	/// For (2, 3) and (6, 8) that is x 2..5 on y 3, then y 3..7 on x 6. Otherwise it carves row
	/// minY then column minX. Fractional centres are truncated.
	/// </summary>
	public void DrawCorridor(Vector2 p1, Vector2 p2){
		float maxX = p1.x > p2.x ? p1.x : p2.x;
		float maxY = p1.y > p2.y ? p1.y : p2.y;
		float minX = p1.x > p2.x ? p2.x : p1.x;
		float minY = p1.y > p2.y ? p2.y : p1.y;

		if ((p1.x == minX && p1.y == minY) || (p2.x == minX && p2.y == minY)) {
			for (int i = (int)minX; i < (int)maxX; i++) {
				SetMapa (i, (int)minY, 0);
			}

			for (int i = (int)minY; i < (int)maxY; i++) {
				SetMapa ((int)maxX, i, 0);
			}
		} else {
			for (int i = (int)minX; i < (int)maxX; i++) {
				SetMapa (i, (int)minY, 0);
			}

			for (int i = (int)minY; i < (int)maxY; i++) {
				SetMapa ((int)minX, i, 0);
			}
		}
	}

	/// <summary>
	/// Removes the chosen cell so it is not handed out again. InitiliseList must have filled
	/// gridPositions first.
	/// </summary>
	Vector3 RandomPosition(){
		int randomIndex = UnityEngine.Random.Range (0, gridPositions.Count);
		Vector3 randomPosition = gridPositions [randomIndex];
		gridPositions.RemoveAt (randomIndex);
		return randomPosition;
	}

	/// <summary>
	/// Random.Range(int, int) excludes its upper bound, so maximum + 1 makes the count run from
	/// minimum to maximum inclusive.
	/// </summary>
	void LayoutObjectAtRandom(GameObject[] tileArray, int minimum, int maximum) {
		int objectCount = UnityEngine.Random.Range (minimum, maximum + 1);

		for (int i = 0; i < objectCount; i++) {
			Vector3 randomPosition = RandomPosition ();

			GameObject tileChoice = tileArray [UnityEngine.Random.Range (0, tileArray.Length)];

			InstantiateBoard (tileChoice, randomPosition);
		}
	}

	void LayoutObjectAtRandom(GameObject tile, int minimum, int maximum) {
		int objectCount = UnityEngine.Random.Range (minimum, maximum + 1);

		for (int i = 0; i < objectCount; i++) {
			Vector3 randomPosition = Vector3.zero;
			InstantiateBoard (tile, randomPosition);
		}
	}


	/// <summary>
	/// Sets level before the boss board is built.
	/// </summary>
	public void SetupSceneBoss(int lvl){
		level = lvl;
		BoardSetupBoss ();  
	}

	/// <summary>
	/// Levels 1 to 6 each build one tutorial room. Above 6, Unity's Application.LoadLevel switches
	/// to the "Main" scene.
	/// </summary>
	public void SetupSceneTutorial(int lvl){
		level = lvl;
		if (lvl > 6) {
			Application.LoadLevel ("Main");
		}
		if (lvl == 6) {
			SetupSala6 ();
		}
		if (lvl == 5) {
			SetupSala5 ();
		}
		if (lvl == 4) {
			SetupSala4 ();  
		}
		if (lvl == 3) {
			SetupSala3 ();  
		}
		if (lvl == 2) {
			SetupSala2 ();
		}
		if (lvl == 1) {
			SetupSala1 ();
		}
	}
	/// <summary>
	/// Level 1 adds the potions to resourceTiles, which feeds GetResourceWithGold and GetResource.
	/// Levels 1, 2, 3, 5, 6 and 7 get a random floor; any other level gets the boss room.
	/// enemiesLeft is half the current enemy count, rounded down: 7 gives 3.
	/// </summary>
	public void SetupScene(int lvl){
		if (lvl == 1) {
			foreach (var item in GameManager.instance.potions) {
				resourceTiles.Add (item);
			}
		}
		level = lvl;
		if (lvl == 1 || lvl == 2 || lvl == 3 || lvl == 5 || lvl == 6 || lvl == 7) {
			FindObjectOfType<Player> ().MoveIntro ("Level " + lvl);
			BoardSetup ();
			GameManager.instance.enemiesLeft = GameManager.instance.enemies.Count / 2;
		} else {
			FindObjectOfType<Player> ().MoveIntro ("Stage Boss");    
			BoardSetupBoss ();
		}
	}
}
