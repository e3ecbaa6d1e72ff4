/*
 * Runs the quest and loot-box screen. Start fills level, XP bar, box count, top score and one
 * panel per quest from SystemInfo, and a "surprisebox" purchase adds a box. Opening a box follows
 * isWaitingForClick: OpenBox sets 1, SizeUpWithSpawn sets 2, and a click at 2 reveals the item and
 * sets 3. A click at 3 sends the box and item away and sets 4, and the item's arrival in MoveCR
 * resets to 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Soomla.Store;

/// <summary>
/// Wraps the Text widgets of one quest row. SetTexts adds "Lvl." and "XP" around the numbers, while
/// the constructor writes the bare level and leaves exp alone.
/// </summary>
[Serializable]
public class QuestText
{
	public Text name;
	public Text level;
	public Text description;
	public Text need;
	public Text exp;
	public QuestText(string name, int level, string description,string need){
		this.name.text = name;
		this.level.text = level +string.Empty;
		this.description.text = description;
		this.need.text = need;
	}

	public void SetTexts(string name, int level, string description,string need, string exp){
		this.name.text = name;
		this.level.text = "Lvl."+level;
		this.description.text = description;
		this.need.text = need;
		this.exp.text = exp+"XP";
	}
}

public class QuestMenu : MonoBehaviour {

	public QuestText[] quests;
	public GameObject barraFill;
	public Text level;
	public Text xp;
	public Text boxCount;
	public GameObject boxImage;
	private List<GameObject> itemList;
	public GameObject openParticle;
	public GameObject backAlpha;
	public GameObject item;
	public GameObject lightFundo;
	public List<GameObject> questInfos;
	public Sprite boxImageOpen;
	public Sprite boxImageTampa;
	public Sprite boxImageClose;
	Vector3 sizeBox;
	Vector3 posBox;
	Vector3 posItem;
	int isWaitingForClick = 0;
	void Awake() {
		StoreEvents.OnSoomlaStoreInitialized += onSoomlaStoreInitialized;
		StoreEvents.OnMarketPurchase += onMarketPurchase;
		SoomlaStore.Initialize(new GameAssets());
	}

	// The store's events outlive the scene, so a closed Quest screen stops listening.
	void OnDestroy() {
		StoreEvents.OnSoomlaStoreInitialized -= onSoomlaStoreInitialized;
		StoreEvents.OnMarketPurchase -= onMarketPurchase;
	}
	
	public void ShowAd(){
    }

	// Use this for initialization
	void Start ()
	{
		backAlpha.SetActive(false);
		itemList = new List<GameObject>();
		SystemInfo s = GameObject.FindObjectOfType<SystemInfo>();
		level.text = s.lvl+"";
		boxCount.text = s.boxes+"";
		xp.text = s.xpAtual+"/"+s.xpNextLevel;
		// The fill bar is 138 units wide at full XP: 50 of 100 XP gives an x scale of 69.
		barraFill.transform.localScale = new Vector3(138f/s.xpNextLevel*s.xpAtual, 1);
		sizeBox = boxImage.transform.localScale;
		posBox = boxImage.transform.position;
		posItem = item.transform.position;
		int top = PlayerPrefs.GetInt("TopScore");
		GameObject.Find("TopScoreText").GetComponent<Text>().text = (s.lang == SystemLanguage.English?"Top Score: ":"Melhor Pontuação: ")+top;
		List<Quest> l = s.quests;
		// Quest i goes to panel i, so questInfos needs at least as many panels as SystemInfo has
		// quests.
		for(int i = 0;i< l.Count;i++){
			SetTexts(questInfos[i],l[i]);
		}
	}

	/// <summary>
	/// Looks up the children named Name, Description and Left. Left shows "current/max" for counter
	/// quests, is blank for the others, and shows a green localized achieved label once the quest
	/// is complete.
	/// </summary>
	public void SetTexts(GameObject g, Quest q){
		g.transform.FindChild("Name").GetComponent<Text>().text = q.GetName();
		g.transform.FindChild("Description").GetComponent<Text>().text = q.GetDescription();
		if(!q.isComplete)
			g.transform.FindChild("Left").GetComponent<Text>().text = q.isQt?q.qtAtual+"/"+q.qtMax:"";
		else{
			g.transform.FindChild("Left").GetComponent<Text>().text = GameObject.FindObjectOfType<SystemInfo>().lang == SystemLanguage.English?"Achieved":"Conquistado";
			g.transform.FindChild("Left").GetComponent<Text>().color = Color.green;
		}
	}

	public void onSoomlaStoreInitialized() {
		
	}

	public void onMarketPurchase (PurchasableVirtualItem pvi, String payload, Dictionary<String, String> extra) {
		// Only the surprise box product counts, and only when a SystemInfo exists to hold the box
		// count.
		if (pvi.ItemId == "surprisebox" && GameObject.FindObjectOfType<SystemInfo>() != null) {
			GameObject.FindObjectOfType<SystemInfo>().boxes++;
			boxCount.text = GameObject.FindObjectOfType<SystemInfo>().boxes+"";
		} 
	}
	
	
	
	public void BuyBox() {
		try {
			StoreInventory.BuyItem ("surprisebox");
		} catch (Exception e) {
			Debug.Log ("SOOMLA/UNITY" + e.Message);
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if(Input.GetButtonDown("Fire1")){
			// Stage 3 is checked before stage 2 so that one click cannot run both. Stage 2 sets 3,
			// so with the order reversed the same click would at once close the box it had just
			// opened.
			if(isWaitingForClick == 3){
				StartCoroutine(MoveCR(boxImage, new Vector3(0,-1000), 600));
				// The item's MoveCR is the one with destroy set, so its arrival resets the whole
				// screen.
				Destroy(item.GetComponent<FloatingBehavior>());
				StartCoroutine(MoveCR(item, new Vector3(0,1000), 900, true));
				StartCoroutine(AlphaCR(backAlpha, -0.05f,true));
				lightFundo.SetActive(false);
				boxImage.GetComponent<Image>().sprite = boxImageClose;
				isWaitingForClick = 4;
				foreach(GameObject j in itemList){
					Destroy(j);
				}
				itemList = new List<GameObject>();
			}
			if(isWaitingForClick == 2){
				lightFundo.SetActive(true);
				boxImage.GetComponent<Image>().sprite = boxImageOpen;
				// A copy of the box carrying the lid sprite flies to the Journal label's position
				// while the original shows the open box, so the lid seems to come off.
				GameObject go = Instantiate(boxImage,boxImage.transform.position, Quaternion.identity) as GameObject;
				go.GetComponent<Image>().sprite = boxImageTampa;
				go.transform.SetParent(GameObject.Find("Canvas").transform);
				this.StartCoroutine(MoveCR(go, GameObject.Find("Journal").transform.position+new Vector3(0,0,-1),300));
				itemList.Add(go);
				
				go = Instantiate(GameObject.Find("Journal"), GameObject.Find("Journal").transform.position, Quaternion.identity) as GameObject;
				go.GetComponent<Text>().text = GameObject.FindObjectOfType<SystemInfo>().lang == SystemLanguage.English?"New Item!":"Novo Item!";
				go.transform.SetParent(GameObject.Find("Canvas").transform);
				itemList.Add(go);
				
				go = Instantiate(GameObject.Find("Journal"), GameObject.Find("SpawnBottom").transform.position, Quaternion.identity) as GameObject;
				go.GetComponent<Text>().text = GameObject.FindObjectOfType<SystemInfo>().lang == SystemLanguage.English?"Now you can find it opening chests":"Agora voce tem a chance de encontra-lo abrindo baus.";
				go.GetComponent<Text>().fontSize = 24;
				go.transform.SetParent(GameObject.Find("Canvas").transform);
				itemList.Add(go);

				StopShake();
				isWaitingForClick = 3; 
			}
		}
	}
	public void LoadMenu(){
		Application.LoadLevel("Main");
	}
	public void OpenBox(){
		// Ignored while an opening is running; the box is spent at once, before the animation
		// starts.
		if(isWaitingForClick == 0){
			SystemInfo s = GameObject.FindObjectOfType<SystemInfo>();
			if(s.boxes > 0){
				isWaitingForClick = 1;
				s.boxes--;
				boxCount.text = s.boxes+"";
				backAlpha.SetActive(true);
				StartCoroutine(AlphaCR(backAlpha, 0.1f));
				StartCoroutine(MoveCR(boxImage,boxImage.transform.position-new Vector3(0,100),600));
				StartCoroutine(SizeUpWithSpawn(boxImage));
				Shake();
			}
		}
	}
	public void Shake ()
	{
		// Every 0.01 s until StopShake, adds a fresh random offset of up to 5 units per axis, so
		// the box jitters while MoveCR and SizeUpWithSpawn move and scale it.
		InvokeRepeating("CameraShake", 0f, 0.01f);
		
	}
	
	void CameraShake() {
		boxImage.transform.position = new Vector3(UnityEngine.Random.Range(-5f,5f), UnityEngine.Random.Range(-5f,5f), 0) + boxImage.transform.position;
	}
	
	void StopShake()
	{
		CancelInvoke("CameraShake");
	}
	/// <summary>
	/// Steps alpha by mod each frame, keeping the start RGB, for at most 50 frames or until alpha
	/// leaves 0..1: +0.1 from 0 takes about 11 frames, and -0.05 from 1 about 21.
	/// </summary>
	IEnumerator AlphaCR(GameObject g, float mod, bool inactive = false){
		int i = 0;
		Color c = g.GetComponent<Image>().color;
		while(i < 50 && ((g.GetComponent<Image>().color.a >= 0 && mod < 0) || (g.GetComponent<Image>().color.a <= 1 && mod > 0))){
			g.GetComponent<Image>().color = new Color(c.r,c.g,c.b,g.GetComponent<Image>().color.a + mod);
			yield return null;
		}
		if(inactive)
			g.SetActive(false);
	}
	/// <summary>
	/// Moves at speed units per second and stops within about 3.16 units of end (squared distance
	/// 10), not exactly on it.
	/// </summary>
	IEnumerator MoveCR(GameObject g, Vector3 end, float speed = 600, bool destroy = false) {
		float sqrRemainingDistance = (g.transform.position - end).sqrMagnitude;
		while (sqrRemainingDistance > 10){
			g.transform.position = Vector3.MoveTowards(g.transform.position, end, speed*Time.deltaTime);
			sqrRemainingDistance = (g.transform.position - end).sqrMagnitude;
			yield return null;
		}
		if(destroy){
			// Returns the state to 0, restores the box's saved scale and place, and stops the
			// other running animations. The box then fades in from alpha 0 at 0.02 per frame,
			// reaching full in 50 frames.
			isWaitingForClick = 0;
			boxImage.transform.localScale = sizeBox;
			boxImage.transform.position = posBox;
			StopAllCoroutines();
			boxImage.GetComponent<Image>().color = new Color(1,1,1,0);
			StartCoroutine(AlphaCR(boxImage,0.02f));
			// Every box shows the same reward item, so it goes back to its place as the box does.
			g.transform.position = posItem;
		}
	}
	/// <summary>
	/// Grows the box toward five times its current scale, for exactly 100 frames at up to 4 scale
	/// units per second, then sets stage 2 to accept the first click.
	/// </summary>
	protected IEnumerator SizeUpWithSpawn(GameObject t){
		int cont = 0;
		while(cont < 100){
			cont++;
			Vector3 newSize = Vector3.MoveTowards(t.transform.localScale,
			                                      t.transform.localScale*5, 4*Time.deltaTime);
			t.transform.localScale = newSize;
			yield return null;
		}
		isWaitingForClick = 2;
	}
	protected IEnumerator SizeUp(GameObject t){
		int cont = 0;
		while(cont < 100){
			cont++;
			Vector3 newSize = Vector3.MoveTowards(t.transform.localScale,
			                                      t.transform.localScale*5, 4*Time.deltaTime);
			t.transform.localScale = newSize;
			yield return null;
		}
	}
	
	protected IEnumerator SizeDown(GameObject t){
		int cont = 0;
		while(cont < 100){
			cont++;
			Vector3 newSize = Vector3.MoveTowards(t.transform.localScale,
			                                      t.transform.localScale/5, 4*Time.deltaTime);
			t.transform.localScale= newSize;
			yield return null;
		}
	}
}
