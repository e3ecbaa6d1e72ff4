/*
 * Holds an item's Portuguese and English names and descriptions, and handles clicks on its
 * encyclopedia copy. The getters return Portuguese text when SystemInfo is missing or set to
 * Portuguese, and English otherwise. OnButton opens ItemPedia's window unless the image is black.
 * SetNew adds a green New label, which OnButton later hides.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSelectDescription : MonoBehaviour {

    [HideInInspector]
    public Color oldColor;
    [HideInInspector]
    public bool selected;
    public string nameItem;
    public string nameItemEnglish;
    public string description;
    public string descriptionActivate;
    public string descriptionInEnglish;
    public string descriptionActivateInEnglish;
    public bool isOpenWindow;
    public GameObject newText;

    public bool isNew;

	public void OnButton()
	{
        // Black marks a locked achievement item, so a click on it does nothing.
        if (GetComponent<Image>().color == Color.black)
        {
            return;
        }
        FindObjectOfType<ItemPedia>().OpenWindowInfo(this.gameObject);
		isNew = false;
        // Hides the first child, which is the New label when SetNew has added one.
        if (transform.childCount > 0)
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }
	}

    public void SetNew()
    {
        isNew = true;
        GameObject g = new GameObject();
        g.AddComponent<Text>();
        // Needs an ItemPedia in the scene for the font.
        g.GetComponent<Text>().font = FindObjectOfType<ItemPedia>().fontNew;
        g.GetComponent<Text>().text = "New";
        g.GetComponent<Text>().color = Color.green;
        g.transform.position = transform.position + new Vector3(25f, -20f, 0);
        g.transform.SetParent(transform);
    }


    public string GetDescription()
    {
        if (FindObjectOfType<SystemInfo>() == null || FindObjectOfType<SystemInfo>().lang == SystemLanguage.Portuguese)
        {
            return description;
        }
        else
        {
            return descriptionInEnglish;
        }
    }

	public string GetName()
	{
		if (FindObjectOfType<SystemInfo>() == null || FindObjectOfType<SystemInfo>().lang == SystemLanguage.Portuguese)
		{
			return nameItem;
		}
		else
		{
			return nameItemEnglish;
		}
	}

    public string GetDescriptionActivate()
    {
        if (FindObjectOfType<SystemInfo>() == null || FindObjectOfType<SystemInfo>().lang == SystemLanguage.Portuguese)
        {
            return descriptionActivate;
        }
        else
        {
            return descriptionActivateInEnglish;
        }
    }


    /// <summary>
    /// Copies only the six strings; the caller sets isNew and oldColor.
    /// </summary>
    public void SetStrings(ItemSelectDescription g)
    {
        nameItem = g.nameItem;
        nameItemEnglish = g.nameItemEnglish;
        description = g.description;
        descriptionActivate = g.descriptionActivate;
        descriptionActivateInEnglish = g.descriptionActivateInEnglish;
        descriptionInEnglish = g.descriptionInEnglish;
    }
}
