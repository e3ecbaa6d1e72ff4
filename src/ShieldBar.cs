using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// The shield's row of hearts on the HUD: holder of the 3 standard and default hearts.
/// </summary>
public class ShieldBar : MonoBehaviour {

	/// <summary>
	/// The list of 3 (default and standard) hearts.
	/// </summary>
	[HideInInspector] public List<GameObject> hearts;
	
	/// <summary>
	/// The full heart sprite.
	/// </summary>
	public Sprite full;
	/// <summary>
	/// The half heart sprite.
	/// </summary>
	public Sprite half;
	/// <summary>
	/// The empty heart sprite.
	/// </summary>
	public Sprite empty;

	/// <summary>
	/// The full falling heart.
	/// </summary>
	public Sprite halfFall;
	public Sprite halfFallFlip;
	public Sprite fullFall;
	
	/// <summary>
	/// The prefab UI Heart.
	/// </summary>
	public GameObject UIHeart;
	
	/// <summary>
	/// The current scale.
	/// </summary>
	[HideInInspector] public float scaleShield;

	/// <summary>
	/// Creates the row of empty hearts, one per point of maxShield.
	/// </summary>
	/// <param name="maxShield">Max shield.</param>
	/// <param name="parent">Parent.</param>
	public void Set(float maxShield, Transform parent){
		// The row is centred on x 0. With maxShield 3, the hearts sit at -16, 0 and 16.
		hearts = new List<GameObject>();
		for(int i = 0; i < maxShield; i++){
			hearts.Add(Instantiate(UIHeart,new Vector2(i*16-(maxShield-1)*16/2, 30), Quaternion.identity) as GameObject);
			hearts[i].transform.SetParent(parent);
			hearts[i].GetComponent<Image>().sprite = empty;
		}
	}

	/// <summary>
	/// Adds one empty heart at the end of the row.
	/// </summary>
	public void AddHPMax(){
		// Needs at least one heart. The new heart goes one scaled width right of the last. The row
		// is then re-laid from one width left of the first, at SetPosition's 18-unit spacing.
		hearts.Add(Instantiate(UIHeart, hearts[hearts.Count-1].transform.position+new Vector3(16*hearts[0].transform.localScale.x,0), Quaternion.identity) as GameObject);
		hearts[hearts.Count-1].transform.localScale = hearts[0].transform.localScale;
		hearts[hearts.Count-1].transform.SetParent(hearts[0].transform.parent);
		hearts[hearts.Count-1].GetComponent<Image>().sprite = empty;
		SetScale (hearts[0].transform.localScale.x);
		SetPosition (hearts[0].transform.position-new Vector3(hearts[0].transform.localScale.x*16,0));
	}

	/// <summary>
	/// Sets the heart as blocked.
	/// </summary>
	/// <param name="i">The index.</param>
	public void SetBlockedShield(int i){
		hearts[i].GetComponent<Image> ().color = Color.cyan;
	}

	/// <summary>
	/// Updates the shield.
	/// </summary>
	/// <param name="shield">Shield.</param>
	public void UpdateShield(float shield){
		int cont = 0;
		while(true){
			if(shield >= 1){
				hearts[cont].GetComponent<Image>().sprite = full;
				shield--;
				cont ++;
			}
			else{
				if(shield > 0){
					hearts[cont].GetComponent<Image>().sprite = half;
					shield = 0;
					cont++;
				}
			}
			if(shield <= 0)
				break;
		}
		for(int r = cont; r < hearts.Count;r++){
			hearts[r].GetComponent<Image>().sprite = empty;
		}
	}
	/// <summary>
	/// Gets the last empty heart position.
	/// </summary>
	/// <returns>The last empty position.</returns>
	public Vector3 GetLastEmpty(){
		for(int i = 0; i < hearts.Count; i++){
			if(hearts[i].GetComponent<Image>().sprite == empty ||hearts[i].GetComponent<Image>().sprite == half){
				return hearts[i].transform.position;
			}
		}
		return Vector3.zero; //no empty hearts
	}
	/// <summary>
	/// Gets the last empty heart.
	/// </summary>
	/// <returns>The last empty heart.</returns>
	public GameObject GetLastEmptyObject(){
		for(int i = 0; i < hearts.Count; i++){
			if(hearts[i].GetComponent<Image>().sprite == empty ||hearts[i].GetComponent<Image>().sprite == half){
				return hearts[i];
			}
		}
		return null; //no empty hearts
	}

	/// <summary>
	/// Gets the last not empty heart.
	/// </summary>
	/// <returns>The last full.</returns>
	public Vector3 GetLastFull(){
		for(int i = hearts.Count-1; i >= 0; i--){
			if(hearts[i].GetComponent<Image>().sprite == full){
				return hearts[i].transform.position;
			}
		}
		return Vector3.zero;
	}
	/// <summary>
	/// Sets the scale.
	/// </summary>
	/// <param name="scale">Scale.</param>
	public void SetScale(float scale){
		for (int i = 0; i < hearts.Count; i++) {
			hearts[i].transform.localScale = new Vector3(scale, scale);
		}
		scaleShield = scale;
	}
	/// <summary>
	/// Sets the position.
	/// </summary>
	/// <param name="pos">Position.</param>
	public void SetPosition(Vector3 pos){
		for(int i = 0; i < hearts.Count; i++){
			hearts[i].transform.position = new Vector3(i * 18 * hearts[i].transform.localScale.x,0)+pos;
		}
	}
}
