/*
 * Keeps a row of status-effect icons, each with a count label. The icon's sprite is the only key
 * for an effect, so each sprite field must differ. AddDebuff turns a PotionEffect into a sprite
 * and either raises that icon's count or creates a new icon and label under the "DebuffText"
 * object. OnAttack, Block, Hit and Turn each count down one group of sprites. Each then deletes
 * every entry at zero or below and slides the later icons left.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class DebuffBar : MonoBehaviour{
	/// <summary>
	/// The three lists are parallel: index i in each refers to the same effect, so they must always
	/// be added to and removed from together.
	/// </summary>
	public List<GameObject> debuffs;
	public List<Text> debuffsText;
	public List<int> debuffsCont;
	public Sprite dmgIncrease;
	public Sprite dmgDecrease;
	public Sprite poison;
	public Sprite shieldUp;
	public Sprite shieldDown;
	public GameObject UIHeart;
	// Use this for initialization
	void Start () {
		// AddDebuff needs Start to have run first, because its first loop reads debuffs.Count.
		debuffs = new List<GameObject>();
		debuffsCont = new List<int>();
		debuffsText = new List<Text>();
	}

	public void AddDebuff(PotionEffect d, int cont){
		// Any effect other than the four named ones maps to the shieldDown sprite.
		Sprite t = d == PotionEffect.IncreaseBlock ? shieldUp : 
			( d == PotionEffect.DecreaseDmg ? dmgDecrease : (d == PotionEffect.IncreaseDmg ? dmgIncrease :
		  (d == PotionEffect.Poison ? poison : shieldDown)));
		// A repeated effect only adds to its existing count without a new icon; for example Poison
		// 3 followed by Poison 2 shows 5.
		for(int i = 0; i < this.debuffs.Count; i++){
			if(this.debuffs[i].GetComponent<Image>().sprite == t){
				this.debuffsCont[i] += cont;
				this.debuffsText[i].text = "" + this.debuffsCont[i];
				return;
			}
		}
		if(this.debuffs == null || this.debuffs.Count <= 0){
			debuffs = new List<GameObject>();
			debuffsCont = new List<int>();
		}
		//start of new debuff
		debuffs.Add((GameObject)Instantiate(UIHeart, Vector3.zero, Quaternion.identity));
		debuffs[debuffs.Count-1].GetComponent<Image>().sprite = t;
		debuffs[debuffs.Count-1].transform.SetParent(GameObject.Find("DebuffText").transform);
		debuffs[debuffs.Count-1].transform.localScale = new Vector3(2,2);
		// Icons step 32 units right for each existing entry and sit 16 below the DebuffText
		// position, so the third icon lands at +64 on x.
		debuffs[debuffs.Count-1].transform.position = (new Vector3((debuffs.Count-1)*32,-16)) + GameObject.Find("DebuffText").transform.position;
		GameObject temp = new GameObject("DebuffContText");
		temp.AddComponent<Text>();
		// The clone is the one used; the template object created just before goes.
		GameObject template = temp;
		temp = Instantiate<GameObject>(temp);
		Destroy(template);
		temp.GetComponent<Text>().font = GameObject.Find("DebuffText").GetComponent<Text>().font;
		temp.GetComponent<Text>().text = ""+cont;
		temp.GetComponent<Text>().fontSize = 18;
		temp.transform.SetParent(GameObject.Find("DebuffText").transform);
		// The count label sits 30 right of and 30 below its icon.
		temp.transform.position = (new Vector3((debuffs.Count-1)*32,-16)) + GameObject.Find("DebuffText").transform.position + new Vector3(30,-30);
		this.debuffsText.Add(temp.GetComponent<Text>());
		debuffsCont.Add(cont);
	}
	
	public void OnAttack () {
		// Only the damage-increase and damage-decrease entries count down per attack.
		for(int i = 0; i < this.debuffsCont.Count; i++){
			if(debuffs[i].GetComponent<Image>().sprite == dmgIncrease || debuffs[i].GetComponent<Image>().sprite == dmgDecrease){
				this.debuffsCont[i]--;
				this.debuffsText[i].text = "" + this.debuffsCont[i];
			}
		}
		// Removal walks backward, so RemoveAt at index i leaves the lower indices still to be
		// visited where they were.
		for(int i = debuffsCont.Count-1; i > -1; i--){
			if(this.debuffsCont[i] <= 0){
				Debug.Log ("hea");
				// Each later icon and its count take their left neighbour's position, closing the
				// gap left by the removed one.
				for(int x = debuffsCont.Count - 1; x > i; x--){
					this.debuffs[x].transform.position = this.debuffs[x-1].transform.position;
					this.debuffsText[x].transform.position = this.debuffsText[x-1].transform.position;
				}
				// Destroy takes effect at the end of the frame, so the objects can still be read
				// here to remove them from the lists by reference.
				GameObject temp = this.debuffs[i];
				Destroy(temp);
				this.debuffs.Remove(temp);
				temp = this.debuffsText[i].gameObject;
				Destroy(temp);
				this.debuffsText.Remove(temp.GetComponent<Text>());
				this.debuffsCont.RemoveAt(i);
			}
		}
	}
	/// <summary>
	/// Same count-down and removal as OnAttack, applied only to shieldDown entries.
	/// </summary>
	public void Block () {
		for(int i = 0; i < this.debuffsCont.Count; i++){
			if(debuffs[i].GetComponent<Image>().sprite == shieldDown){
				this.debuffsCont[i]--;
				this.debuffsText[i].text = "" + this.debuffsCont[i];
			}
		}
		for(int i = debuffsCont.Count-1; i > -1; i--){
			if(this.debuffsCont[i] <= 0){
				Debug.Log ("hea");
				for(int x = debuffsCont.Count - 1; x > i; x--){
					this.debuffs[x].transform.position = this.debuffs[x-1].transform.position;
					this.debuffsText[x].transform.position = this.debuffsText[x-1].transform.position;
				}
				GameObject temp = this.debuffs[i];
				Destroy(temp);
				this.debuffs.Remove(temp);
				temp = this.debuffsText[i].gameObject;
				Destroy(temp);
				this.debuffsText.Remove(temp.GetComponent<Text>());
				this.debuffsCont.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Same count-down and removal as OnAttack, applied only to shieldUp entries.
	/// </summary>
	public void Hit () {
		for(int i = 0; i < this.debuffsCont.Count; i++){
			if(debuffs[i].GetComponent<Image>().sprite == shieldUp){
				this.debuffsCont[i]--;
				this.debuffsText[i].text = "" + this.debuffsCont[i];
			}
		}
		for(int i = debuffsCont.Count-1; i > -1; i--){
			if(this.debuffsCont[i] <= 0){
				Debug.Log ("hea");
				for(int x = debuffsCont.Count - 1; x > i; x--){
					this.debuffs[x].transform.position = this.debuffs[x-1].transform.position;
					this.debuffsText[x].transform.position = this.debuffsText[x-1].transform.position;
				}
				GameObject temp = this.debuffs[i];
				Destroy(temp);
				this.debuffs.Remove(temp);
				temp = this.debuffsText[i].gameObject;
				Destroy(temp);
				this.debuffsText.Remove(temp.GetComponent<Text>());
				this.debuffsCont.RemoveAt(i);
			}
		}
	}
	/// <summary>
	/// Same count-down and removal as OnAttack, applied only to poison entries, once per call.
	/// </summary>
	public void Turn () {
		for(int i = 0; i < this.debuffsCont.Count; i++){
			if(debuffs[i].GetComponent<Image>().sprite == poison){
				this.debuffsCont[i]--;
				this.debuffsText[i].text = "" + this.debuffsCont[i];
			}
		}
		for(int i = debuffsCont.Count-1; i > -1; i--){
			if(this.debuffsCont[i] <= 0){
				Debug.Log ("hea");
				for(int x = debuffsCont.Count - 1; x > i; x--){
					this.debuffs[x].transform.position = this.debuffs[x-1].transform.position;
					this.debuffsText[x].transform.position = this.debuffsText[x-1].transform.position;
				}
				GameObject temp = this.debuffs[i];
				Destroy(temp);
				this.debuffs.Remove(temp);
				temp = this.debuffsText[i].gameObject;
				Destroy(temp);
				this.debuffsText.Remove(temp.GetComponent<Text>());
				this.debuffsCont.RemoveAt(i);
			}
		}
	}

	void Update(){
	}
}
