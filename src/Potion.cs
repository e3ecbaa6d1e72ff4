/*
 * Holds a potion's effect and two color names, and turns them into player-facing text in English
 * or Portuguese. The language is read from the SystemInfo object in the scene on every call.
 */
using UnityEngine;

public class Potion : MonoBehaviour {
	[HideInInspector]
	public PotionEffect effect;
	public string colorName;
	public string colorNameEnglish;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// English selects the English color name, and any other language falls back to the Portuguese
	/// one.
	/// </summary>
	public string GetColorName(){
		if (GameObject.FindObjectOfType<SystemInfo> ().lang == SystemLanguage.English)
			return colorNameEnglish;
		return colorName;
	}

	/// <summary>
	/// Each branch looks up SystemInfo again and returns the English or Portuguese line for that
	/// effect.
	/// </summary>
	public string GetEffectDescription(){
		if(effect == PotionEffect.IncreaseBlock)
			return GameObject.FindObjectOfType<SystemInfo>().lang == SystemLanguage.English?"Defense incresed":"Sua defesa foi aumentada";
		if(effect == PotionEffect.DecreaseBlock)
			return GameObject.FindObjectOfType<SystemInfo>().lang == SystemLanguage.English?"Defense decreased":"Sua defesa foi reduzida";
		if(effect == PotionEffect.DecreaseDmg)
			return GameObject.FindObjectOfType<SystemInfo>().lang == SystemLanguage.English?"Damage decresed":"Seu dano foi reduzido";
		if(effect == PotionEffect.Heal)
			return GameObject.FindObjectOfType<SystemInfo>().lang == SystemLanguage.English?"You were blessed":"Voce foi abencoado";
		if(effect == PotionEffect.IncreaseDmg)
			return GameObject.FindObjectOfType<SystemInfo>().lang == SystemLanguage.English?"Damage incresed":"Seu dano foi aumentado";
		if(effect == PotionEffect.Poison)
			return GameObject.FindObjectOfType<SystemInfo>().lang == SystemLanguage.English?"You were poisoned":"Voce foi envenenado";
		if(effect == PotionEffect.TakeDmg)
			return GameObject.FindObjectOfType<SystemInfo>().lang == SystemLanguage.English?"You were cursed":"Voce foi amaldicoado";
		// Reached for any effect with no branch above, and it is returned in Portuguese whatever
		// the language.
		return "efeito nao implementado";
	}
}
