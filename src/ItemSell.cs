/*
 * Holds an item's price, rarity, quantity and type, plus a yellow price label on the canvas once
 * SetSell runs. GetRarityString and GetRarityColor feed the encyclopedia's detail window. Only
 * SetSell assigns the label, so DisableHUD, EnableHUD and UpdatePosition rely on it having run.
 * OnDestroy removes the label along with the item.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSell : MonoBehaviour {

	public int cost;
	private GameObject moveText;
	[HideInInspector]
	public bool isSell;
    public ItemRarity rarity;
    public float quantity;
    public ItemType type;
	
	// Use this for initialization
	void Start () {
        if (isSell)
        {
            DisableHUD();
        }
	}

    /// <summary>
    /// Builds text such as Rare Weapon in English or Arma Raro in Portuguese, using English when
    /// SystemInfo is missing. Other item types leave the type word empty. Any rarity other than
    /// Common, Uncommon or Rare reads as Legendary.
    /// </summary>
    public string GetRarityString()
    {
		string typeS = string.Empty;
		if (type == ItemType.Weapon)
		{
			typeS = (FindObjectOfType<SystemInfo>() == null || FindObjectOfType<SystemInfo>().lang == SystemLanguage.English) ? "Weapon" : "Arma";
		}
		if (type == ItemType.Boots)
		{
			typeS = (FindObjectOfType<SystemInfo>() == null || FindObjectOfType<SystemInfo>().lang == SystemLanguage.English) ? "Boots" : "Bota";
		}
		if (type == ItemType.Active)
		{
			typeS = (FindObjectOfType<SystemInfo>() == null || FindObjectOfType<SystemInfo>().lang == SystemLanguage.English) ? "Active Item" : "Item Ativo";
		}
		if (type == ItemType.Passive)
		{
			typeS = (FindObjectOfType<SystemInfo>() == null || FindObjectOfType<SystemInfo>().lang == SystemLanguage.English) ? "Passive Item" : "Item Passivo";
		}

		if (FindObjectOfType<SystemInfo>() == null || FindObjectOfType<SystemInfo>().lang == SystemLanguage.English)
		{
        	return ((rarity == ItemRarity.Common ? "Common " : (rarity == ItemRarity.Uncommon ? "Uncommon " : (rarity == ItemRarity.Rare ? "Rare " : "Legendary "))) + typeS);
		}
		else
		{
			return typeS + ((rarity == ItemRarity.Common ? " Comum" : (rarity == ItemRarity.Uncommon ? " Incomum" : (rarity == ItemRarity.Rare ? " Raro" : " Lendario"))));
		}
    }

    public Color32 GetRarityColor()
    {
        return rarity == ItemRarity.Common ? new Color32(100,100,100,255) : (rarity == ItemRarity.Uncommon ? new Color32(84,107,175,255) : (rarity == ItemRarity.Rare ? new Color32(149,43,198,255) : new Color32(255,102,00,255)));
    }


	// Update is called once per frame
	void Update () {
	}
	
	public void DisableHUD()
	{
		moveText.gameObject.SetActive(false);
	}
	
	public void EnableHUD()
	{
		moveText.gameObject.SetActive(true);
	}

	public void SetSell()
	{
		moveText = Instantiate (GameManager.instance.goldText, Vector3.zero, Quaternion.identity) as GameObject;
		moveText.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
		if (FindObjectOfType<Player>().HasMiscItem(MiscItems.Sale))
		{
			// Integer halving: a cost of 15 becomes 7.
			cost /= 2;
		}
		moveText.GetComponent<Text>().text = cost + "G";
		// Shrinks the prefab's font to two thirds, truncated to an int.
		moveText.GetComponent<Text>().fontSize = (int)(moveText.GetComponent<Text>().fontSize * 0.66f);
		moveText.SetActive(true);
		moveText.GetComponent<Text>().color = Color.yellow;
		GameManager.instance.AddItemSell (this);
		isSell = true;
	}

	public void HalfCost()
	{
		// The Cheap item calls this on every ItemSell, including items where SetSell has not run
		// and the label is unset.
		cost /= 2;
		if (moveText != null)
		{
			moveText.GetComponent<Text>().text = cost + "G";
		}
	}

	public void UpdatePosition()
	{
		// Keeps the label on the item's projected screen position, 30 pixels below it.
		moveText.transform.position = Camera.main.WorldToScreenPoint(transform.position) + new Vector3(0,-30);
	}

	void OnDestroy()
	{
		Destroy (moveText);
	}
}
