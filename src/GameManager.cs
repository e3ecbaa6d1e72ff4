/*
 * Runs one scene's level setup and turn loop. Awake registers the static instance, creates the
 * enemy, fire and trap lists, reads tutorial mode from a SystemInfo object, gives each potion a
 * distinct random effect and calls InitGame. InitGame advances level and has BoardManager build
 * it, or ends the game after level 7. Update waits until the player's turn is over and no enemy,
 * player move or flying projectile is active, then either hands the turn straight back
 * (BrokenHourglass) or starts MoveEnemies. It also spawns floating text and image effects and
 * slides a description panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameManager : MonoBehaviour {
	//Esse singleton só existe em uma cena, nem deveria ser singleton provavelmente
	public static GameManager instance = null;
	public float levelStartDelay = 2f;
	public float turnDelay = 0.1f;
	public int playerFoodPoints = 100;
	[HideInInspector] public bool playersTurn = true;
	public BoardManager boardScript;

	private Text levelText;
	public int level;
	public List<Enemy> enemies;
	public List<ItemSell> sellItems;

	public List<NPC> npcs;
	public List<Fire> fires;
	public List<Trap> traps;
	private bool enemiesMoving;
	public bool isTutorial;

	public GameObject goldText, gold, floatingText, floatingImage, moveBlock;

	public void FloatingText(string text, Color color, Vector3 pos){
		var gt = Instantiate(floatingText, pos, Quaternion.identity) as GameObject;

		// SetTextShake only forwards to SetText.
		gt.GetComponent<FloatingText>().SetTextShake(text, color, pos);
	}

	public void FloatingImage(Sprite s, Color c, Vector3 start, GameObject end, Action<float> a, float v){
		var g = Instantiate(floatingImage, start, Quaternion.identity) as GameObject;
		g.GetComponent<FloatingImage>().MoveToColored(s, c, start, end, a, v);
	}

	public void FloatingImage(Sprite s, Color c, Vector3 start, GameObject end, Action<GameObject> a, GameObject v){
		var g = Instantiate(floatingImage, start, Quaternion.identity) as GameObject;
		g.GetComponent<FloatingImage>().MoveToGameObject(s, c, start, end, a, v);
	}
		
	public void FloatingImageToWorld(Sprite s, Color c, Vector3 start, GameObject end, Action<GameObject> a, GameObject v){
		var g = Instantiate(floatingImage, start, Quaternion.identity) as GameObject;
		g.GetComponent<FloatingImage>().MoveToGameObjectWorld(s, c, start, end, a, v);
	}

	public void FloatingImage(Sprite s, Color c, Vector3 start, GameObject end){
		var g = Instantiate(floatingImage, start, Quaternion.identity) as GameObject;
		g.GetComponent<FloatingImage>().MoveToColoredNoAction(s, c, start, end);
	}

	public void FloatingImageFadeOut(Sprite s, float scale, Color c, Vector3 start, Vector3 end){
		var g = Instantiate(floatingImage, start, Quaternion.identity) as GameObject;
		g.GetComponent<FloatingImage>().MoveToFadeOut(s, scale, c, start, end);
	}

	public void FloatingImageFadeIn(Sprite s, float scale, Color c, Vector3 start, Vector3 end, Action<float> a){
		var g = Instantiate(floatingImage, start, Quaternion.identity) as GameObject;
		g.GetComponent<FloatingImage>().MoveToFadeIn(s, scale, c, start, end, a);
	}

	/// <summary>
	/// The offset is read before the first yield, while callers flip isMiscOpen only after starting
	/// this coroutine. So a closed panel moves up 50 and an open one moves down 50. isPlaying
	/// blocks a second slide until this one ends.
	/// </summary>
	private IEnumerator MoveCR(){
		isPlaying = true;
		Vector3 movePosition = GameObject.Find("DescricaoMiscFundo").transform.position + new Vector3(0, isMiscOpen ? -50 : 50);
		float sqrRemainingDistance = (GameObject.Find("DescricaoMiscFundo").transform.position - movePosition).sqrMagnitude;
		while (sqrRemainingDistance > 1) {
			GameObject.Find("DescricaoMiscFundo").transform.position = Vector3.MoveTowards (GameObject.Find("DescricaoMiscFundo").transform.position, movePosition, 250 * Time.deltaTime);
			sqrRemainingDistance = (GameObject.Find("DescricaoMiscFundo").transform.position - movePosition).sqrMagnitude;
			yield return null;
		}
		isPlaying = false;
	}

	public void SetMiscText(string t){
		
		// While a slide is running, the panel is not moved again, but its text is still replaced.
		if(!isMiscOpen && !isPlaying){
			StartCoroutine(MoveCR());
			isMiscOpen = true;
		}

		GameObject.Find("DescricaoMisc").GetComponent<Text>().text = t;
	}

	public void ClearMiscText(){
		if(isMiscOpen && !isPlaying){
			StartCoroutine(MoveCR());
			isMiscOpen = false;
		}
	}

	void Awake(){
		//Se não existir e for esse, coloca no singleton
		if(instance == null)
			instance = this;
		//Se já tem, acaba com essa
		else if (instance != this)
			Destroy(gameObject);
		//Cria a listas de inimigos
		enemies = new List<Enemy>();
		fires = new List<Fire>();
		traps = new List<Trap>();
		boardScript = GetComponent<BoardManager>();
		if(FindObjectOfType<SystemInfo>() != null){
			isTutorial = FindObjectOfType<SystemInfo>().isTutorial;
		}
		boardScript.tutorialLevel = 0;

		//Inicia o jogo
		var pool = new List<PotionEffect>();
		pool.Add(PotionEffect.IncreaseBlock);
		pool.Add(PotionEffect.DecreaseBlock);
		pool.Add(PotionEffect.DecreaseDmg);
		pool.Add(PotionEffect.Heal);
		pool.Add(PotionEffect.IncreaseDmg);
		pool.Add(PotionEffect.Poison);

		// Each potion takes a different effect, because every pick is removed from the six-entry
		// pool. This requires at most six potions.
		foreach(var p in potions){
			var effect = pool[UnityEngine.Random.Range(0, pool.Count)];
			p.GetComponent<Potion>().effect = effect;
			pool.Remove(effect);
		}

		InitGame();
	}

	public void InitGame(){
		if(isTutorial){
			InitGameTutorial();
			return;
		}

		// The normal path clears the existing lists, while the boss and tutorial paths replace
		// them with new ones.
		sellItems.Clear();
		npcs.Clear();
		//limpa as entidades do login anterior
		enemies.Clear();
		level++;

		if(level > 1){
			FindObjectOfType<Player>().LevelUp();
		}

		// Levels 1 to 7 build a board. Reaching 8 shows the completion message and score, records
		// completion and loads Main after 3 seconds through Invoke by name.
		if(level < 8)
			boardScript.SetupScene(level);
		else{
			// English text is used when there is no SystemInfo or its language is English;
			// otherwise the Portuguese text is shown.
			FindObjectOfType<Player>().MoveIntro((FindObjectOfType<SystemInfo>() == null || FindObjectOfType<SystemInfo>().lang == SystemLanguage.English ? "Game Completed" : "Jogo Completo!"));
			StartCoroutine(FindObjectOfType<Player>().SetWindowScore(true));
			if(FindObjectOfType<SystemInfo>() != null)
				FindObjectOfType<SystemInfo>().CompleteGame();
			Invoke("LoadMenu", 3);
		}

		// From the second level on, an ad is shown whenever SystemInfo exists.
		if(FindObjectOfType<SystemInfo>() != null && level > 1)
			FindObjectOfType<SystemInfo>().ShowAd();
	}

	public void LoadMenu(){
		Application.LoadLevel("Main");
	}

	public void InitGameBoss(){
		sellItems = new List<ItemSell>();
		npcs = new List<NPC>();
		enemies.Clear();
		level++;
		if(level > 1){
			FindObjectOfType<Player>().LevelUp();
		}
		boardScript.SetupSceneBoss(level);
	}

	public void InitGameTutorial(){
		level++;
		sellItems = new List<ItemSell>();
		npcs = new List<NPC>();
		//limpa as entidades do login anterior
		enemies.Clear();

		if(level > 1){
			FindObjectOfType<Player>().LevelUp();
		}
		
		boardScript.SetupSceneTutorial(level);
	}

	public void AddItemSell(ItemSell i){
		sellItems.Add(i);
	}

	public void AddNPC(NPC i){
		npcs.Add(i);
	}
	
	private void HideLevelImage(){
	}

	public void GameOver(){
		Application.LoadLevel("Tutorial");
	}

	void Update(){
		// Returns while it is still the player's turn or anything is still in motion, so the enemy
		// phase starts only once everything is idle.
		if(playersTurn || movingEnemies > 0 || enemiesMoving || FindObjectOfType<Player>().moving || (GameObject.FindGameObjectWithTag("Projectile") != null && GameObject.FindGameObjectWithTag("Projectile").GetComponent<Bullet>().isFlying)  || (GameObject.FindGameObjectWithTag("EnemyProjectile") != null && GameObject.FindGameObjectWithTag("EnemyProjectile").GetComponent<Bullet>().isFlying) )
			return;

		// With the BrokenHourglass and a successful GetChances(10), the enemy phase is skipped and
		// the player moves again.
		if(FindObjectOfType<Player>().HasMiscItem(MiscItems.BrokenHourglass) && FindObjectOfType<Player>().GetChances(10)){
			FindObjectOfType<Player>().MiscItemSmoothSize(MiscItems.BrokenHourglass);
			FindObjectOfType<Player>().BeginTurn();
			playersTurn = true;
			return;
		}
			
		// Shadows are recomputed before the enemies act.
		boardScript.ComputeShadows();
		StartCoroutine(MoveEnemies());
	}

	public void AddEnemyToList(Enemy script){
		//Adiciona o inimigo na lista, porque quando ele morre eu o retiro
		enemies.Add(script);
	}

	public void RemoveEnemyFromList(Enemy script){
		enemies.Remove(script);
	}

	public void AddTrapToList(Trap script){
		traps.Add(script);
	}

	public void RemoveTrapFromList(Trap script){
		traps.Remove(script);
	}

	public void AddFireToList(Fire script){
		fires.Add(script);
	}

	public void RemoveFireFromList(Fire script){
		fires.Remove(script);
	}

	public void SizeAnim(GameObject target){
	}

	public void SizeObject(GameObject t){
		StartCoroutine(SizeCR(t));
	}

	protected IEnumerator SizeCR(GameObject t){
		int cont = 0;
		while(cont < 10)
		{
			cont++;
			// The goal is recomputed from the current scale on every frame, so each step is just
			// up to 10*deltaTime; at 60 fps that is about 0.17 per frame for 10 grow frames,
			// followed by 10 shrink frames.
			Vector3 newSize = Vector3.MoveTowards(t.transform.localScale, t.transform.localScale * 3, 10 * Time.deltaTime);
			t.transform.localScale = newSize;
			yield return null;
		}
		while(cont < 20)
		{
			cont++;
			Vector3 newSize = Vector3.MoveTowards(t.transform.localScale, t.transform.localScale / 3, 10 * Time.deltaTime);
			t.transform.localScale = newSize;
			yield return null;
		}
	}

	public void AddMoveBloc(Vector3 pos){
		// The list is created on first use.
		if(moveBlockList == null)
			moveBlockList = new List<GameObject>();
		var g = Instantiate(moveBlock, pos, Quaternion.identity) as GameObject;
		moveBlockList.Add(g);
	}

	public List<GameObject> moveBlockList;
	public List<GameObject> potions;
	public bool isMiscOpen;
	public bool isPlaying;
	public GameObject fire;

	public int enemiesLeft = 0;
	public int[][] enemyMoveMap;

	//Desculpa a gambiarra mas por enquanto é a única opção, fazer espera ele ter acertado o player pra recolocar em movimento
	public int movingEnemies;
	public int iterations;
	IEnumerator MoveEnemies(){
		// Clears the move markers left from the previous round before the enemies act.
		if(moveBlockList.Count > 0){
			foreach(var m in moveBlockList)
				Destroy(m);
		}
		moveBlockList = new List<GameObject>();
		instance.iterations = 0;
		enemiesMoving = true;

		// A copy, since an enemy the poison kills leaves the list.
		foreach (Enemy e in enemies.ToArray()) {
			if(e.sawPlayer){
				e.MoveEnemy();
			}
		}
		//Move dos fogos
		for (int i = 0; i < fires.Count; i++) {
			fires[i].MoveFire();
		}
		//Move das armadilhas
		for (int i = 0; i < traps.Count; i++) {
			traps[i].UpdateTrap();
		}

		// Pathfinder receives the enemy list after this round's moves.
		Pathfinder.SetMapEnemies(enemies);
		// One frame passes before the wait on movingEnemies begins.
		yield return null;
		//Espera ser mover até liberar o player mover, el está usando o loop para manter a lógica do script ativa
		while(movingEnemies > 0)
			yield return null;

		//Quando ter terminado libera o player
		playersTurn = true;
		FindObjectOfType<Player>().BeginTurn();

		//remove as chances do archer
		if(moveBlockList.Count > 0){
			foreach(var m in moveBlockList)
				Destroy(m);
		}
		moveBlockList = new List<GameObject>();

		// Cleared last, so Update cannot start another enemy phase during the cleanup.
		enemiesMoving = false;
	}
}
