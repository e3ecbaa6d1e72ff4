/*
 * Runs the player in a turn-based grid game. SetRange places clickable markers around the player
 * for the current tool (boots for moving, a melee weapon, or the bow), and ClickOnSelect or the
 * WASD keys turn a click on a marker into a move, attack or item use that ends with EndTurn
 * handing the turn to the game manager. Health, shield, lamp fuel and gold are fields on this
 * class and are copied to the HUD bars and texts after each change, while many effects check
 * carried misc items through HasMiscItem. Start builds the HUD and runs an intro
 * (InitializeSystem, FillShield, ScanMap) that fades the HUD in; isInitializing blocks input until
 * the intro ends or StopAnimations skips it. Pickups arrive through trigger contacts, usually as a
 * floating image whose callback applies the amount, and CheckIfGameOver either spends an Ankh or
 * opens the score window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Player : MovingObject {

    /// <summary>
    /// foodText shows lamp fuel, not the food field, as "x" plus the amount. goldText shows gold
    /// the same way, cooldownText the active item's cooldown and killText the weapon's kill text.
    /// HPText and shieldText are cleared and only serve as anchors and parents for the heart and
    /// shield bars built in Start.
    /// </summary>
    public Text foodText;
    public Text HPText;
    public Text shieldText;
    public Text killText;
    public Text goldText;
    public Text cooldownText;
    /// <summary>
    /// Hint object that the Tutorial2 "Hit2" step turns on and NextLevel turns off again.
    /// </summary>
    public GameObject arrowShield;
    /// <summary>
    /// Placed on the board under the player after each step while ExplosiveGold is held and gold is
    /// above zero; each placement costs one gold.
    /// </summary>
    public GameObject goldLess;
    public int wallDamage = 1;
    public int pointsPerFood = 10;
    public int pointsPerSoda = 20;
    /// <summary>
    /// Health and shield change in halves. Hits, heals and the shield regained after each move use
    /// 0.5 steps, and Heal, OnHit and AddShield choose a whole or half falling sprite from the
    /// fractional part.
    /// </summary>
    public float hpMax;
    public float hp;
    public float shieldMax;
    public float shield;
    public float restartLevelDelay = 1f;
    /// <summary>
    /// Arrows for the bow. Shoot spends one, and Bullet and Projectile pickups add them back.
    /// SwapAction skips the bow slot while this is 0 or less.
    /// </summary>
    public int bullets = 1;

    /// <summary>
    /// Pulse coroutine currently running on a HUD element for a tutorial step, kept so
    /// StopCoroutine can end it. It stays null until a tutorial step starts one.
    /// </summary>
    public System.Collections.IEnumerator tutorialRoutine;

    /// <summary>
    /// Misc item the Sapling copies: HasMiscItem counts it as held while a Sapling is carried, and
    /// OnFinishMoving rolls a new one after every finished move.
    /// </summary>
    public MiscItems saplingEffect;

    /// <summary>
    /// Melee kills in a row. Any move, interaction or melee hit that leaves the enemy alive resets
    /// it, and the Combo item adds 0.5 damage per count in GetDamage.
    /// </summary>
    private int combo = 0;
    public int gold = 0;
    /// <summary>
    /// Copied from the game manager in Start and written back in OnDisable. CheckIfGameOver treats
    /// 0 or less as death, and no code in this class changes it.
    /// </summary>
    private int food;
    /// <summary>
    /// Multiplier for every intro delay and fade length. Each wait reads it again, so when Fire1 in
    /// Update lowers it to 0.5 and then 0.2, intro coroutines that are already running speed up.
    /// </summary>
    public float setupTime;
    /// <summary>
    /// Fuel count shown on the HUD. Most actions take 1 through LoseFuel, RemoveFuel keeps it at 0
    /// or above, and Ankh revives set it directly.
    /// </summary>
    public int lampFuel = 100;
    public int lampRangePerFuel = 10;
    public Sprite tutorialSprite;
    public Sprite achievementSprite;
    /// <summary>
    /// Current tool: 0 moves with the boots, 1 uses the melee weapon, 2 uses the bow (GetWeapon
    /// returns bow for any value above 1). SwapAction cycles it, and Shoot sets it back to 1 after
    /// each shot.
    /// </summary>
    private int tool = 0;
    /// <summary>
    /// While true, ClickOnSelect ignores all clicks. It is set at start, during a level exit and
    /// after death, and it is cleared by the end of FillShield, StopAnimations, StopInitialize and
    /// NextLevel.
    /// </summary>
    private bool isInitializing = true;
    // Every object the intro scan makes, so skipping the intro can remove them.
    private List<GameObject> scanObjects = new List<GameObject>();
    private int goldCollected = 0;
    public int enemiesKilled = 0;
    /// <summary>
    /// Game seconds counted up in Update. They stop while Time.timeScale is 0, and the score window
    /// uses them as the elapsed time.
    /// </summary>
    private float timeElap = 0;
    /// <summary>
    /// Seconds between fuel drains in timed mode. LevelUp multiplies it by 0.75, so the first three
    /// levels drain every 1, 0.75 and 0.5625 s.
    /// </summary>
    private float newGameModeSecs = 1;
    /// <summary>
    /// Set by a shot or a melee hit. BeginTurn clears it and calls EnemyAround, which switches back
    /// to moving when no visible enemy is left on a marker.
    /// </summary>
    private bool attacked = false;

    public int minRange;
    public int maxRange;
    private Animator animator;

    /// <summary>
    /// Turns left on the potion effects. Poison costs 0.5 HP at each BeginTurn, the damage buff and
    /// debuff are used up one per GetDamage call, and the block counters are used up when a
    /// counter-attack hits. Each setter below replaces the count and does not add to it.
    /// </summary>
    public int poison = 0;
    public int buffDmgTurns = 0;
    public int debuffDmgTurns = 0;
    public int blockTurns = 0;
    public int blockDebuffTurns = 0;


    public AudioClip moveSound1;
    public AudioClip moveSound2;
    public AudioClip eatSound;
    public AudioClip pickupSound;
    public AudioClip pickupCoinSound;
    public AudioClip hitSound;
    public AudioClip shootSound;
    public AudioClip teleportSound;
    public AudioClip gameOverSound;
    public AudioClip explosionSound;
    public AudioClip hitPlayerSound;

    public GameObject windowInfo;
    public GameObject windowInfoLittle;
    public GameObject windowPause;
    public GameObject windowPauseConfirmation;
	public GameObject windowScore;

    public GameObject weapon;
    public GameObject bow;
    public Image UIWeapon;
    public Image UIArmor;
    public GameObject boots;
    [HideInInspector]
    public List<GameObject> UIMisc;
    public GameObject UIMiscBase;
    public List<MiscItems> items;
    public Image UIActive;
    public GameObject activeItem;
    /// <summary>
    /// Floating label made in Start and parented to the Canvas. UpdateMoveText keeps it just above
    /// the player on screen.
    /// </summary>
    private GameObject moveText;
    public GameObject UIMoveText;
    public bool oldState;
    /// <summary>
    /// Set when the player steps onto a Floor tile already marked by GroundTime. While set, a
    /// one-cell move costs no fuel.
    /// </summary>
    public bool stepFree;
    /// <summary>
    /// True while the inventory bag is open. Misc icons are then spread in a row at their slots;
    /// otherwise they sit stacked on the UIArmor icon.
    /// </summary>
    public bool pauseOpen;
    /// <summary>
    /// Fuel at Start, kept because the intro's FillFuel first sets lampFuel to 0 and then counts
    /// back up to this value; StopAnimations restores it at once.
    /// </summary>
    private int lampFuelHold;
    public GameObject selectObj;
    public GameObject bullet;
    public GameObject mark;
    /// <summary>
    /// Name of the last tutorial step. SetTutorialTrigger ignores a repeat of it, Update reacts to
    /// "Hit" and "Dead", and LoadMainDie writes "Dead" here directly.
    /// </summary>
    [HideInInspector]
    public string tutorialTrigger;

    /// <summary>
    /// Matched against "Tutorial1" through "Tutorial6" to run tutorial steps; any other name runs
    /// the normal game.
    /// </summary>
    public string levelName;

    /// <summary>
    /// Clickable markers made by SetRange or SetRange(ActiveItems). Cells that were rejected stay
    /// null, and each rebuild destroys the old markers first.
    /// </summary>
    public GameObject[] weaponRange;
    /// <summary>
    /// Permanent damage bonus that GetDamage adds to the weapon's damage; only the Ankh revives
    /// raise it.
    /// </summary>
    private float extraDamage;
    public float extraLuck;
    /// <summary>
    /// Timed mode. RemoveFuelOverTime drains fuel on a clock, and LoseFuel then stops charging fuel
    /// for actions.
    /// </summary>
    private bool newGameMode;
    /// <summary>
    /// Turns left of stealth and invincibility. EndTurn counts both down and restores the white
    /// sprite once both are 0; GetDamage adds 1 damage while invincible.
    /// </summary>
    [HideInInspector]
    public int stealth;
    [HideInInspector]
    public int invincible;

    /// <summary>
    /// Called after each melee kill, which grows the Combo bonus by 0.5 damage.
    /// </summary>
    public void AddCombo()
    {
        this.combo++;
    }

    /// <summary>
    /// Reports the streak to SystemInfo before clearing it, so the streak is counted when it ends
    /// and not when it grows.
    /// </summary>
    public void ResetCombo()
    {
        FindObjectOfType<SystemInfo>().CompleteCombo(combo);
        this.combo = 0;
    }

	/// <summary>
	/// Opens the end-of-run window, sets a localized title, resets every label, saves the best
	/// score and then animates three count-ups, one label step every 0.05 s. Being a coroutine, it
	/// keeps running frame by frame after CheckIfGameOver starts it.
	/// </summary>
	public IEnumerator SetWindowScore(bool isWin = false)
	{
		// The manager's level is 0-based, so the first level reports floor 1.
		int floor = GameManager.instance.level + 1;
		int enemies = enemiesKilled;
		windowScore.SetActive (true);
		if (!isWin) {
			windowScore.transform.FindChild ("WindowInfoName").GetComponent<Text> ().text = FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "You died." : "Você morreu.";
		} else {
			windowScore.transform.FindChild ("WindowInfoName").GetComponent<Text> ().text = FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "You win." : "Você venceu.";
		}
		windowScore.transform.FindChild ("EnemyText").GetComponent<Text> ().text = "Enemies killed: 0";
		windowScore.transform.FindChild ("TimeText").GetComponent<Text> ().text = "Time elapsed: 00:00";
		windowScore.transform.FindChild ("FloorText").GetComponent<Text> ().text = "Floor reached: 0";
		windowScore.transform.FindChild ("ScoreText").GetComponent<Text> ().text = "Score: 0";

        // The stored score is kills*100 divided by seconds, times floor, truncated. For example,
        // 10 kills in 200 s on floor 3 gives 1000/200*3 = 15. It is saved before the count-up, so
        // a scene loaded meanwhile keeps it.
        int topScore = (int)(enemies * 100 / timeElap * floor);
        // GetInt returns 0 for a missing key, so the first run with any positive score saves it.
        if (topScore > PlayerPrefs.GetInt("TopScore"))
        {
            PlayerPrefs.SetInt("TopScore", topScore);
        }

		// Counts 0 through the kill count inclusive, so 10 kills gives 11 steps ending at "Score:
		// 1000".
		for (int i = 0; i <= enemies; i++) 
		{
			windowScore.transform.FindChild ("EnemyText").GetComponent<Text> ().text = "Enemies killed: " + i;
			windowScore.transform.FindChild ("ScoreText").GetComponent<Text> ().text = "Score: " + i * 100;
			yield return new WaitForSeconds (0.05f);
		}
        // One step per whole second elapsed. The label is minutes:seconds without zero padding (i
        // = 65 shows "1:5"), and the score shown at each step is kills*100 times the minutes so
        // far (10 kills at i = 120 shows 2000).
        for (int i = 1; i < timeElap; i++)
        {
            windowScore.transform.FindChild("TimeText").GetComponent<Text>().text = "Time elapsed: " + i / 60 + ":" + i % 60;
            windowScore.transform.FindChild("ScoreText").GetComponent<Text>().text = "Score: " + (enemies * 100 * (i / 60f)).ToString("0");
            yield return new WaitForSeconds(0.05f);
        }
		// Steps i from 0 to floor - 1, showing kills*100/seconds*i at each step. With 10 kills,
		// 200 s and floor 3, it shows 0, 5 and then 10.
		for (int i = 0; i < floor; i++) {
			windowScore.transform.FindChild ("FloorText").GetComponent<Text> ().text = "Floor reached: " + i;
			windowScore.transform.FindChild ("ScoreText").GetComponent<Text> ().text = "Score: " + (enemies * 100 / timeElap * i).ToString("0");
			yield return new WaitForSeconds (0.05f);
		}
    }

    /// <summary>
    /// Only Portuguese rewrites the pause and confirmation labels; for any other language the
    /// labels already in the scene stay.
    /// </summary>
    public void SetWindowTexts()
    {
        if (FindObjectOfType<SystemInfo>() != null && FindObjectOfType<SystemInfo>().lang == SystemLanguage.Portuguese)
        {
            windowPause.transform.FindChild("WindowInfoName").GetComponent<Text>().text = "Jogo Pausado";
            windowPause.transform.FindChild("WindowInfoImage").transform.FindChild("WindowInfoText").GetComponent<Text>().text = "Continuar";
            windowPause.transform.FindChild("WindowInfoImage 1").transform.FindChild("WindowInfoText").GetComponent<Text>().text = "Sair";

            windowPauseConfirmation.transform.FindChild("WindowInfoName").GetComponent<Text>().text = "Tem certeza?";
            windowPauseConfirmation.transform.FindChild("WindowInfoName 1").GetComponent<Text>().text = "Você perdera todo seu progresso atual ao sair do jogo. (Função futura)";
            windowPauseConfirmation.transform.FindChild("WindowInfoImage").transform.FindChild("WindowInfoText").GetComponent<Text>().text = "Não";
            windowPauseConfirmation.transform.FindChild("WindowInfoImage 1").transform.FindChild("WindowInfoText").GetComponent<Text>().text = "Sim";
        }
    }

    /// <summary>
    /// Fills the item window from gm: the icon comes from its UI Image if it has one, otherwise
    /// from its SpriteRenderer. Name, description and rarity come from ItemSelectDescription and
    /// ItemSell, so gm needs both. Setting sibling index 100 moves the window to the end of its
    /// parent's children so it draws above them.
    /// </summary>
    public void OpenWindowInfo(GameObject gm)
    {
        windowInfo.SetActive(true);
        if (gm.GetComponent<Image>() != null)
        {
            windowInfo.transform.FindChild("WindowInfoImage").GetComponent<Image>().sprite = gm.GetComponent<Image>().sprite;
            windowInfo.transform.FindChild("WindowInfoImage").GetComponent<Image>().color = gm.GetComponent<Image>().color;
        }
        else
        {
            windowInfo.transform.FindChild("WindowInfoImage").GetComponent<Image>().sprite = gm.GetComponent<SpriteRenderer>().sprite;
            windowInfo.transform.FindChild("WindowInfoImage").GetComponent<Image>().color = gm.GetComponent<SpriteRenderer>().color;
        }
        windowInfo.transform.FindChild("WindowInfoText").GetComponent<Text>().text = gm.GetComponent<ItemSelectDescription>().GetDescription();
        windowInfo.transform.FindChild("WindowInfoName").GetComponent<Text>().text = gm.GetComponent<ItemSelectDescription>().GetName();
        windowInfo.transform.FindChild("WindowInfoType").GetComponent<Text>().text = gm.GetComponent<ItemSell>().GetRarityString();
        windowInfo.transform.FindChild("WindowInfoType").GetComponent<Text>().color = gm.GetComponent<ItemSell>().GetRarityColor();
        windowInfo.transform.SetSiblingIndex(100);
    }

    public void CloseWindowInfo()
    {
        windowInfo.SetActive(false);
    }

    /// <summary>
    /// Toggles pause. It is ignored while the quit confirmation is open, so that dialog cannot be
    /// left under an unpaused game. A timeScale of 0 freezes WaitForSeconds and every
    /// deltaTime-driven movement here.
    /// </summary>
    public void OpenWindowPause()
    {
        if (windowPauseConfirmation.activeSelf)
        {
            return;
        }
        windowPause.SetActive(!windowPause.activeSelf);
        if (windowPause.activeSelf)
        {
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = 1f;
        }
    }

    public void OpenWindowPauseConfirmation()
    {
        windowPauseConfirmation.SetActive(true);
    }

    public void CloseWindowPauseConfirmation()
    {
        windowPauseConfirmation.SetActive(false);
    }

    /// <summary>
    /// timeScale is global and survives a scene load, so it is restored before Main loads;
    /// otherwise the menu would start frozen if the pause window was open.
    /// </summary>
    public void LoadMain()
    {
        windowPause.SetActive(false);
        Time.timeScale = 1f;
        Application.LoadLevel("Main");
    }

    /// <summary>
    /// The tutorial popup and the achievement popup share windowInfoLittle; whichever opens last
    /// overwrites the other's icon, text and title.
    /// </summary>
    public void OpenWindowInfoTutorial(string txt)
    {
        windowInfoLittle.SetActive(true);
        windowInfoLittle.transform.FindChild("WindowInfoImage").GetComponent<Image>().sprite = tutorialSprite;
        windowInfoLittle.transform.FindChild("WindowInfoText").GetComponent<Text>().text = txt;
        windowInfoLittle.transform.FindChild("WindowInfoName").GetComponent<Text>().text = "Tutorial";
        windowInfoLittle.transform.FindChild("WindowInfoName").GetComponent<Text>().color = Color.yellow;
        windowInfoLittle.transform.SetSiblingIndex(100);
    }

    public void CloseWindowInfoLittle()
    {
        windowInfoLittle.SetActive(false);
    }

    public void OpenWindowInfoQuest(Quest q)
    {
        windowInfoLittle.SetActive(true);
        windowInfoLittle.transform.FindChild("WindowInfoImage").GetComponent<Image>().sprite = achievementSprite;
        windowInfoLittle.transform.FindChild("WindowInfoText").GetComponent<Text>().text = "    " + q.GetName() + "\n" + q.GetDescription();
        windowInfoLittle.transform.FindChild("WindowInfoName").GetComponent<Text>().text = "Achievement Complete";
        windowInfoLittle.transform.FindChild("WindowInfoName").GetComponent<Text>().color = new Color32(255, 0, 255, 255);
        windowInfoLittle.transform.SetSiblingIndex(100);
    }

    /// <summary>
    /// Both melee and bow count as using a weapon. Setting true always selects the melee weapon
    /// (1), never the bow.
    /// </summary>
    private bool usingGun
    {
        get
        {
            return tool > 0;
        }
        set {
            if (value)
            {
                tool = 1;
            }
            else
            {
                tool = 0;
            }
        }
    }

    public void SetMiscText(string t)
    {
        GameManager.instance.SetMiscText(t);
    }

    public void ClearMiscText()
    {
        GameManager.instance.ClearMiscText();
    }

	/// <summary>
	/// The intro script. It writes a status line, adds dots over timed waits, fades in the heart
	/// and shield icons one by one, starts the fuel and gold fades and FillFuel, then raises hp and
	/// shield one point at a time with animation. When it finishes it clears isInitializing and
	/// sends the "Load" tutorial step. Every wait is multiplied by setupTime.
	/// </summary>
	public IEnumerator FillShield()
	{
		SetMiscText ((FindObjectOfType<SystemInfo>() == null || FindObjectOfType<SystemInfo>().lang == SystemLanguage.English) ? "System Initializing" : "Inicializando sistema");
		yield return new WaitForSeconds(0.4f*setupTime);
		// The status text object is looked up by name on each call, and the dot is appended to
		// whatever SetMiscText last wrote there.
		GameObject.Find("DescricaoMisc").GetComponent<Text>().text+=".";
		yield return new WaitForSeconds(0.4f*setupTime);
		GameObject.Find("DescricaoMisc").GetComponent<Text>().text+=".";
		yield return new WaitForSeconds(0.4f*setupTime);
		GameObject.Find("DescricaoMisc").GetComponent<Text>().text+=".";
		yield return new WaitForSeconds(0.6f*setupTime);
		SetMiscText ((FindObjectOfType<SystemInfo>() == null || FindObjectOfType<SystemInfo>().lang == SystemLanguage.English) ? "Scanning map" : "Escaneando mapa");
		yield return new WaitForSeconds(0.3f*setupTime);
		GameObject.Find("DescricaoMisc").GetComponent<Text>().text+=".";
		yield return new WaitForSeconds(0.3f*setupTime);
		GameObject.Find("DescricaoMisc").GetComponent<Text>().text+=".";
		yield return new WaitForSeconds(0.3f*setupTime);
		GameObject.Find("DescricaoMisc").GetComponent<Text>().text+=".";
		yield return new WaitForSeconds(0.3f*setupTime);
		SetMiscText ((FindObjectOfType<SystemInfo>() == null || FindObjectOfType<SystemInfo>().lang == SystemLanguage.English) ? "Initializing health component" : "Inicializando componente de vida");
		foreach(GameObject g in GetComponent<HealthBar>().hearts)
		{
			StartCoroutine(FadeInObject(g, 1f));
			GameObject.Find("DescricaoMisc").GetComponent<Text>().text+=".";
			yield return new WaitForSeconds(0.3f*setupTime);
		}
		// FadeLeft runs alongside the shield-bar loop that follows, fading in the left-hand HUD
		// icons on its own timer.
		StartCoroutine(FadeLeft());
		SetMiscText ((FindObjectOfType<SystemInfo>() == null || FindObjectOfType<SystemInfo>().lang == SystemLanguage.English) ? "Initializing defense component" : "Inicializando componente de defesa");
		foreach(GameObject g in GetComponent<ShieldBar>().hearts)
		{
			StartCoroutine(FadeInObject(g, 1f));
			GameObject.Find("DescricaoMisc").GetComponent<Text>().text+=".";
			yield return new WaitForSeconds(0.3f*setupTime);
		}
		SetMiscText ((FindObjectOfType<SystemInfo>() == null || FindObjectOfType<SystemInfo>().lang == SystemLanguage.English) ? "Calculating fuel" : "Calculando combustivel");
		StartCoroutine(FadeInObject(GameObject.Find("FuelImage"), 1f));
		StartCoroutine(FadeInObject(foodText.gameObject, 1f));
		StartCoroutine(FillFuel(lampFuelHold));
		yield return new WaitForSeconds(0.5f*setupTime);
		StartCoroutine(FadeInObject(GameObject.Find("GoldImage"), 1f));
		StartCoroutine(FadeInObject(goldText.gameObject, 1f));
		yield return new WaitForSeconds(0.5f*setupTime);
		SetMiscText ((FindObjectOfType<SystemInfo>() == null || FindObjectOfType<SystemInfo>().lang == SystemLanguage.English) ? "Calculating health" : "Calculando vida");
		// Heal stops at hpMax, so the loop ends when hp reaches it. With hpMax 4 each step waits
		// 1.2/3 = 0.4 times setupTime.
		while(hp < hpMax)
		{
			Heal(1, false);
			yield return new WaitForSeconds(1.2f/(hpMax-1)*setupTime);
			GameObject.Find("DescricaoMisc").GetComponent<Text>().text+=".";
		}
		SetMiscText ((FindObjectOfType<SystemInfo>() == null || FindObjectOfType<SystemInfo>().lang == SystemLanguage.English) ? "Calculating shield" : "Calculando escudo");
		// Same pattern for the shield: one point per step, with AddShield clamping at shieldMax so
		// the loop ends.
		while(shield < shieldMax)
		{
			AddShield(1f, false);
			yield return new WaitForSeconds(1.2f/(shieldMax-1)*setupTime);
			GameObject.Find("DescricaoMisc").GetComponent<Text>().text+=".";
		}
		yield return new WaitForSeconds(0.5f*setupTime);
		SetMiscText ((FindObjectOfType<SystemInfo>() == null || FindObjectOfType<SystemInfo>().lang == SystemLanguage.English) ? "Initialization complete" : "Inicializacao concluida.");
		isInitializing = false;
		SetTutorialTrigger ("Load");
		GameManager.instance.movingEnemies = 0;
        yield return new WaitForSeconds(1.5f * setupTime);
        yield return null;
    }

    /// <summary>
    /// Writes the banner text and slides the "StageBoss" banner across the screen once.
    /// </summary>
    public void MoveIntro(string txt = "Stage Boss") {
        GameObject.Find("StageBoss").GetComponentInChildren<Text>().text = txt;
        StartCoroutine(SmoothMovementStg());
    }

    /// <summary>
    /// Places the banner at "End2", moves it at 2500 units per second toward "End" until its
    /// squared distance is 10 or less (about 3.2 units), holds for 2 s, then moves it toward
    /// "Start" the same way. It is not snapped exactly onto either point.
    /// </summary>
    protected IEnumerator SmoothMovementStg()
    {
        GameObject g = GameObject.Find("StageBoss");
        Vector3 end = GameObject.Find("End").transform.position;
        g.transform.position = GameObject.Find("End2").transform.position;
        float sqrRemainingDistance = (g.transform.position - end).sqrMagnitude;
        while (sqrRemainingDistance > 10)
        {

            g.transform.position = Vector3.MoveTowards(g.transform.position, end, 2500 * Time.deltaTime);
            sqrRemainingDistance = (g.transform.position - end).sqrMagnitude;
            yield return null;
        }
        end = GameObject.Find("Start").transform.position;
        sqrRemainingDistance = (g.transform.position - end).sqrMagnitude;
        yield return new WaitForSeconds(2f);
        while (sqrRemainingDistance > 10)
        {

            g.transform.position = Vector3.MoveTowards(g.transform.position, end, 2500 * Time.deltaTime);
            sqrRemainingDistance = (g.transform.position - end).sqrMagnitude;
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Refills health one point at a time, waiting 2.4/hpMax times setupTime between points; with
    /// hpMax 6 and setupTime 1 each wait is 0.4 s.
    /// </summary>
    public IEnumerator FillHP()
    {
        while (hp < hpMax)
        {
            Heal(1, false);
            yield return new WaitForSeconds(1.2f / hpMax * 2f * setupTime);
        }
        yield return null;
    }

    /// <summary>
    /// Like the four setters below, it replaces the turn count instead of adding to it and shows
    /// the matching icon on the DebuffBar.
    /// </summary>
    public void Poison(int turns)
    {
        poison = turns;
        GetComponent<DebuffBar>().AddDebuff(PotionEffect.Poison, turns);
    }

    public void BuffDmg(int turns)
    {
        buffDmgTurns = turns;
        GetComponent<DebuffBar>().AddDebuff(PotionEffect.IncreaseDmg, turns);
    }

    public void DebuffDmg(int turns)
    {
        debuffDmgTurns = turns;
        GetComponent<DebuffBar>().AddDebuff(PotionEffect.DecreaseDmg, turns);
    }

    public void Block(int turns)
    {
        blockTurns = turns;
        GetComponent<DebuffBar>().AddDebuff(PotionEffect.IncreaseBlock, turns);
    }

    public void DecreaseBlock(int turns)
    {
        blockDebuffTurns = turns;
        GetComponent<DebuffBar>().AddDebuff(PotionEffect.DecreaseBlock, turns);
    }

    /// <summary>
    /// Intro radar sweep in four phases. First it builds shadow tiles on square rings 1 to 5 around
    /// the player; then a random 0 or 1 chooses to clear them ring by ring or one random tile per
    /// frame. Next it flashes red markers on the same rings with a blue marker where
    /// AttemptClickAny finds something, and finally it fades in the first four range markers. All
    /// spawned objects also go to scanObjects so StopAnimations can remove them.
    /// </summary>
    public IEnumerator ScanMap()
    {
        List<GameObject> lista = new List<GameObject>();
        int cont = 0;
        int inicializacao = Random.Range(0, 2);
        while (cont < 5)
        {
            cont++;
            // Each ring r covers offsets -r to r along its bottom, top, left and right edges, so
            // corners are made twice: ring 1 makes 12 tiles, and the five rings make 140 in all.
            for (int i = -cont; i <= cont; i++)
            {
                GameObject obj = Instantiate(GameManager.instance.boardScript.shadowObject, transform.position + new Vector3(i, -cont), Quaternion.identity) as GameObject;
                scanObjects.Add(obj);
                lista.Add(obj);
                obj = Instantiate(GameManager.instance.boardScript.shadowObject, transform.position + new Vector3(i, cont), Quaternion.identity) as GameObject;
                scanObjects.Add(obj);
                lista.Add(obj);
                obj = Instantiate(GameManager.instance.boardScript.shadowObject, transform.position + new Vector3(-cont, i), Quaternion.identity) as GameObject;
                scanObjects.Add(obj);
                lista.Add(obj);
                obj = Instantiate(GameManager.instance.boardScript.shadowObject, transform.position + new Vector3(cont, i), Quaternion.identity) as GameObject;
                scanObjects.Add(obj);
                lista.Add(obj);
            }
        }
        cont = 0;
        // Ring-by-ring clearing: every 0.4 s of setupTime one ring fades out and is only
        // deactivated, and the Destroy loop at the end removes those tiles.
        if (inicializacao == 0)
        {
            while (cont < 5)
            {
                cont++;
                for (int i = -cont; i <= cont; i++)
                {
                    foreach (GameObject g in lista)
                    {
                        // Tile positions are the player position plus whole offsets, so the
                        // difference matches the loop's whole numbers exactly.
                        Vector3 pos = g.transform.position - transform.position;
                        if ((pos.x == i && pos.y == -cont) || (pos.x == i && pos.y == cont) || (pos.x == -cont && pos.y == i) || (pos.x == cont && pos.y == i))
                        {
                            StartCoroutine(FadeOutObject(g, false));
                        }
                    }
                }
                yield return new WaitForSeconds(0.4f * setupTime);
            }
        }
        else
        {
            // Random clearing: one tile per frame fades out and destroys itself, and it is taken
            // out of lista so the final Destroy loop has nothing left to do.
            while (lista.Count > 0)
            {
                int i = Random.Range(0, lista.Count);
                StartCoroutine(FadeOutObject(lista[i]));
                lista.RemoveAt(i);
                yield return null;
            }
        }
        cont = 0;
        while (cont < 5)
        {
            cont++;
            for (int i = -cont; i <= cont; i++)
            {
                GameObject obj = Instantiate(selectObj, transform.position + new Vector3(i, -cont), Quaternion.identity) as GameObject;
                scanObjects.Add(obj);
                obj.GetComponent<SpriteRenderer>().color = Color.red;
                StartCoroutine(FadeOutObject(obj));
                // A second, blue marker is added on top of the red one for any offset where
                // AttemptClickAny returns an object.
                if (AttemptClickAny(new Vector3(i, -cont)) != null)
                {
                    obj = Instantiate(selectObj, transform.position + new Vector3(i, -cont), Quaternion.identity) as GameObject;
                    scanObjects.Add(obj);
                    obj.GetComponent<SpriteRenderer>().color = Color.blue;
                    StartCoroutine(FadeOutObject(obj));
                }
                obj = Instantiate(selectObj, transform.position + new Vector3(i, cont), Quaternion.identity) as GameObject;
                scanObjects.Add(obj);
                obj.GetComponent<SpriteRenderer>().color = Color.red;
                StartCoroutine(FadeOutObject(obj));
                if (AttemptClickAny(new Vector3(i, cont)) != null)
                {
                    obj = Instantiate(selectObj, transform.position + new Vector3(i, cont), Quaternion.identity) as GameObject;
                    scanObjects.Add(obj);
                    obj.GetComponent<SpriteRenderer>().color = Color.blue;
                    StartCoroutine(FadeOutObject(obj));
                }
                obj = Instantiate(selectObj, transform.position + new Vector3(-cont, i), Quaternion.identity) as GameObject;
                scanObjects.Add(obj);
                obj.GetComponent<SpriteRenderer>().color = Color.red;
                StartCoroutine(FadeOutObject(obj));
                if (AttemptClickAny(new Vector3(-cont, i)) != null)
                {
                    obj = Instantiate(selectObj, transform.position + new Vector3(-cont, i), Quaternion.identity) as GameObject;
                    scanObjects.Add(obj);
                    obj.GetComponent<SpriteRenderer>().color = Color.blue;
                    StartCoroutine(FadeOutObject(obj));
                }
                obj = Instantiate(selectObj, transform.position + new Vector3(cont, i), Quaternion.identity) as GameObject;
                scanObjects.Add(obj);
                obj.GetComponent<SpriteRenderer>().color = Color.red;
                StartCoroutine(FadeOutObject(obj));
                if (AttemptClickAny(new Vector3(cont, i)) != null)
                {
                    obj = Instantiate(selectObj, transform.position + new Vector3(cont, i), Quaternion.identity) as GameObject;
                    scanObjects.Add(obj);
                    obj.GetComponent<SpriteRenderer>().color = Color.blue;
                    StartCoroutine(FadeOutObject(obj));
                }
            }
            yield return new WaitForSeconds(0.4f * setupTime);
        }
        cont = 0;
        // Fades in the first four range markers one at a time, skipping the slots a wall left
        // empty. This assumes weaponRange holds at least four entries when the scan reaches here.
        while (cont < 4)
        {
            if (weaponRange[cont] != null)
                StartCoroutine(FadeInObject(weaponRange[cont]));
            cont++;
            yield return new WaitForSeconds(0.6f * setupTime);
        }
        for (int i = 0; i < lista.Count; i++)
        {
            Destroy(lista[i]);
        }
    }

    /// <summary>
    /// Sets fuel to 0 and refills it by 1/setupTime per frame until it reaches maxFuel. AddFuel
    /// truncates to whole units, so setupTime 0.5 adds 2 a frame and 100 fuel takes 50 frames.
    /// </summary>
    public IEnumerator FillFuel(float maxFuel)
    {
        lampFuel = 0;
        while (lampFuel<maxFuel)
        {
            AddFuel(1f / setupTime);
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Fades obj from transparent to opaque over duration times setupTime, keeping its RGB. The
    /// base colour comes from its Image if present, otherwise its SpriteRenderer, otherwise white,
    /// and the same colour is written to each of SpriteRenderer, Image and Text that the object
    /// has.
    /// </summary>
    public IEnumerator FadeInObject(GameObject obj, float duration=0.1f)
    {
        duration *= setupTime;
        float currentTime = 0.0f;
        Color color = Color.white;
        if (obj.GetComponent<SpriteRenderer>() != null)
        {
            color = obj.GetComponent<SpriteRenderer>().color;
        }
        if (obj.GetComponent<Image>() != null)
        {
            color = obj.GetComponent<Image>().color;
        }
        while (currentTime < duration)
        {
            float alpha = Mathf.Lerp(0.0f, 1.0f, currentTime / duration);
            if (obj.GetComponent<SpriteRenderer>() != null)
            {
                obj.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, alpha);
            }
            if (obj.GetComponent<Image>() != null)
            {
                obj.GetComponent<Image>().color = new Color(color.r, color.g, color.b, alpha);
            }
            if (obj.GetComponent<Text>() != null)
            {
                obj.GetComponent<Text>().color = new Color(color.r, color.g, color.b, alpha);
            }
            currentTime += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Fades obj to transparent over 2 times setupTime, whatever it was given, and then destroys it
    /// or, with isDestroy false, only deactivates it. The loop breaks out if the object was
    /// destroyed elsewhere during the fade.
    /// </summary>
    public IEnumerator FadeOutObject(GameObject obj, bool isDestroy = true)
    {
        float duration = 2 * setupTime;
        float currentTime = 0.0f;
        Color color = Color.white;
        if (obj.GetComponent<SpriteRenderer>() != null)
        {
            color = obj.GetComponent<SpriteRenderer>().color;
        }
        if (obj.GetComponent<Image>() != null)
        {
            color = obj.GetComponent<Image>().color;
        }
        if (obj.GetComponent<Text>() != null)
        {
            color = obj.GetComponent<Text>().color;
        }

        while (currentTime < duration)
        {
            float alpha = Mathf.Lerp(1.0f, 0.0f, currentTime / duration);
            if(obj == null)
            {
                break;
            }
            if (obj.GetComponent<SpriteRenderer>() != null)
            {
                obj.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, alpha);
            }
            if (obj.GetComponent<Image>() != null)
            {
                obj.GetComponent<Image>().color = new Color(color.r, color.g, color.b, alpha);
            }
            currentTime += Time.deltaTime;
            yield return null;
        }

        // An object destroyed elsewhere always takes the Destroy branch, because SetActive cannot
        // be called on a destroyed object.
        if (isDestroy || obj == null )
        {
            Destroy(obj);
        }
        else
        {
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// Fades in the armor, weapon, clock and pencil icons one after another, 0.5 s of setupTime
    /// apart.
    /// </summary>
    public IEnumerator FadeLeft()
    {
        StartCoroutine(FadeInObject(UIArmor.gameObject, 1f));
        yield return new WaitForSeconds(0.5f * setupTime);
        StartCoroutine(FadeInObject(UIWeapon.gameObject, 1f));
        yield return new WaitForSeconds(0.5f * setupTime);
        StartCoroutine(FadeInObject(GameObject.Find("TimeImage"), 1f));
        yield return new WaitForSeconds(0.5f * setupTime);
        StartCoroutine(FadeInObject(GameObject.Find("UIPencil"), 1f));
        yield return null;
    }

    /// <summary>
    /// Hides all HUD pieces by setting alpha to 0, then starts the player fade-in, FillShield and
    /// ScanMap together. The three run in parallel and share only setupTime and the HUD objects.
    /// </summary>
    public IEnumerator InitializeSystem()
    {
        for(int i = 0; i < weaponRange.Length; i++)
        {
            // These Color components are 0..1 floats, so 255 is clamped to full blue; alpha 0 is
            // what hides the markers. A wall leaves its slot empty.
            if (weaponRange[i] != null)
                weaponRange[i].GetComponent<SpriteRenderer>().color = new Color(0,0,255,0);
        }
        UIWeapon.color = new Color(1,1,1,0);
        UIArmor.color = new Color(1, 1, 1, 0);
        GameObject.Find("UIPencil").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        GameObject.Find("TimeImage").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        GameObject.Find("FuelImage").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        GameObject.Find("GoldImage").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        goldText.color = new Color(1, 1, 1, 0);
        foodText.color = new Color(1, 1, 1, 0);

        foreach (GameObject g in GetComponent<HealthBar>().hearts)
        {
            g.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        }
        foreach (GameObject g in GetComponent<ShieldBar>().hearts)
        {
            g.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        }
        StartCoroutine(FadeInObject(gameObject, 2));
        StartCoroutine(FillShield());
        StartCoroutine(ScanMap());
        yield return null;
    }

    /// <summary>
    /// Keeps the label 30 pixels above the player's screen position; call it again after the player
    /// or camera moves.
    /// </summary>
    public void UpdateMoveText()
    {
        moveText.transform.position = Camera.main.WorldToScreenPoint(transform.position) + new Vector3(0, 30f);
    }

	/// <summary>
	/// Order matters here. The health and shield bars are built before base.Start, and the UI
	/// images and starting gear are then found by scene name, replacing any inspector values.
	/// SetRange needs boots, so it follows the lookups. lampFuelHold is saved before
	/// InitializeSystem starts FillFuel, which sets lampFuel to 0.
	/// </summary>
	protected override void Start ()
	{
		animator = GetComponent<Animator> ();
		food = GameManager.instance.playerFoodPoints;
		items = new List<MiscItems> ();
		animator.SetTrigger ("playerBeam");
		SetWindowTexts ();
		// Spawned at (0, -25) and then parented to the object tagged "Canvas" so the label draws
		// in the UI.
		moveText = (GameObject.Instantiate (UIMoveText, Vector3.zero + new Vector3 (0, -25), Quaternion.identity) as GameObject);
		moveText.transform.SetParent (GameObject.FindGameObjectWithTag ("Canvas").transform);
		GetComponent<HealthBar> ().Set (hpMax, (HPText).gameObject.transform);
		GetComponent<HealthBar> ().SetScale (4);
		GetComponent<HealthBar> ().SetPosition (HPText.transform.position);

		GetComponent<ShieldBar> ().Set (shieldMax, shieldText.gameObject.transform);
		GetComponent<ShieldBar> ().SetScale (3.5f);
		GetComponent<ShieldBar> ().SetPosition (shieldText.transform.position);
		base.Start ();
		UIWeapon = GameObject.Find ("UIWeapon").GetComponent<Image> ();
		UIActive = GameObject.Find ("UIActive").GetComponent<Image> ();
		UIMiscBase = GameObject.Find ("UIMisc");
		UIArmor = GameObject.Find ("UIArmor").GetComponent<Image> ();
		weapon = GameObject.Find ("Weapon_Dagger");
		bow = GameObject.Find ("Weapon_Bow");
		boots = GameObject.Find ("Boots_White");
		UIMisc = new List<GameObject> ();
		SetRange ();
		GameManager.instance.boardScript.ComputeShadows ();
		lampFuelHold = lampFuel;

		UpdateTexts ();
		UpdateUIAction ();
		StartCoroutine (InitializeSystem ());
    }

	/// <summary>
	/// Skips the intro. StopAllCoroutines also stops the tutorial pulse and the fuel drain
	/// coroutine, so the timed mode's drain starts again and the scan's tiles and markers are
	/// removed here. It then snaps the HUD to its final full values and lets the player act.
	/// </summary>
	public void StopAnimations()
    {
		base.StopAllCoroutines ();
		if (newGameMode)
			StartCoroutine ("RemoveFuelOverTime");
		foreach (GameObject g in scanObjects)
			Destroy (g);
		// The scan would have faded the player's markers in; they are rebuilt shown.
		SetRange ();
		isInitializing = false;
		hp = hpMax;
		GetComponent<HealthBar> ().UpdateHP (hp);
		shield = shieldMax;
		GetComponent<ShieldBar> ().UpdateShield (shield);
		lampFuel = lampFuelHold;
		GameObject.Find("FuelImage").GetComponent<Image> ().color = Color.white;
		GameObject.Find("GoldImage").GetComponent<Image>().color = Color.white;
		goldText.color = Color.white;
		foodText.color = Color.white;
		UIWeapon.color = Color.white;
		UIArmor.color = Color.white;
		GameObject.Find("UIPencil").GetComponent<Image>().color = Color.white;
		GameObject.Find("TimeImage").GetComponent<Image>().color = Color.white;
	}

    /// <summary>
    /// The drain is started by name, because StopCoroutine with a string only stops coroutines that
    /// were started with the same string.
    /// </summary>
    public void SwapGameMode()
    {
        newGameMode = !newGameMode;
        if (newGameMode)
        {
            StartCoroutine("RemoveFuelOverTime");
        }
        else
        {
            StopCoroutine("RemoveFuelOverTime");
        }
    }

	/// <summary>
	/// Alpha 0.2 leaves the sprite faint while stealth lasts; EndTurn restores white once stealth
	/// and invincibility are both over.
	/// </summary>
	public void Stealth(int turns){
		stealth = turns;
		GetComponent<SpriteRenderer> ().color = new Color (255, 255, 255, 0.2f);
	}

	/// <summary>
	/// Tints the sprite red for the duration. Berserker calls this after every hit, and GetDamage
	/// adds 1 damage while the counter is above 0.
	/// </summary>
	public void Invincible(int turns){
		invincible = turns;
		GetComponent<SpriteRenderer> ().color = new Color (255, 0, 0);
	}

    /// <summary>
    /// Never ends on its own; SwapGameMode or StopAllCoroutines stops it. The wait reads
    /// newGameModeSecs on each loop, so a LevelUp applies from the next drain.
    /// </summary>
    private IEnumerator RemoveFuelOverTime()
    {
        while (true)
        {
            RemoveFuel(1);
            UpdateTexts();
            yield return new WaitForSeconds(newGameModeSecs);
        }
    }

	public void LevelUp(){
		// With three level-ups, 1 * 0.75^3 gives about 0.42 s between drains.
		newGameModeSecs *= 0.75f;
	}
	/// <summary>
	/// In timed mode the clock is the only fuel cost, so actions that call this are free there;
	/// SkipTurn calls RemoveFuel directly and still costs fuel.
	/// </summary>
	private void LoseFuel(){
		if (!newGameMode) {
			RemoveFuel (1);
			UpdateTexts ();
		}
	}
	/// <summary>
	/// Swaps in an item by its tag: the item that was equipped is copied as a ground drop at the
	/// new item's position, and the new item is moved off the board to (100, 100) and unparented.
	/// Both start with pickUp false, and OnTriggerExit2D turns pickUp on once the player leaves the
	/// cell, so the swap is not immediately taken back.
	/// </summary>
	public void Equip(GameObject item){
		GameObject holder = null;
		item.GetComponent<Equip> ().pickUp = false;
		item.SetActive (true);
		if (item.GetComponent<ItemSelectDescription> ().isOpenWindow) {
			OpenWindowInfo (item);
		}
		if (item.tag == "Weapon") {
			holder = weapon;
			weapon = item;
			weapon.GetComponent<Weapon> ().Refresh ();
			UpdateUIAction ();
		}
		if (item.tag == "Bow") {
			holder = bow;
			bow = item;
			bow.GetComponent<Weapon> ().Refresh ();
			UpdateUIAction ();
		}
		if (item.tag == "Boots") {
			holder = boots;
			boots = item;
			boots.GetComponent<Boots>().Refresh();
			UpdateUIAction();
		}
		if (item.tag == "ActiveItem") {
			holder = activeItem;
			activeItem = item;
			UIActive.sprite = activeItem.GetComponent<SpriteRenderer> ().sprite;
			UIActive.color = Color.white;
			ActiveButtonCheck ();
		}
		SetMiscText (item.GetComponent<ItemSelectDescription> ().GetDescription ());
		if (holder != null) {
			GameObject lo = Instantiate (holder, item.transform.position + new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
			lo.GetComponent<Equip> ().pickUp = false;
		}
		item.transform.position = new Vector3 (100,100,0);
		item.transform.SetParent (null);
	}

	/// <summary>
	/// In Tutorial6 the pulse on the active-item button stops once the item is used. The cooldown
	/// label and the button state are refreshed after UseItem changes CDAtual.
	/// </summary>
	public void UseActive(){
		if (levelName == "Tutorial6") {
			StopCoroutine (tutorialRoutine);
		}
		activeItem.GetComponent<ActiveItem> ().UseItem ();
		cooldownText.text = activeItem.GetComponent<ActiveItem> ().CDAtual + "";
		ActiveButtonCheck ();
	}

	public void PlaceMark(){
		Instantiate (mark, transform.position, Quaternion.identity);
	}

	/// <summary>
	/// Rolls qt percent. Clover and Relic each add a truncated 25% of the current value, so they
	/// compound: 40 becomes 50 and then 62. Random.Range(0, 100) returns 0 to 99, so 100 or more
	/// always passes and 0 never does. Each success pulses the Clover icon if one is held.
	/// </summary>
	public bool GetChances(int qt)
	{
		if (HasMiscItem (MiscItems.Clover)) {
			qt += (int)(qt * 0.25f);
		}
		if (HasMiscItem (MiscItems.Relic)) {
			qt += (int)(qt * 0.25f);
		}
		if (Random.Range (0,100) < qt)
		{
			MiscItemSmoothSize (MiscItems.Clover);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Adds the weapon's damage and the flat bonuses first, then applies the Critical, buff and
	/// debuff multipliers. Weapon 1 with HalfDamage gives 1.5, and with a buff 3. Each call uses up
	/// a buff and a debuff turn and may roll Critical, so call it once per attack.
	/// </summary>
	public float GetDamage()
	{
		float dmg = weapon.GetComponent<Weapon> ().damage+extraDamage;

		if (invincible > 0) {
			dmg+=1;
		}
		if (HasMiscItem (MiscItems.Bloody)) {
			// Two tiers: at half health or less +0.5, and at 1 HP or less a further +0.5.
			if (hp <= hpMax / 2f) {
				dmg += 0.5f;
			}
			if (hp <= 1) {
				dmg += 0.5f;
			}
		}
		if (HasMiscItem(MiscItems.HalfDamage)) {
			dmg += 0.5f;
		}
		if (HasMiscItem(MiscItems.Dash)) {
			dmg += 0.5f;
		}
		if (HasMiscItem(MiscItems.FullDamage)) {
			dmg += 1;
		}
		if (HasMiscItem(MiscItems.HalfDamage1)) {
			dmg += 0.5f;
		}
		if (HasMiscItem(MiscItems.Relic)) {
			dmg += 0.5f;
		}
		if (HasMiscItem(MiscItems.Combo)) {
			dmg += combo * 0.50f;
		}
		if (HasMiscItem (MiscItems.Critical) && GetChances (15)) {
			MiscItemSmoothSize (MiscItems.Critical);
			dmg *= 2;
		}
		// The DebuffBar is told before the counters drop, so its display changes on the same
		// attack that uses a turn.
		if (debuffDmgTurns > 0 || buffDmgTurns > 0) {
			GetComponent<DebuffBar> ().OnAttack ();
		}
		if (buffDmgTurns > 0) {
			dmg *= 2;
			buffDmgTurns--;
		}
		if (debuffDmgTurns > 0) {
			dmg /= 2;
			debuffDmgTurns--;
		}
		return dmg;
	}

	/// <summary>
	/// The weapon's kill text shows only while a weapon tool is active; in move mode the label is
	/// cleared.
	/// </summary>
	public void UpdateKill()
	{
		if(usingGun)
		{
			killText.text = weapon.GetComponent<Weapon>().GetLeftKills();
		}
		else
		{
			killText.text = string.Empty;
		}
	}

	/// <summary>
	/// Hands food back to the game manager, where the next Start reads it again.
	/// </summary>
	private void OnDisable()
	{
		GameManager.instance.playerFoodPoints = food;
	}
	
	/// <summary>
	/// Fire1 anywhere speeds the intro up first to 0.5 and then to 0.2. During the Tutorial2
	/// counter-attack pause it moves the tutorial on to "Hit2"; after death ("Dead") it returns to
	/// Main.
	/// </summary>
	private void Update()
	{
		timeElap += Time.deltaTime;
		if (Input.GetButtonDown ("Fire1")) {
			if (setupTime > 0.5f) {
				setupTime = 0.5f;
			} else {
				setupTime = 0.2f;
			}
			if (isInitializing && tutorialTrigger == "Hit") {
				SetTutorialTrigger ("Hit2");
				isInitializing = false;
			}
			if (isInitializing && tutorialTrigger == "Dead") {
				if (FindObjectOfType<SystemInfo> () != null) {
					FindObjectOfType<SystemInfo> ().ShowAd ();
				}
				if (FindObjectOfType<SoundManager> () != null) {
					FindObjectOfType<SoundManager> ().StopMusic ();
				}
				Application.LoadLevel ("Main");
			}
		}
		// Keyboard actions apply only during the player's turn. Each key clicks the first range
		// marker on that side: a move ends the turn only when it finishes, so a second click on
		// that side would act again in the same turn.
		if (!GameManager.instance.playersTurn) {
			return;
		}

		if (Input.GetKeyDown (KeyCode.W)) {
			// Markers are checked in array order, so the first entry above the player wins
			// whatever its distance; null slots from walls are skipped.
			for (int i = 0; i < weaponRange.Length; i++) {
				if (weaponRange [i] != null && weaponRange [i].transform.position.y > transform.position.y) {
					ClickOnSelect (weaponRange [i], weaponRange [i].GetComponent<Select> ().type);
					break;
				}
			}
		}
		if (Input.GetKeyDown (KeyCode.A)) {
			for (int i = 0; i < weaponRange.Length; i++) {
				if (weaponRange [i] != null && weaponRange [i].transform.position.x < transform.position.x) {
					ClickOnSelect (weaponRange [i], weaponRange [i].GetComponent<Select> ().type);
					break;
				}
			}
		}
		if (Input.GetKeyDown (KeyCode.S)) {
			for (int i = 0; i < weaponRange.Length; i++) {
				if (weaponRange [i] != null && weaponRange [i].transform.position.y < transform.position.y) {
					ClickOnSelect (weaponRange [i], weaponRange [i].GetComponent<Select> ().type);
					break;
				}
			}
		}
		if (Input.GetKeyDown (KeyCode.D)) {
			for (int i = 0; i < weaponRange.Length; i++) {
				if (weaponRange [i] != null && weaponRange [i].transform.position.x > transform.position.x) {
					ClickOnSelect (weaponRange [i], weaponRange [i].GetComponent<Select> ().type);
					break;
				}
			}
		}
		if (Input.GetKeyDown (KeyCode.Space)) {
			SwapAction ();
		}
	}

    /// <summary>
    /// Does nothing at full health and otherwise clamps at hpMax. Without animation the bar updates
    /// at once; with animation a heart image rises into the bar and AddHPDelegate redraws the bar
    /// when it lands.
    /// </summary>
    public void Heal(float qt, bool dontAnimate = true)
    {
        if (hp >= hpMax)
        {
            return;
        }
        if (hp + qt <= hpMax)
        {
            hp += qt;
        }
        else
        {
            hp = hpMax;
        }
        if (dontAnimate)
        {
            GetComponent<HealthBar>().UpdateHP(hp);
        }
        else
        {
            // A whole qt shows a full heart; otherwise the half sprite depends on whether the new
            // hp is whole. From hp 2, qt 0.5 gives 2.5 and the flipped half sprite.
            GameManager.instance.FloatingImageFadeIn(qt % 1 == 0 ? GetComponent<HealthBar>().fullFall : hp % 1 == 0 ? GetComponent<HealthBar>().halfFall : GetComponent<HealthBar>().halfFallFlip, GetComponent<HealthBar>().scaleHP / 5f, Color.white, GetComponent<HealthBar>().GetLastEmptyObject().transform.position - new Vector3(0, 100), GetComponent<HealthBar>().GetLastEmptyObject().transform.position, AddHPDelegate);
        }
    }

    /// <summary>
    /// Takes the damage, updates the bar and drops a heart image, then applies HeartFuel (+5 fuel)
    /// and HeartGold (+10 gold) before the death check. Berserker's 3 invincible turns come after
    /// that check, so they apply even after an Ankh revive.
    /// </summary>
    public override void OnHit(float dmg, DamageType d = DamageType.Physical)
	{
		animator.SetTrigger("playerHit");
		hp -= dmg;
		base.OnHit (dmg, d);
		SoundManager.instance.RandomizeSfx(hitPlayerSound);
        GetComponent<HealthBar>().UpdateHP(hp);
		// A whole dmg drops a full heart; otherwise the half sprite depends on whether hp is whole
		// afterward. From hp 3, a 0.5 hit gives 2.5 and the unflipped half.
		GameManager.instance.FloatingImageFadeOut(dmg % 1 == 0 ? GetComponent<HealthBar>().fullFall : hp % 1 == 0 ? GetComponent<HealthBar>().halfFallFlip : GetComponent<HealthBar>().halfFall, GetComponent<HealthBar>().scaleHP / 5f, Color.white, GetComponent<HealthBar>().GetLastEmptyObject().transform.position, GetComponent<HealthBar>().GetLastEmptyObject().transform.position - new Vector3(0, 100));
		if (HasMiscItem (MiscItems.HeartFuel)) {
			AddFuel (5);
		}
		if (HasMiscItem (MiscItems.HeartGold)) {
			AddGold (10);
		}
		CheckIfGameOver();
		if(HasMiscItem(MiscItems.Berserker)){
			Invincible (3);
		}
	}

	/// <summary>
	/// A gain at full shield is ignored, while losses always apply. The result is kept between
	/// shieldMin and shieldMax, and GlassShield raises shieldMin to 1: shield 1.5 minus 1 gives
	/// 0.5, which is raised to 1. An animated gain redraws the bar only when the image lands,
	/// through AddShieldDelegate.
	/// </summary>
	public void AddShield(float v, bool dontAnimate = true)
	{
		if (v > 0 && shield >= shieldMax) {
			return;
		}
		float shieldMin = 0;
		if (HasMiscItem (MiscItems.GlassShield)) {
			shieldMin = 1;
		}
		shield += v;
		if (shield > shieldMax) {
			shield = shieldMax;
		}
		if (shield < shieldMin) {
			shield = shieldMin;
		}
		if (dontAnimate) {
			GetComponent<ShieldBar> ().UpdateShield (shield);
		} else {
			if (v < 0) {
				GetComponent<ShieldBar> ().UpdateShield (shield);
                GameManager.instance.FloatingImageFadeOut(GetComponent<ShieldBar>().full, GetComponent<ShieldBar>().scaleShield / 5f, Color.white, GetComponent<ShieldBar>().GetLastEmpty(), GetComponent<ShieldBar>().GetLastEmpty() - new Vector3(0, 100));
            }
			if (v > 0) {
                GameManager.instance.FloatingImageFadeIn (v % 1 == 0 ? GetComponent<ShieldBar>().fullFall : shield % 1 == 0 ? GetComponent<ShieldBar>().halfFallFlip : GetComponent<ShieldBar>().halfFall, GetComponent<ShieldBar>().scaleShield / 5f, Color.white, GetComponent<ShieldBar>().GetLastEmpty()-new Vector3(0, 100), GetComponent<ShieldBar>().GetLastEmpty(), AddShieldDelegate);
            }
        }
	}

	public void AddShieldDelegate(float f)
	{
		GetComponent<ShieldBar>().UpdateShield(shield);
	}

	public void AddHPDelegate(float f)
	{
		GetComponent<HealthBar>().UpdateHP(hp);
	}

	/// <summary>
	/// StopInitialize runs 2 s later and clears isInitializing, whatever set it in the meantime.
	/// </summary>
	public override void Teleport(int x, int y)
	{
		base.Teleport(x, y);
		animator.SetTrigger("playerBeam");

		Invoke ("StopInitialize", 2f);
	}

	public void StopInitialize(){
		isInitializing = false;
	}

	/// <summary>
	/// The single entry point for every marker click. It is ignored during the intro, outside the
	/// player's turn or while the item window is open. A copy of the marker fades out as click
	/// feedback, and the marker's type then chooses a move, an active-item interaction or an
	/// attack.
	/// </summary>
	public void ClickOnSelect(GameObject go, SelectType s)
	{
		if (isInitializing|| !GameManager.instance.playersTurn || windowInfo.activeSelf) {
			return;
		}
		var p = Instantiate(go);
		StartCoroutine(FadeOutObject(p));
        if (s == SelectType.Move)
        {
            SoundManager.instance.RandomizeSfx(moveSound1);
            // An offset over one cell on either axis comes from long-reach boots and teleports the
            // player; anything closer is a normal step.
            if (go.transform.position.x - transform.position.x > 1 || go.transform.position.y - transform.position.y > 1
                || go.transform.position.x - transform.position.x < -1 || go.transform.position.y - transform.position.y < -1)
            {
                Teleport((int)(go.transform.position.x - transform.position.x), (int)(go.transform.position.y - transform.position.y));
                LoseFuel();
            }
            else
            {
                AttemptMove((int)(go.transform.position.x - transform.position.x), (int)(go.transform.position.y - transform.position.y));

                // moving is the base mover's flag for a step in progress; the gold drop is placed
                // only when AttemptMove actually started one.
                if (moving && HasMiscItem(MiscItems.ExplosiveGold) && gold > 0)
                {
                    GameManager.instance.boardScript.InstantiateBoard(goldLess, transform.position);
                    AddGold(-1);
                }
                if (!stepFree)
                {
                    LoseFuel();
                }
            }
            // Moving always breaks the kill streak, so Combo builds only across consecutive melee
            // kills.
            ResetCombo();
            UpdateTexts();
        }
        else if (s == SelectType.Interact)
        {
            ResetCombo();
            // Interact markers exist only while SetRange(ActiveItems) placed them, so the active
            // item's type decides what the click does. Pet makes the enemy follow, Swap trades
            // places with it, and Teleport moves to the chosen empty cell.
            if (activeItem.GetComponent<ActiveItem>().type == ActiveItems.Pet)
            {
                GameObject enemy = AttemptClick<Enemy>((int)(go.transform.position.x - transform.position.x), (int)(go.transform.position.y - transform.position.y));
                enemy.GetComponent<Enemy>().Follow();
                EndTurn();
                SetRange();
            }
            if (activeItem.GetComponent<ActiveItem>().type == ActiveItems.Swap)
            {
                GameObject enemy = AttemptClick<Enemy>((int)(go.transform.position.x - transform.position.x), (int)(go.transform.position.y - transform.position.y));
                Vector3 pos = transform.position;
                transform.position = enemy.transform.position;
                enemy.transform.position = pos;
                EndTurn();
                SetRange();
            }
            if (activeItem.GetComponent<ActiveItem>().type == ActiveItems.Teleport)
            {
                Vector3 dis = go.transform.position - transform.position;
                Teleport((int)dis.x, (int)dis.y);
                SetRange();
            }
        }
        else if (s == SelectType.Attack)
        {
            // The clicked cell must be one of the current weapon's area offsets from the player;
            // otherwise the click does nothing and the turn is not used.
            bool canAttack = false;
            Vector2[] area = GetWeapon().area;
            Vector2 endArea = go.transform.position;
            Vector2 startArea = transform.position;
            for (int i = 0; i < area.Length; i++)
            {
                if(endArea == area[i] + startArea)
                {
                    canAttack=true;
                }
            }
            if (!canAttack)
            {
                return;
            }
            WeaponType wtype = GetWeapon().type;
            // A bow with no arrows does nothing here; SwapAction normally keeps the bow out of the
            // cycle in that case.
            if (wtype == WeaponType.Bow && bullets > 0)
            {
                Shoot((int)(go.transform.position.x - transform.position.x), (int)(go.transform.position.y - transform.position.y));
                attacked = true;
                SoundManager.instance.RandomizeSfx(shootSound);
            }
			else if (wtype == WeaponType.Dagger || wtype == WeaponType.LongSword || wtype == WeaponType.Shovel) {
				GameObject target = AttemptClick<Enemy> ((int)(go.transform.position.x - transform.position.x), (int)(go.transform.position.y - transform.position.y));
				if (target != null) {
					SoundManager.instance.RandomizeSfx (hitSound);
					attacked = true;
					Vector3 newPos = target.transform.position;
					target.GetComponent<Enemy> ().OnHit (GetDamage (), weapon.GetComponent<Weapon> ().material == WeaponMaterial.Dark ? DamageType.Shadow : DamageType.Physical);
					OnAttack ();
					// Counter-attack order: a Retaliate elite always hits for 0.5. Otherwise a
					// DecreaseBlock turn forces the hit, then the shield block roll, then a Block
					// potion turn, and otherwise the hit lands. The block chance is the percentage
					// of shield left, so 2 of 4 shield rolls 50 (before Clover or Relic).
					if (target.GetComponent<Enemy> ().type != EliteType.Retaliate) {
						if (blockDebuffTurns > 0) {
							blockDebuffTurns--;
							GetComponent<DebuffBar> ().Block ();
							OnHit (0.5f);
						} else if (GetChances ((int)(shield * 100 / shieldMax))) {
							// A successful block costs a full shield point, or half a point with
							// WoodenShield.
							AddShield ((HasMiscItem (MiscItems.WoodenShield) ? -0.5f : -1f), false);
							GameManager.instance.SizeAnim (shieldText.gameObject);
							GameManager.instance.FloatingText ("Blocked", new Color32 (87, 117, 130, 255), transform.position);
						} else if (blockTurns > 0) {
							blockTurns--;
							GetComponent<DebuffBar> ().Hit ();
						} else {
							OnHit (0.5f);
						}
					} else {
						OnHit (0.5f);
					}
					// Splash hits each enemy exactly one cell left, right, above or below the
					// target for 0.5; the target itself never matches those offsets.
					if (HasMiscItem (MiscItems.Splash)) {
						for (int i = 0; i < GameManager.instance.enemies.Count; i++) {
							Enemy e = GameManager.instance.enemies [i];
							bool foundHim = false;
							if (e.transform.position.x + 1 == target.transform.position.x) {
								if (e.transform.position.y == target.transform.position.y) {
									foundHim = true;
								}
							}
							if (e.transform.position.x - 1 == target.transform.position.x) {
								if (e.transform.position.y == target.transform.position.y) {
									foundHim = true;
								}
							}
							if (e.transform.position.x == target.transform.position.x) {
								if (e.transform.position.y + 1 == target.transform.position.y) {
									foundHim = true;
								}
							}
							if (e.transform.position.x == target.transform.position.x) {
								if (e.transform.position.y - 1 == target.transform.position.y) {
									foundHim = true;
								}
							}
							if (foundHim) {
								e.OnHit(0.5f, DamageType.Physical);
							}
						}
					}
					if (weapon.GetComponent<Weapon> ().material == WeaponMaterial.Gold) {
						AddGold (3);
					}
					// After a kill with Dash the player moves into the target's former cell.
					if (HasMiscItem (MiscItems.Dash) && target.GetComponent<Enemy> ().GetHP () <= 0) {
						transform.position = newPos;
						MiscItemSmoothSize (MiscItems.Dash);
					}

                    if (target.GetComponent<Enemy>().GetHP() > 0)
                    {
                        ResetCombo();
                    }
                    else {
                        AddCombo();
					}
                    Instantiate(weapon.GetComponent<Weapon>().animationHold, go.transform.position, Quaternion.identity);
                    EndTurn();
                    animator.SetTrigger("playerChop");
					LoseFuel();
					UpdateTexts();
					Camera.main.GetComponent<CameraFollow> ().Shake ();
					if (HasMiscItem(MiscItems.Poison)&&GetChances(40)) {
						target.GetComponent<Enemy> ().Poison (3);
						MiscItemSmoothSize (MiscItems.Poison);
					}
					if (HasMiscItem (MiscItems.SkullBasher) && GetChances (20)) {
						target.GetComponent<Enemy> ().Stun (3);
						MiscItemSmoothSize (MiscItems.SkullBasher);
					}
					if (HasMiscItem (MiscItems.Corrosion)) {
						target.GetComponent<Enemy> ().Corrosion (2);
					}
                    weapon.GetComponent<Weapon> ().Refresh ();
				}
				// The Shovel also damages a Wall in the clicked cell. This runs after the enemy
				// branch and ends a turn of its own when a wall is there.
				if (wtype == WeaponType.Shovel) {
					target = AttemptClick<Wall> ((int)(go.transform.position.x - transform.position.x), (int)(go.transform.position.y - transform.position.y));
					if (target != null) {
						target.GetComponent<Wall> ().DamageWall (1);
						animator.SetTrigger ("playerChop");
						LoseFuel();
						UpdateTexts();
						EndTurn ();
					}
				}
			}
			SetRange ();
		}
	}

    /// <summary>
    /// Returns null in move mode, so callers use it only when a weapon tool is active.
    /// </summary>
    public Weapon GetWeapon()
    {
        if (tool == 0)
        {
            return null;
        }
        else if(tool == 1)
        {
            return weapon.GetComponent<Weapon>();
        }
        else
        {
			return bow.GetComponent<Weapon>();
        }
    }

    /// <summary>
    /// Texts are refreshed and the misc selection cleared before the base move starts, and the
    /// death check runs afterward.
    /// </summary>
    protected override void AttemptMove(int xDir, int yDir)
    {
        UpdateTexts();
        SetMiscFalse();
        base.AttemptMove(xDir, yDir);
        CheckIfGameOver();
    }

    /// <summary>
    /// Fires one arrow toward the offset. The rotation is atan2 of the offset, so (0, 2) points it
    /// at 90 degrees. After the shot the tool goes back to melee (1), the markers are rebuilt and
    /// the turn ends.
    /// </summary>
    protected void Shoot(int xDir, int yDir)
    {
        var projectile = GameManager.instance.boardScript.InstantiateBoard(bullet, transform.position);
        projectile.GetComponent<Bullet>().isFlying = true;
        StartCoroutine(SmoothMovement(new Vector3(transform.position.x + xDir, transform.position.y + yDir), projectile));
        Vector3 dire = new Vector3(transform.position.x + xDir, transform.position.y + yDir) - transform.position;
        float angle = Mathf.Atan2(dire.y, dire.x) * Mathf.Rad2Deg;
        projectile.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        bullets--;
        tool = 1;
        SetRange();
        LoseFuel();
        EndTurn();
    }
    /// <summary>
    /// Flies the arrow at 10 units per second. It stops when it arrives or when isFlying is cleared
    /// elsewhere, and then marks it landed, which is what lets OnTriggerEnter2D pick it up as a
    /// "Projectile".
    /// </summary>
    protected IEnumerator SmoothMovement(Vector3 end, GameObject g)
    {
        float sqrRemainingDistance = (g.transform.position - end).sqrMagnitude;

        while (sqrRemainingDistance > 0 && g.GetComponent<Bullet>().isFlying)
        {

            g.transform.position = Vector3.MoveTowards(g.transform.position, end, 10f * Time.deltaTime);

            sqrRemainingDistance = (g.transform.position - end).sqrMagnitude;

            yield return null;
        }
        g.GetComponent<Bullet>().isFlying = false;
        yield return null;
    }

    /// <summary>
    /// The HP and shield labels are cleared because the bars drawn next to them show those values.
    /// </summary>
    public void UpdateTexts()
    {
        foodText.text = "x" + lampFuel;
        HPText.text = string.Empty;
        shieldText.text = string.Empty;
		goldText.text = "x" + gold;
    }
    
    /// <summary>
    /// Rebuilds the clickable markers for the current tool. Each marker sits at z -1 so it renders
    /// and clicks above the board. Cells are kept only where GetMapa is 0; movement also accepts 3,
    /// Shovel accepts any cell and Astral any but the border (2). Rejected cells leave null entries
    /// in the array.
    /// </summary>
    public void SetRange()
    {
        if (weaponRange != null)
        {
            for (int i = 0; i < weaponRange.Length; i++)
            {
                Destroy(weaponRange[i]);
            }
            weaponRange = null;
        }
        // The bow pulls the camera out to distance 5 for its longer reach; the other tools use 3.
        if (tool == 2)
        {
            FindObjectOfType<CameraFollow>().SetDistance(5);
        }
        else
        {
            FindObjectOfType<CameraFollow>().SetDistance(3);
        }
        if (usingGun)
        {
            Weapon w = GetWeapon();

            int size = w.area.Length;
            weaponRange = new GameObject[size];
            for (int i = 0; i < size; i++)
            {
                Vector3 posP = new Vector3(w.area[i].x, w.area[i].y, -1) + transform.position;
                if (GameManager.instance.boardScript.GetMapa((int)posP.x, (int)posP.y) == 0 || weapon.GetComponent<Weapon>().type == WeaponType.Shovel)
                {
                    weaponRange[i] = Instantiate(selectObj, posP, Quaternion.identity) as GameObject;
                    weaponRange[i].GetComponent<Select>().SetType(SelectType.Attack);
                    if (weapon.GetComponent<Weapon>().type == WeaponType.Shovel)
                    {
                        weaponRange[i].GetComponent<SpriteRenderer>().sortingLayerName = "Shadow";
                    }
                }
            }
        }
        else
        {
            // Falls back to the scene's default boots if none are equipped, and refreshes the
            // action icon to match.
            if (boots == null)
            {
                boots = GameObject.Find("Boots_White");
                UpdateUIAction();
            }
            int size = boots.GetComponent<Boots>().area.Length;
            weaponRange = new GameObject[size];
            for (int i = 0; i < size; i++)
            {
                Vector3 posP = new Vector3(boots.GetComponent<Boots>().area[i].x, boots.GetComponent<Boots>().area[i].y, -1) + transform.position;
                if (GameManager.instance.boardScript.GetMapa((int)posP.x, (int)posP.y) == 0
                    || GameManager.instance.boardScript.GetMapa((int)posP.x, (int)posP.y) == 3
                    || HasMiscItem(MiscItems.Astral) && GameManager.instance.boardScript.GetMapa((int)posP.x, (int)posP.y) != 2)
                {
                    weaponRange[i] = (GameObject)Instantiate(selectObj, posP, Quaternion.identity);
                    weaponRange[i].GetComponent<Select>().SetType(SelectType.Move);
                    if (HasMiscItem(MiscItems.Astral))
                    {
                        weaponRange[i].GetComponent<SpriteRenderer>().sortingLayerName = "Shadow";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds Interact markers for an active item. Pet and Swap count the visible enemies first to
    /// size the array and then place a marker on each. Teleport marks empty open cells in the
    /// offsets -5 to 4 on both axes, so the area reaches one cell farther left and down than right
    /// and up. Other item types leave weaponRange null.
    /// </summary>
    public void SetRange(ActiveItems n)
    {
        if (weaponRange != null)
        {
            for (int i = 0; i < weaponRange.Length; i++)
            {
                Destroy(weaponRange[i]);
            }
            weaponRange = null;
        }
        if (n == ActiveItems.Pet || n == ActiveItems.Swap)
        {
            int sobe = 0;
            foreach (Enemy e in GameManager.instance.enemies)
            {
				if (e.isVisible)
                {
                    sobe++;
                }
            }
            weaponRange = new GameObject[sobe];
            Debug.Log("INI:" + sobe);
            int size = 0;
            foreach (Enemy e in GameManager.instance.enemies)
            {
				if (e.isVisible)
                {
                    Vector3 posP = new Vector3(e.transform.position.x, e.transform.position.y, -1);
                    weaponRange[size] = Instantiate(selectObj, posP, Quaternion.identity) as GameObject;
                    weaponRange[size].GetComponent<Select>().SetType(SelectType.Interact);
                    size++;
                }
            }
        }
        if (n == ActiveItems.Teleport)
        {
            FindObjectOfType<CameraFollow>().SetDistance(5);
            List<GameObject> hold = new List<GameObject>();
            for (int i = -5; i < 5; i++)
            {
                for (int j = -5; j < 5; j++)
                {
                    if (AttemptClickAny(new Vector3(i, j)) == null)
                    {
                        Vector3 posP = new Vector3(i, j) + transform.position;
                        // Cells at x or y 0 are excluded, along with negative ones, and so is any
                        // cell the board map does not leave open, such as rock in the dark.
                        if (posP.x > 0 && posP.y > 0 && GameManager.instance.boardScript.GetMapa((int)posP.x, (int)posP.y) == 0)
                        {
                            GameObject hold2 = Instantiate(selectObj, posP, Quaternion.identity) as GameObject;
                            hold2.GetComponent<Select>().SetType(SelectType.Interact);
                            hold.Add(hold2);
                        }
                    }
                }
            }
            weaponRange = new GameObject[hold.Count];
            for (int i = 0; i < hold.Count; i++)
            {
                weaponRange[i] = hold[i];
            }

        }
    }

    /// <summary>
    /// Only at less than full health. The pack flies from its UI icon to the heart bar, and
    /// Heal(50) is clamped to hpMax, so from 2 of 6 it heals to 6. The icon is removed at once.
    /// </summary>
    public void HealWithPack(GameObject g)
    {
        if (hp < hpMax)
        {
            SoundManager.instance.RandomizeSfx(eatSound);
            GameManager.instance.FloatingImage(g.GetComponent<Image>().sprite, g.GetComponent<Image>().color, Camera.main.ScreenToWorldPoint(g.transform.position), GetComponent<HealthBar>().GetLastEmptyObject(), f => Heal(f), 50);
            RemoveMisc(g);
        }
    }
    /// <summary>
    /// The potion's effect enum travels as the callback's float amount and is cast back in
    /// UsePotionEffect. The icon is always spent, even if no effect matches.
    /// </summary>
    public void UsePotion(GameObject g)
    {
        SoundManager.instance.RandomizeSfx(eatSound);
        GameManager.instance.FloatingImage(g.GetComponent<Image>().sprite, g.GetComponent<Image>().color, Camera.main.ScreenToWorldPoint(g.transform.position), GameObject.Find("DebuffText"), UsePotionEffect, (int)g.GetComponent<Potion>().effect);
        RemoveMisc(g);
    }

    /// <summary>
    /// Block, DecreaseBlock and Poison last 3 turns; the damage buff and debuff last 5.
    /// </summary>
    public void UsePotionEffect(float qual)
    {
        PotionEffect eff = (PotionEffect)(int)qual;
        if (eff == PotionEffect.IncreaseBlock) {
            Block (3);
		}
		if (eff == PotionEffect.DecreaseBlock) {
            DecreaseBlock (3);
		}
		if (eff == PotionEffect.Poison) {
            Poison (3);
		}
		if (eff == PotionEffect.DecreaseDmg) {
            DebuffDmg (5);
		}
		if (eff == PotionEffect.IncreaseDmg) {
            BuffDmg(5);
        }
    }


    /// <summary>
    /// Leaving a dropped item's cell turns its pickUp on, so items dropped by Equip can be taken
    /// again only after stepping away. With GroundTime, leaving an unmarked floor tile marks it and
    /// tints it blue.
    /// </summary>
    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "Weapon" || other.tag == "Bow" || other.tag == "Helm" || other.tag == "Armor" || other.tag == "Boots" || other.tag == "ActiveItem" || other.tag == "GoldExplode")
        {
            other.gameObject.GetComponent<Equip>().pickUp = true;
        }
        else if(HasMiscItem(MiscItems.GroundTime) && other.tag == "Floor")
        {
            if(!other.GetComponent<Ground>().step)
            {
                other.GetComponent<Ground>().step = true;
                other.GetComponent<SpriteRenderer>().color = Color.blue;
            }
        }
    }
    private void NextLevel()
    {
        windowInfoLittle.SetActive(false);
        GameManager.instance.InitGame();
        animator.SetTrigger("playerBeam");
        arrowShield.SetActive(false);
        isInitializing = false;
    }

    /// <summary>
    /// Shop items charge their cost on contact. When gold is short, or food or a shield charge
    /// would not be taken at full health or shield, the whole pickup is skipped by returning early.
    /// A bought item is no longer for sale and its label goes.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        // A purchase only pays; the tag branches below then apply the item, so a bought item is
        // taken in the same contact.
        if (other.GetComponent<ItemSell>() != null && other.GetComponent<ItemSell>().isSell)
        {
            if(gold < other.GetComponent<ItemSell>().cost || other.tag == "Food" && hp >= hpMax || other.tag == "Shield" && shield >= shieldMax)
            {
                return;
            }
            gold -= other.GetComponent<ItemSell>().cost;
            other.GetComponent<ItemSell>().isSell = false;
            other.GetComponent<ItemSell>().DisableHUD();
            GameManager.instance.FloatingText("-" + other.GetComponent<ItemSell>().cost, Color.yellow, transform.position);
            UpdateTexts();
        }
        // The exit is deactivated so it cannot fire twice, and NextLevel runs 1 s later while the
        // beam-out animation plays.
        if (other.tag == "Exit")
        {
			other.gameObject.SetActive(false);
			// Input waits for NextLevel, as on the interact path to the exit.
			isInitializing = true;
			Invoke ("NextLevel", 1f);
			animator.SetTrigger("playerBeamBackwards");
        }
        else if (other.tag == "Shield")
        {
            // Shields and food stay on the floor when they would not be used.
            if (shield < shieldMax)
            {
                SoundManager.instance.RandomizeSfx(eatSound);
                GameManager.instance.FloatingImage(other.GetComponent<SpriteRenderer>().sprite, other.GetComponent<SpriteRenderer>().color, transform.position, GetComponent<ShieldBar>().GetLastEmptyObject(), f => AddShield(f), 1);
                other.gameObject.SetActive(false);
            }
        }
        else if (other.tag == "Food")
        {
            if (hp < hpMax)
            {
                SoundManager.instance.RandomizeSfx(eatSound);
                // The heal amount is the item's quantity, doubled with HeartDouble, and Heal
                // clamps it when the image lands.
                GameManager.instance.FloatingImage(other.GetComponent<SpriteRenderer>().sprite, other.GetComponent<SpriteRenderer>().color, transform.position, GetComponent<HealthBar>().GetLastEmptyObject(), f => Heal(f), HasMiscItem(MiscItems.HeartDouble) ? other.GetComponent<ItemSell>().quantity * 2 : other.GetComponent<ItemSell>().quantity);
                other.gameObject.SetActive(false);
            }
        }
        else if (other.tag == "Weapon" || other.tag == "Boots" || other.tag == "Bow")
        {
            // Gear is only taken once pickUp is on; Equip runs as the floating image's callback
            // when it reaches the weapon icon.
            if (other.gameObject.GetComponent<Equip>().pickUp)
            {
                SoundManager.instance.RandomizeSfx(pickupSound);

                GameManager.instance.FloatingImage(other.GetComponent<SpriteRenderer>().sprite, other.GetComponent<SpriteRenderer>().color, transform.position, GameObject.Find("UIWeapon"), Equip, other.gameObject);
                other.gameObject.SetActive(false);
            }
        }
        else if (other.tag == "ActiveItem" && other.gameObject.GetComponent<Equip>().pickUp)
        {
            SoundManager.instance.RandomizeSfx(pickupSound);

            GameManager.instance.FloatingImage(other.GetComponent<SpriteRenderer>().sprite, other.GetComponent<SpriteRenderer>().color, transform.position, GameObject.Find("UIActive"), Equip, other.gameObject);
            other.gameObject.SetActive(false);
            SetTutorialTrigger("Active");
		}
        else if (other.tag == "Fuel")
        {
            SoundManager.instance.RandomizeSfx(pickupSound);
            GameManager.instance.FloatingImage(other.GetComponent<SpriteRenderer>().sprite, other.GetComponent<SpriteRenderer>().color, other.transform.position, GameObject.Find("FuelImage"), AddFuel, other.GetComponent<ItemSell>().quantity);
            other.gameObject.SetActive(false);
        }
        else if(other.tag == "TutorialText")
		{
			SetTutorialTrigger (other.GetComponent<TutorialText> ().trigger);
		}
        else if (other.tag == "Bullet")
        {
            // A "Bullet" pickup adds an arrow at once; a landed "Projectile" adds it through the
            // floating image's callback.
            SoundManager.instance.RandomizeSfx(pickupSound);
            bullets++;
            other.gameObject.SetActive(false);
        }
        else if (other.tag == "Projectile" && !other.GetComponent<Bullet>().isFlying)
        {
            SoundManager.instance.RandomizeSfx(pickupSound);
            GameManager.instance.FloatingImage (other.GetComponent<SpriteRenderer> ().sprite, other.GetComponent<SpriteRenderer> ().color, other.transform.position, GameObject.Find ("UIWeapon"), AddBullet, 1);
            SetTutorialTrigger("PickUp");
            Destroy(other.gameObject);
        }
        else if (other.tag == "Misc")
        {
            // AddMisc also deactivates the item.
            SoundManager.instance.RandomizeSfx(pickupSound);
            AddMisc(other);
            SetTutorialTrigger("Misc");
        }
        else if (other.tag == "Gold")
        {
            SoundManager.instance.RandomizeSfx(pickupCoinSound);
            PickUpGold(other);
        }
        else if (other.tag == "GoldExplode" && other.gameObject.GetComponent<Equip>().pickUp)
        {
            SoundManager.instance.RandomizeSfx(pickupCoinSound);
            PickUpGold(other);
        }
        else if (HasMiscItem(MiscItems.GroundTime) && other.tag == "Floor")
        {
            if(other.GetComponent<Ground>().step)
            {
                stepFree = true;
            }
            else
            {
                stepFree = false;
            }
        }
        // Checked outside the chain above. A flying enemy arrow hits for 0.5 once: it is marked as
        // landed and destroyed so it cannot hit again.
        if (other.tag == "EnemyProjectile" && other.GetComponent<Bullet>().isFlying)
        {
            Debug.Log("te qqqq entra");
            other.gameObject.GetComponent<Bullet>().isFlying = false;
            OnHit(0.5f);
            Destroy(other.gameObject);
        }
    }

    /// <summary>
    /// The same reward as picking up a landed arrow, for callers outside the trigger path.
    /// </summary>
    public void PickUpArrow(GameObject other)
    {
		GameManager.instance.FloatingImage(other.GetComponent<SpriteRenderer>().sprite, other.GetComponent<SpriteRenderer>().color, other.transform.position, GameObject.Find("UIWeapon"), AddBullet, 1);
        Destroy(other.gameObject);
    }

    /// <summary>
    /// The callback amount is truncated, so 1.9 adds one arrow.
    /// </summary>
    public void AddBullet(float qt)
    {
        bullets += (int)qt;
    }

    /// <summary>
    /// Makes an inventory icon copying the item's sprite, type, texts, rarity and cost and flies it
    /// from the player's screen position. With the bag open it goes to its slot in the row,
    /// otherwise onto the UIArmor icon. Its originalPosition is always the row slot, (count + 1) *
    /// 84 px right of UIMiscBase, so the third item sits 252 px right. The icon and its type are
    /// added to UIMisc and items together.
    /// </summary>
    public void AddMisc(Collider2D other)
    {
        other.GetComponent<Misc>().GetItem();
        Vector3 pos = pauseOpen ? new Vector3(UIMiscBase.transform.position.x, UIMiscBase.transform.position.y, 0) + new Vector3((UIMisc.Count + 1) * 84, 0, 0) : UIArmor.transform.position;
        GameObject item = Instantiate(UIMiscBase, new Vector3(Camera.main.WorldToScreenPoint(transform.position).x, Camera.main.WorldToScreenPoint(transform.position).y), Quaternion.identity) as GameObject;
        item.GetComponent<Image>().sprite = other.GetComponent<SpriteRenderer>().sprite;
        item.GetComponent<Image>().color = other.GetComponent<SpriteRenderer>().color;
        item.transform.SetParent(UIArmor.transform);
        item.GetComponent<Misc>().type = other.GetComponent<Misc>().type;
        item.GetComponent<ItemSelectDescription>().SetStrings(other.GetComponent<ItemSelectDescription>());
        item.transform.localScale = new Vector3(1f, 1f);
        item.GetComponent<UIMiscClick>().isBlocked = false;
        item.GetComponent<UIMiscClick>().isActive = pauseOpen;
        item.GetComponent<UIMiscClick>().originalPosition = new Vector3(UIMiscBase.transform.position.x, UIMiscBase.transform.position.y, 0) + new Vector3((UIMisc.Count + 1) * 84, 0, 0);
        item.GetComponent<UIMiscClick>().MoveTo2(pos);
        item.GetComponent<ItemSell>().rarity = other.GetComponent<ItemSell>().rarity;
        item.GetComponent<ItemSell>().cost = other.GetComponent<ItemSell>().cost;
        if (other.GetComponent<ItemSelectDescription>().isOpenWindow)
        {
            OpenWindowInfo(other.gameObject);
        }
        else if (other.GetComponent<Potion>() != null)
        {
            item.AddComponent<Potion>();
            item.GetComponent<Potion>().effect = other.GetComponent<Potion>().effect;
            item.GetComponent<Potion>().colorName = other.GetComponent<Potion>().colorName;
            item.GetComponent<Potion>().colorNameEnglish = other.GetComponent<Potion>().colorNameEnglish;
            // The English text puts the colour before the description and the Portuguese text
            // after it.
            if (FindObjectOfType<SystemInfo>().lang == SystemLanguage.English)
            {
                SetMiscText("A " + item.GetComponent<Potion>().GetColorName() + " " + item.GetComponent<ItemSelectDescription>().GetDescription());
            }
            else
            {
                SetMiscText(item.GetComponent<ItemSelectDescription>().GetDescription() + " " + item.GetComponent<Potion>().colorName);
            }
        }
        else
        {
            SetMiscText(item.GetComponent<ItemSelectDescription>().GetDescription());
        }
		UIMisc.Add(item);
        items.Add(other.GetComponent<Misc>().type);

		other.gameObject.SetActive(false);
    }

	/// <summary>
	/// Records the step even on non-tutorial levels and when no message applies. holder, the
	/// previous step, lets a step fire only in order: Tutorial3's "RangedSelected" needs "Ranged"
	/// first. A repeat of the current step is dropped.
	/// </summary>
	public void SetTutorialTrigger(string trigger)
	{
		string holder = tutorialTrigger;
		if (holder == trigger) {
			return;
		}
		tutorialTrigger = trigger;
		if (levelName == "Tutorial1") {
			if (trigger == "Load") {
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "Tap the blue area to move." : "Toque na area azul para se mover.");
			}
			if (trigger == "Teleport") {
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "Enter the teleporter to advance to the next level." : "Entre no teleportador para avançar para o próximo nível.");
			}
		}
		if (levelName == "Tutorial2") {
			if (trigger == "Adaga") {
				if (holder == "Load1" || holder == "Tutorial2") {
					OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "Tap the dagger to select it." : "Toque na adaga para seleciona-la.");
					tutorialRoutine = SizeUpDown (UIWeapon.gameObject);
					StartCoroutine (tutorialRoutine);
				}
			}
			if (trigger == "Attack") {
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "Tap the red area to attack." : "Toque na area vermelha para atacar.");
			}
			// This step sets isInitializing so clicks stop until Fire1, which Update turns into
			// "Hit2" and then clears.
			if (trigger == "Hit" && holder == "Attack") {
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "When you attack, the enemies counter-attack." : "Quando voce ataca, o inimigo contra-ataca.");
				isInitializing = true;
			}
			if (trigger == "Hit2") {
				arrowShield.SetActive (true);
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "Each shield increases your chance of blocking the counter-attack." : "Cada escudo aumenta suas chances de defender o contra-ataque.");
			}
		}
		if (levelName == "Tutorial3") {
			if (trigger == "Ranged" && holder == "Load1") {
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "Tap the dagger and then the bow and arrow." : "Toque na adaga e então no arco e flecha.");
				tutorialRoutine = SizeUpDown (UIWeapon.gameObject);
				StartCoroutine (tutorialRoutine);
			}
			if (trigger == "RangedSelected" && holder == "Ranged") {
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "Attack the enemy." : "Ataque o inimigo.");
			}
			if (trigger == "Kill") {
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "Pick up your arrow." : "Pegue sua flecha de volta.");
			}
			if (trigger == "PickUp") {
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "You won't be counter-attacked if you attack with your bow." : "Você não e contra-atacado ao atacar com seu arco e flecha.");
			}
		}
		if (levelName == "Tutorial4") {
			if (trigger == "Load1") {
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "Tap the watch to pass turns until the enemy gets closer." : "Toque no relógio para passar turnos até o inimigo se aproximar.");
				tutorialRoutine = SizeUpDown (GameObject.Find ("TimeImage"));
				StartCoroutine (tutorialRoutine);
			}
			if (trigger == "Watch" && holder == "Load1") {
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "Tap over the enemy to see its health and movement." : "Toque sobre o inimigo para ver sua vida e movimento.");
				tutorialRoutine = SizeUpDown (GameObject.Find ("TimeImage"));
				StartCoroutine (tutorialRoutine);
			}
			if (trigger == "TapEnemy") {
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "When the enemy is brighter, he will move/attack on the next turn." : "Quando o inimigo está iluminado, ele ira se mover/atacar no proximo turno.");
				tutorialRoutine = SizeUpDown (GameObject.Find ("TimeImage"));
				StartCoroutine (tutorialRoutine);
			}
			if (trigger == "Hit" && holder == "TapEnemy") {
				StopCoroutine (tutorialRoutine);
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "But it will counter-attack you even if he is on cooldown." : "Caso voce ataque-o mesmo estando escurecido, ele ira te contra-atacar.");
			}
			if (trigger == "Kill") {
				Camera.main.GetComponent<CameraFollow> ().target = transform;
			}
		}
		if (levelName == "Tutorial5") {
			if (trigger == "Load1") {
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "Your vision range increases with fuel amount." : "A quantia de combustível interfere na area de visão.");
			}
			// The exit appears only once fuel is 300 or more.
			if (trigger == "Walk" && lampFuel >= 300) {
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "You lose fuel by doing actions." : "Você perde combustível fazendo ações");
				GameManager.instance.boardScript.exitInstance.SetActive (true);
			}
		}
		if (levelName == "Tutorial6") {
			if (trigger == "Load1") {
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "Open chests to find items." : "Abra baús para encontrar itens.");
			}
			if (trigger == "Walk" && holder == "Misc") {
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "Open the inventory." : "Abra o inventário.");
				tutorialRoutine = SizeUpDown (UIArmor.gameObject);
				StartCoroutine (tutorialRoutine);
			}
			// Points the pulse at the first inventory icon, so UIMisc must hold at least one entry
			// when this step fires.
			if (trigger == "Inventario") {
				StopCoroutine (tutorialRoutine);
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "Tap the item to view its description." : "Toque sobre o item para ver sua descrição.");
				tutorialRoutine = SizeUpDown (UIMisc [0].gameObject);
				StartCoroutine (tutorialRoutine);
			}
			if (trigger == "Walk" && holder == "Active") {
				OpenWindowInfoTutorial (FindObjectOfType<SystemInfo> () == null || FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English ? "Use the Active Item." : "Use o Item Ativo.");
				tutorialRoutine = SizeUpDown (UIActive.gameObject);
				StartCoroutine (tutorialRoutine);
			}
		}
	}

    /// <summary>
    /// Stops the current pulse; the element keeps whatever scale it had reached.
    /// </summary>
    public void StopTutorialRoutine()
    {
        StopCoroutine(tutorialRoutine);
    }

    /// <summary>
    /// An endless pulse: 10 frames toward three times the current scale, then 10 frames toward a
    /// third of it, at 5 units per second each. The start scale comes back only when both halves
    /// see the same frame times, and stopping mid-cycle leaves the element resized.
    /// </summary>
    private IEnumerator SizeUpDown(GameObject t)
    {
        while (true)
        {
            int cont = 0;
            while (cont < 10)
            {
                cont++;
                Vector3 newSize = Vector3.MoveTowards(t.transform.localScale, t.transform.localScale * 3f, 5f * Time.deltaTime);
                t.transform.localScale = newSize;
                yield return null;
            }
            while (cont < 20)
            {
                cont++;
                Vector3 newSize = Vector3.MoveTowards(t.transform.localScale, t.transform.localScale / 3f, 5f * Time.deltaTime);
                t.transform.localScale = newSize;
                yield return null;
            }
            yield return null;
        }
    }
    /// <summary>
    /// Removes one inventory icon. The later icons each take their predecessor's slot, and they
    /// glide there only while the bag is open. The loop runs from the end downward so each icon
    /// copies its predecessor's slot before that slot is overwritten: removing index 1 of 4 moves 3
    /// into 2's slot and 2 into 1's. items loses the first entry of that type.
    /// </summary>
    public void RemoveMisc(GameObject m)
    {
        for (int i = 0; i < UIMisc.Count; i++)
        {
            if (UIMisc[i] == m)
            {
                for (int j = UIMisc.Count - 1; j > i; j--)
                {
                    if (pauseOpen)
                    {
						UIMisc[j].GetComponent<UIMiscClick>().MoveTo2(UIMisc[j-1].transform.position);
                    }
                    UIMisc[j].GetComponent<UIMiscClick>().originalPosition = UIMisc[j - 1].GetComponent<UIMiscClick>().originalPosition;
                }
                items.Remove(UIMisc[i].GetComponent<Misc>().type);
                Destroy(UIMisc[i]);
                UIMisc.RemoveAt(i);
                return;
            }
        }
    }
    /// <summary>
    /// Same as the overload above, found by type, but it always moves the later icons; it does
    /// nothing if no icon has that type.
    /// </summary>
    public void RemoveMisc(MiscItems m)
    {
        for (int i = 0; i < UIMisc.Count; i++)
        {
			if (UIMisc[i].GetComponent<Misc>().type == m)
            {
                for (int j = UIMisc.Count - 1; j > i; j--)
                {
					UIMisc[j].GetComponent<UIMiscClick> ().MoveTo2 (UIMisc[j-1].transform.position);
					UIMisc[j].GetComponent<UIMiscClick> ().originalPosition = UIMisc[j - 1].GetComponent<UIMiscClick>().originalPosition;
                }
                items.Remove(UIMisc[i].GetComponent<Misc>().type);
                Destroy(UIMisc[i]);
                UIMisc.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// The amount is truncated first; Nuclear then adds a truncated quarter, so 10 gives 12 and 5
    /// gives 6.
    /// </summary>
    public void AddFuel(float qt)
    {
        lampFuel += (int)qt;
        if (HasMiscItem(MiscItems.Nuclear))
        {
            lampFuel += (int)(qt * 0.25f);
        }
        UpdateTexts();
    }

    /// <summary>
    /// Fuel never goes below 0.
    /// </summary>
    public void RemoveFuel(int qt)
    {
        lampFuel -= qt;
        if (lampFuel < 0)
        {
            lampFuel = 0;
        }
    }

    /// <summary>
    /// Lifesteal heals 0.5 on a 10 percent roll, which Clover or Relic can raise, and pulses its
    /// icon.
    /// </summary>
    public void OnAttack()
    {
        if (HasMiscItem(MiscItems.Lifesteal) && GetChances(10))
        {
            Heal(0.5f, false);
            MiscItemSmoothSize(MiscItems.Lifesteal);
        }
    }

    /// <summary>
    /// Wallet multiplies the amount by 1.25 and AddGold truncates it when the image lands, so 5
    /// gold gives 6. The label refreshes now but changes only at the landing.
    /// </summary>
    public void PickUpGold(Collider2D other)
    {
        float qt = other.GetComponent<Gold>().qt;
        if (HasMiscItem(MiscItems.Wallet))
        {
            qt *= 1.25f;
        }
        GameManager.instance.FloatingImage(other.GetComponent<SpriteRenderer>().sprite, other.GetComponent<SpriteRenderer>().color, other.transform.position, GameObject.Find("GoldImage"), AddGold, qt);
        other.gameObject.SetActive(false);
        UpdateTexts();
    }

    public void PickUpFuel(Collider2D other)
    {
        float qt = other.GetComponent<ItemSell>().quantity;
        GameManager.instance.FloatingImage(other.GetComponent<SpriteRenderer>().sprite, other.GetComponent<SpriteRenderer>().color, other.transform.position, GameObject.Find("FuelImage"), AddFuel, qt);
        other.gameObject.SetActive(false);
        UpdateTexts();
    }

    /// <summary>
    /// Negative amounts spend gold (ExplosiveGold uses -1). The amount and the new total are passed
    /// to SystemInfo when one exists.
    /// </summary>
    public void AddGold(float qt)
    {
        gold += (int)qt;
        UpdateTexts();
        if (FindObjectOfType<SystemInfo>() != null)
        {
            FindObjectOfType<SystemInfo>().AddGold((int)qt, gold);
        }
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so the Sapling test is one combined condition: a carried
    /// Sapling counts as m only when saplingEffect equals m.
    /// </summary>
    public bool HasMiscItem(MiscItems m)
    {
        if (items.Contains(m) || items.Contains(MiscItems.Sapling) && saplingEffect == m)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Pulses the first icon of that type, found through its index in items, so only real items
    /// pulse and never the one a Sapling copies.
    /// </summary>
    public void MiscItemSmoothSize(MiscItems m)
    {
        if (items.Contains(m))
        {
            StartCoroutine(SmoothSize(UIMisc[items.FindIndex(x => x == m)]));
        }
    }

    /// <summary>
    /// Runs when a move is blocked by go and handles whatever blocked it. Paid NPCs charge and
    /// double their price on each use, 10 then 20 then 40, and do nothing without enough gold. The
    /// chance NPCs reset to 15 on a win and gain 10 on a loss, and the Gambler item wins every
    /// time. Levers, chests, locked doors and the exit each take their own action.
    /// </summary>
    protected override void OnCantMove(GameObject go)
    {
        if (go.tag == "NPC")
        {
            if (go.GetComponent<NPC>().type == NPCType.Enchanter)
            {
                // Returning here skips EndTurn, so a refused purchase costs no turn.
                if (gold < go.GetComponent<NPC>().cost)
                {
                    return;
                }
                FindObjectOfType<SystemInfo>().AddGamble(go.GetComponent<NPC>().cost);
                gold -= go.GetComponent<NPC>().cost;
                GameManager.instance.FloatingText("-" + go.GetComponent<NPC>().cost, Color.yellow, transform.position);
                UpdateTexts();
                go.GetComponent<NPC>().cost *= 2;
                go.GetComponent<NPC>().UpdateText();
                Camera.main.GetComponent<CameraFollow>().Shake();
                weapon.GetComponent<Weapon>().ChangeMaterial(UIWeapon);
                SetMiscText("Mude o encantamento de sua arma");
            }
            if (go.GetComponent<NPC>().type == NPCType.Evil)
            {
                Camera.main.GetComponent<CameraFollow>().Shake();
                OnHit(0.5f);
                if (GetChances(go.GetComponent<NPC>().chance) || HasMiscItem(MiscItems.Gambler))
                {
                    GameManager.instance.boardScript.SpawnItem(go.transform.position - new Vector3(0, 0));
                    go.GetComponent<NPC>().chance = 15;
                }
                else
                {
                    go.GetComponent<NPC>().chance += 10;
                }
                SetMiscText("Chance de ganhar um item, ao custo de vida");
            }
            if (go.GetComponent<NPC>().type == NPCType.Gambler)
            {
                if (gold < go.GetComponent<NPC>().cost)
                {
                    return;
                }
                FindObjectOfType<SystemInfo>().AddGamble(go.GetComponent<NPC>().cost);
                GameManager.instance.FloatingText("-" + go.GetComponent<NPC>().cost, Color.yellow, transform.position);
                gold -= go.GetComponent<NPC>().cost;
                UpdateTexts();
                go.GetComponent<NPC>().cost *= 2;
                go.GetComponent<NPC>().UpdateText();
                Camera.main.GetComponent<CameraFollow>().Shake();
                if (GetChances(go.GetComponent<NPC>().chance) || HasMiscItem(MiscItems.Gambler))
                {
                    GameManager.instance.boardScript.SpawnItem(go.transform.position - new Vector3(0, 0));
                    go.GetComponent<NPC>().chance = 15;
                }
                else
                {
                    go.GetComponent<NPC>().chance += 10;
                }
                SetMiscText("Chance de ganhar um item");
            }
            if (go.GetComponent<NPC>().type == NPCType.Consumable)
            {
                if (gold < go.GetComponent<NPC>().cost)
                {
                    return;
                }
                FindObjectOfType<SystemInfo>().AddGamble(go.GetComponent<NPC>().cost);
                GameManager.instance.FloatingText("-" + go.GetComponent<NPC>().cost, Color.yellow, transform.position);
                gold -= go.GetComponent<NPC>().cost;
                UpdateTexts();
                go.GetComponent<NPC>().cost *= 2;
                go.GetComponent<NPC>().UpdateText();
                Camera.main.GetComponent<CameraFollow>().Shake();
                GameManager.instance.boardScript.SpawnConsumable(go.transform.position - new Vector3(0, 0));
                SetMiscText("Maquina dos Consumiveis");
            }
            EndTurn();
        }
        else if (go.tag == "Lever")
        {
            go.transform.eulerAngles = new Vector3(0, 180f);
            go.GetComponent<Lever>().RemoveWall();
            SetMiscText("A entrada secreta foi aberta");
            EndTurn();
        }
		else if (go.tag == "Chest")
		{
            // The Tutorial6 chest gives a fixed tutorial item; other levels roll from the chest
            // table.
            if (levelName == "Tutorial6") {
				GameManager.instance.boardScript.SpawnItemTutorial (go.transform.position);
			} else {
                GameManager.instance.boardScript.SpawnItemFromChest(go.transform.position);
			}
			Destroy (go);
			SetRange ();
			EndTurn ();
		}
        else if (go.tag == "ChestGold")
        {
            // Key flies to the chest and uses itself up through the callback. Without a Key,
            // Lockpick opens it immediately.
            if (HasMiscItem(MiscItems.Key))
            {
                GameManager.instance.FloatingImageToWorld(GetMiscObj(MiscItems.Key).GetComponent<Image>().sprite, GetMiscObj(MiscItems.Key).GetComponent<Image>().color, Camera.main.ScreenToWorldPoint(GetMiscObj(MiscItems.Key).transform.position), go, DestroyAndRemoveFromMapChest, go);
            }
            else if (HasMiscItem(MiscItems.Lockpick))
            {
                DestroyAndRemoveFromMapChest(go);
            }

        }
        else if (go.tag == "SecretWall")
        {
            // The Key icon is hidden first and then flies to the door; DestroyAndRemoveFromMap
            // removes it when the image arrives.
            if (HasMiscItem(MiscItems.Key))
            {
                GetMiscObj(MiscItems.Key).SetActive(false);
                GameManager.instance.FloatingImageToWorld(GetMiscObj(MiscItems.Key).GetComponent<Image>().sprite, GetMiscObj(MiscItems.Key).GetComponent<Image>().color, Camera.main.ScreenToWorldPoint(GetMiscObj(MiscItems.Key).transform.position), go, DestroyAndRemoveFromMap, go);
            }
            else if (HasMiscItem(MiscItems.Lockpick))
            {
                DestroyAndRemoveFromMap(go);
            }
        }
        else if (go.tag == "Exit")
        {
            // isInitializing holds input until NextLevel runs 1.5 s later.
            isInitializing = true;
            Invoke("NextLevel", 1.5f);
            animator.SetTrigger("playerBeamBackwards");
        }
    }

    /// <summary>
    /// Clears the map cell before destroying the door so the board no longer blocks it. RemoveMisc
    /// finds nothing on the Lockpick path, so no icon is lost then.
    /// </summary>
    public void DestroyAndRemoveFromMap(GameObject g)
    {
        GameManager.instance.boardScript.RemoveBlock((int)g.transform.position.x, (int)g.transform.position.y);
        Destroy(g);
        RemoveMisc(MiscItems.Key);
        EndTurn();
    }

    public void DestroyAndRemoveFromMapChest(GameObject g)
    {
        RemoveMisc(MiscItems.Key);
        GameManager.instance.boardScript.SpawnItemFromChestGold(g.transform.position);
        Destroy(g);
        EndTurn();
    }

    /// <summary>
    /// Returns the first icon of that type, or null when none is held.
    /// </summary>
    public GameObject GetMiscObj(MiscItems m)
    {
        for (int i = 0; i < UIMisc.Count; i++)
        {
            if (UIMisc[i].GetComponent<Misc>().type == m)
            {
                return UIMisc[i];
            }
        }
        return null;
    }

    private void Restart()
    {
    }

    /// <summary>
    /// Lets other objects trigger the end-of-move steps, which are protected here.
    /// </summary>
    public void OutsideFinishMoving()
    {
        OnFinishMoving();
    }

    /// <summary>
    /// Hits each enemy directly above, below, left or right for 0.5, skipping enemies whose
    /// movementSpeedA is 0.
    /// </summary>
    public void OnMoveStab()
    {
        if (AttemptClick<Enemy>(0, 1) != null && AttemptClick<Enemy>(0, 1).GetComponent<Enemy>().movementSpeedA != 0)
        {
            AttemptClick<Enemy>(0, 1).GetComponent<Enemy>().OnHit(0.5f);
        }
        if (AttemptClick<Enemy>(0, -1) != null && AttemptClick<Enemy>(0, -1).GetComponent<Enemy>().movementSpeedA != 0)
        {
            AttemptClick<Enemy>(0, -1).GetComponent<Enemy>().OnHit(0.5f);
        }
        if (AttemptClick<Enemy>(1, 0) != null && AttemptClick<Enemy>(1, 0).GetComponent<Enemy>().movementSpeedA != 0)
        {
            AttemptClick<Enemy>(1, 0).GetComponent<Enemy>().OnHit(0.5f);
        }
        if (AttemptClick<Enemy>(-1, 0) != null && AttemptClick<Enemy>(-1, 0).GetComponent<Enemy>().movementSpeedA != 0)
        {
            AttemptClick<Enemy>(-1, 0).GetComponent<Enemy>().OnHit(0.5f);
        }
    }

    /// <summary>
    /// The end-of-move steps. The Sapling gets a new random item from all enum values, the boots
    /// refresh, 0.5 shield comes back, and the turn ends before the base call. The markers and
    /// shadows are then rebuilt for the new cell, and the magnets collect gold or fuel that is not
    /// in shadow.
    /// </summary>
    protected override void OnFinishMoving()
    {
        if (HasMiscItem(MiscItems.Sapling))
        {
            saplingEffect = (MiscItems)Random.Range(0, System.Enum.GetValues(typeof(MiscItems)).Length);
        }
        // && binds first: Tutorial5 sends "Walk" only with 300 fuel or more, while Tutorial6 sends
        // it on every move.
        if (levelName == "Tutorial5" && lampFuel >= 300 || levelName == "Tutorial6")
        {
            SetTutorialTrigger("Walk");
        }
        boots.GetComponent<Boots>().Refresh();
		AddShield (0.5f, false);
        if (HasMiscItem (MiscItems.SpikyShoes)) {
			OnMoveStab ();
		}
		EndTurn ();
		base.OnFinishMoving ();
        SetRange();
        GameManager.instance.boardScript.ComputeShadows();
        FindObjectOfType<Arrow>().OnMove();
        if (HasMiscItem(MiscItems.Magnet))
        {
            Gold[] gg = FindObjectsOfType<Gold>();
            for (int i = 0; i < gg.Length; i++)
            {
				if (!GameManager.instance.boardScript.OnShadow(new Vector2(gg[i].transform.position.x, gg[i].transform.position.y)))
                {
                    PickUpGold(gg[i].GetComponent<Collider2D>());
                }
            }
            // The pulse depends on any gold existing, not on any being collected this move.
            if (gg.Length > 0)
            {
                MiscItemSmoothSize(MiscItems.Magnet);
            }
        }
        if (HasMiscItem(MiscItems.MagnetFuel))
        {
            GameObject[] gg = GameObject.FindGameObjectsWithTag("Fuel");
            for (int i = 0; i < gg.Length; i++)
            {
				if (!GameManager.instance.boardScript.OnShadow(new Vector2(gg[i].transform.position.x, gg[i].transform.position.y)))
                {
                    PickUpFuel(gg[i].GetComponent<Collider2D>());
                }
            }
            if (gg.Length > 0)
            {
                MiscItemSmoothSize(MiscItems.MagnetFuel);
            }
        }
    }

    /// <summary>
    /// Grows the element toward scale 2 for 15 frames and then back toward scale 1 for 15 frames,
    /// moving 5 units per second; the targets are absolute, so repeated pulses do not keep growing
    /// it.
    /// </summary>
    protected IEnumerator SmoothSize(GameObject g)
    {
        int cont = 0;
        while (cont < 15)
        {
            cont++;
            Vector3 newSize = Vector3.MoveTowards(g.transform.localScale, new Vector3(2f, 2f, 0), 5f * Time.deltaTime);
            g.transform.localScale = newSize;
            yield return null;
        }
        while (cont < 30)
        {
            cont++;
            Vector3 newSize = Vector3.MoveTowards(g.transform.localScale, new Vector3(1f, 1f, 0), 5f * Time.deltaTime);
            g.transform.localScale = newSize;
            yield return null;
        }
    }

    /// <summary>
    /// In move mode every enemy HUD is hidden. With a weapon tool, enemies standing on a marker get
    /// their HUD shown, and enemies elsewhere keep their current HUD state.
    /// </summary>
    public void EnemyAroundActivate()
    {
        if (!usingGun)
        {
            foreach (Enemy e in GameManager.instance.enemies)
            {
                e.DisableHUD();
            }
            return;
        }
        // Null marker slots leave the default (0,0,0) in hold and match no enemy.
        Vector3[] hold = new Vector3[weaponRange.Length];
        for (int i = 0; i < weaponRange.Length; i++)
        {
            if (weaponRange[i] != null)
            {
                hold[i] = weaponRange[i].transform.position;
            }
        }
        for (int i = 0; i < GameManager.instance.enemies.Count; i++)
        {
            Enemy e = GameManager.instance.enemies[i];
            if (weaponRange.Length <= 0) 
            {
                return;
            }
            for (int j = 0; j < weaponRange.Length; j++)
            {
                if (weaponRange[j] != null && e.transform.position.x == hold[j].x)
                {
                    if (e.transform.position.y == hold[j].y)
                    {
                        e.EnableHUD();
                    }
                }
            }
        }
    }

    /// <summary>
    /// If no visible enemy stands on any marker after an attack, the tool falls back to moving, so
    /// killing the last enemy in reach brings back the move markers without a manual swap.
    /// </summary>
    public void EnemyAround()
    {
        bool enemy = false;
        Vector3[] hold = new Vector3[weaponRange.Length];
        for (int i = 0; i < weaponRange.Length; i++)
        {
            if (weaponRange[i] != null)
            {
                hold[i] = weaponRange[i].transform.position;
            }
        }
        for (int i = 0; i < GameManager.instance.enemies.Count; i++)
        {
            Enemy e = GameManager.instance.enemies[i];
            if (weaponRange.Length <= 0)
            {
                return;
            }
            for (int j = 0; j < weaponRange.Length; j++)
            {
                if (weaponRange[j] != null && e.transform.position.x == hold[j].x)
                {
                    if (e.transform.position.y == hold[j].y && !e.isShadow)
                    {
                        enemy = true;
                        break;
                    }
                }
            }
        }
        if (!enemy)
        {
            usingGun = false;
            UpdateUIAction();
        }
    }

    /// <summary>
    /// endHold is moved with the player, then shadows and markers are rebuilt for the new cell, and
    /// the tutorial "Load1" step follows 1 s later.
    /// </summary>
    public void SetPositionSetup(Vector3 pos)
    {
        transform.position = pos;
        endHold = (Vector2)transform.position;
        GameManager.instance.boardScript.ComputeShadows();
        SetRange();
        Invoke("SetTriggerLoad", 1);
    }

    public void SetTriggerLoad()
    {
        SetTutorialTrigger("Load1");
    }

    /// <summary>
    /// The same placement without the tutorial step; SetPositionTP below does the same.
    /// </summary>
    public void SetPosition(Vector3 pos)
    {
        transform.position = pos;
        endHold = (Vector2)transform.position;
        GameManager.instance.boardScript.ComputeShadows();
        SetRange();
    }

    public void SetPositionTP(Vector3 pos)
    {
        transform.position = pos;
        endHold = (Vector2)transform.position;
        GameManager.instance.boardScript.ComputeShadows();
        SetRange();
    }

    /// <summary>
    /// Running out of food or health is checked here. An Ankh is consumed before the death screen
    /// is shown: Ankh leaves 1 of 1 HP, fuel 50 and +1 damage. Ankh2 is checked only when there is
    /// no Ankh, and leaves 0.5 of 1 HP, fuel 0 and +3 damage. Once the score window shows, later
    /// hits count no further death.
    /// </summary>
    private void CheckIfGameOver()
    {
        if ((food <= 0 || hp <= 0) && !windowScore.activeSelf)
        {
            if (HasMiscItem(MiscItems.Ankh))
            {
                // The UI icon is found through the matching index in items. This relies on UIMisc
                // and items being appended and removed together so their indices stay aligned. A
                // Sapling standing in for the Ankh has no Ankh icon to give up.
                if (items.Contains(MiscItems.Ankh))
                    RemoveMisc(UIMisc[items.FindIndex(x => x == MiscItems.Ankh)]);
                hpMax = 1;
                hp = 1;
                GetComponent<HealthBar>().SetHPMax(1);
                lampFuel = 50;
                GetComponent<HealthBar>().UpdateHP(hp);
                extraDamage++;
                return;
            }
            if (HasMiscItem(MiscItems.Ankh2))
            {
                if (items.Contains(MiscItems.Ankh2))
                    RemoveMisc(UIMisc[items.FindIndex(x => x == MiscItems.Ankh2)]);
                hpMax = 1;
                hp = 0.5f;
                GetComponent<HealthBar>().SetHPMax(1);
                lampFuel = 0;
                GetComponent<HealthBar>().UpdateHP(hp);
                extraDamage += 3;
                return;
            }
            SoundManager.instance.RandomizeSfx(gameOverSound);
            GameManager.instance.SetMiscText("Voce morreu");
            animator.SetTrigger("playerBeamBackwards");
            isInitializing = true;
            FindObjectOfType<SystemInfo>().AddDeath();
            StartCoroutine(SetWindowScore(false));
        }
    }

    /// <summary>
    /// Writes "Dead" directly instead of through SetTutorialTrigger, so no tutorial text appears,
    /// and the next Fire1 in Update returns to Main.
    /// </summary>
    public void LoadMainDie()
    {
        GetComponent<SpriteRenderer>().sortingLayerName = "Default";
        isInitializing = true;
        tutorialTrigger = "Dead";
    }

    /// <summary>
    /// Cycles 0, 1, 2 and back to 0, skipping the bow when there are no arrows: at tool 1 with 0
    /// arrows the next value is 0. The icon then shows the tool the next swap will choose.
    /// </summary>
    public void SwapAction()
    {
        if (tutorialTrigger == "Adaga")
        {
            SetTutorialTrigger("Attack");
            if (tutorialRoutine != null)
            {
                StopCoroutine(tutorialRoutine);
            }
        }
        tool++;
        if (tool > 2 || tool > 1 && bullets <= 0)
        {
            tool = 0;
        }
        if (!usingGun)
        {
			UIWeapon.sprite = weapon.GetComponent<SpriteRenderer> ().sprite;
			UIWeapon.color = weapon.GetComponent<SpriteRenderer>().color;
			UpdateKill();
		}
        else if (tool == 1 && bullets > 0)
        {
            UIWeapon.sprite = bow.GetComponent<SpriteRenderer>().sprite;
            UIWeapon.color = bow.GetComponent<SpriteRenderer>().color;
        }
        else
        {
            // Only the Tutorial3 step reaches this with tutorialRoutine set; StopCoroutine ends
            // the pulse there.
            if (levelName == "Tutorial3")
            {
                SetTutorialTrigger("RangedSelected");
                StopCoroutine(tutorialRoutine);
            }
            UIWeapon.sprite = boots.GetComponent<SpriteRenderer>().sprite;
            UIWeapon.color = boots.GetComponent<SpriteRenderer>().color;
        }
        SetRange();
		EnemyAroundActivate();
    }

    /// <summary>
    /// The kill counts for the weapon and for the score window, and Stealth gives 7 turns of
    /// stealth.
    /// </summary>
    public void AddKill()
    {
        weapon.GetComponent<Weapon>().AddKill();
        if (HasMiscItem(MiscItems.Stealth))
        {
            Stealth(7);
        }
        enemiesKilled++;
    }

    /// <summary>
    /// Shows the same next-tool icon as SwapAction and rebuilds the markers. A missing weapon, bow
    /// or boots returns early and skips SetRange.
    /// </summary>
    public void UpdateUIAction()
    {
        if (!usingGun)
        {
            if (weapon == null)
            {
                return;
            }
			UIWeapon.sprite = weapon.GetComponent<SpriteRenderer>().sprite;
			UIWeapon.color = weapon.GetComponent<SpriteRenderer>().color;
            UpdateKill();
        }
		else
        {
			if (tool == 1) {
				if (bow == null) {
					return;
				}
				UIWeapon.sprite = bow.GetComponent<SpriteRenderer>().sprite;
				UIWeapon.color = bow.GetComponent<SpriteRenderer>().color;
			}
			if (tool == 2) {
				if (boots == null) {
					return;
				}
				UIWeapon.sprite = boots.GetComponent<SpriteRenderer>().sprite;
				UIWeapon.color = boots.GetComponent<SpriteRenderer>().color;
			}
        }
        SetRange();
    }

    /// <summary>
    /// Costs 1 fuel even in timed mode, since it calls RemoveFuel directly, and recomputes shadows
    /// before ending the turn.
    /// </summary>
    public void SkipTurn()
    {
        if (levelName == "Tutorial4")
        {
            SetTutorialTrigger("Watch");
        }
        RemoveFuel(1);
        UpdateTexts();
        GameManager.instance.boardScript.ComputeShadows();
        EndTurn();
    }

    /// <summary>
    /// Hands the turn away and ticks every per-turn counter. The sprite goes back to white only
    /// once stealth and invincibility are both over, so neither tint is cleared while the other
    /// lasts.
    /// </summary>
    public void EndTurn()
    {
        GameManager.instance.playersTurn = false;
        if (stealth > 0)
        {
            stealth--;
        }
        if (invincible > 0)
        {
            invincible--;
        }
        if (stealth <= 0 && invincible <= 0)
        {
			GetComponent<SpriteRenderer>().color = Color.white;
        }
        if (activeItem != null)
        {
            activeItem.GetComponent<ActiveItem>().UpdateTurn();
            ActiveButtonCheck();
        }
        GetComponent<DebuffBar>().Turn();
    }

    /// <summary>
    /// Poison deals 0.5 through OnHit at the start of each turn, so it can kill and it triggers
    /// HeartFuel, HeartGold and Berserker.
    /// </summary>
    public void BeginTurn()
    {
        if (poison > 0)
        {
            poison--;
            OnHit(0.5f, DamageType.Poison);
        }
        if (attacked)
        {
            attacked = false;
            EnemyAround();
        }
    }

    /// <summary>
    /// The button stays disabled while the cooldown is above 0.
    /// </summary>
    public void ActiveButtonCheck()
    {
        cooldownText.text = activeItem.GetComponent<ActiveItem>().CDAtual + "";
        if (activeItem.GetComponent<ActiveItem>().CDAtual > 0)
        {
            UIActive.GetComponent<Button>().interactable = false;
        }
        else
        {
            UIActive.GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Opens or closes the bag. Opening spreads the icons to their row slots; closing stacks them
    /// back on UIArmor, clears selections and restores their colours.
    /// </summary>
    public void OpenPause()
    {
        if (levelName == "Tutorial6")
        {
            SetTutorialTrigger("Inventario");
        }
        UIArmor.GetComponent<BagOpen>().OpenClose();
        pauseOpen = !pauseOpen;
        if (pauseOpen)
        {
            for (int i = 0; i < UIMisc.Count; i++)
            {
                GameObject g = UIMisc[i];
                g.GetComponent<UIMiscClick>().MoveTo(g.GetComponent<UIMiscClick>().originalPosition);
            }
        }
        else
        {
            for (int i = 0; i < UIMisc.Count; i++)
            {
                GameObject g = UIMisc[i];
                g.GetComponent<UIMiscClick>().MoveTo(UIArmor.transform.position);
                UIMisc[i].GetComponent<UIMiscClick>().selected = false;
                UIMisc[i].GetComponent<Image>().color = UIMisc[i].GetComponent<UIMiscClick>().oldColor;
            }
            ClearMiscText();
        }
    }

    /// <summary>
    /// Clears every inventory selection and the status text; AttemptMove calls it before each step.
    /// </summary>
    public void SetMiscFalse()
    {
        for (int i = 0; i < UIMisc.Count; i++)
        {
            UIMisc[i].GetComponent<UIMiscClick>().selected = false;
            UIMisc[i].GetComponent<Image>().color = UIMisc[i].GetComponent<UIMiscClick>().oldColor;
        }
        ClearMiscText();
    }
}
