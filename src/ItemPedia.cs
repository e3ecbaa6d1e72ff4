/*
 * Fills the item encyclopedia screen at start from the item lists kept in SystemInfo. Each chest
 * item gets a copy of the image prefab in a grid, and each achievement item gets one in a single
 * row. Every copy takes its names, rarity, type, sprite and color from its source item.
 * Achievement copies whose quest at the same index is not complete are tinted black, which
 * ItemSelectDescription treats as locked. Clicking a copy reaches OpenWindowInfo, which fills a
 * detail window from it; CloseWindowInfo hides the window and LoadMenu loads the Main scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ItemPedia : MonoBehaviour {
    public GameObject itemImage;
    public List<GameObject> itemsHold;
    public GameObject windowInfo;

    public Font fontNew;

	// Use this for initialization
	void Start () {
        float scale = FindObjectOfType<SystemInfo>().scalingX;
        List<GameObject> items = FindObjectOfType<SystemInfo>().items;
        itemsHold = new List<GameObject>();
        for (int i = 0; i < items.Count; i++)
        {
            // Fifteen items per row: item i goes to column i % 15 and row i / 15, 68 scaled units
            // apart, starting (-448, 224) scaled units from Base. With both scales at 1, item 16
            // lands at (-380, 156) from Base.
            GameObject gm = Instantiate(itemImage, new Vector3((i%15) * items[i].transform.localScale.x * (68 * scale) - 448 * scale, (i / 15) * items[i].transform.localScale.y * -(68 * scale) + 224 * scale) + GameObject.Find("Base").transform.position, Quaternion.identity) as GameObject;
            gm.transform.localScale = new Vector3(scale,scale);
            if (items[i].GetComponent<ItemSelectDescription>().isNew == true)
            {
                gm.GetComponent<ItemSelectDescription>().SetNew();
            }
            gm.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
            gm.GetComponent<ItemSelectDescription>().SetStrings(items[i].GetComponent<ItemSelectDescription>());
            gm.GetComponent<ItemSell>().rarity = items[i].GetComponent<ItemSell>().rarity;
            gm.GetComponent<ItemSell>().type = items[i].GetComponent<ItemSell>().type;
            gm.GetComponent<Image>().sprite = items[i].GetComponent<SpriteRenderer>().sprite;
            bool coloredColor = false;
            // Chest items keep their sprite color.
            coloredColor = true;
            if (coloredColor == true)
            {
                gm.GetComponent<Image>().color = items[i].GetComponent<SpriteRenderer>().color;
            }
            else
            {
                gm.GetComponent<Image>().color = Color.black;
            }

            // Stored after the tint is chosen, so a locked copy records black.
            gm.GetComponent<ItemSelectDescription>().oldColor = gm.GetComponent<Image>().color;
            itemsHold.Add(gm);
        }

        items = FindObjectOfType<SystemInfo>().itemsAchievements;
        for (int i = 0; i < items.Count; i++)
        {
            // A single row from Base 1, 68 units times the item's x scale apart, without the
            // screen scaling used for the grid.
            GameObject gm = Instantiate(itemImage, new Vector3(i * items[i].transform.localScale.x  * 68 - 320, 0) + GameObject.Find("Base 1").transform.position, Quaternion.identity) as GameObject;

            if (items[i].GetComponent<ItemSelectDescription>().isNew == true)
            {
                gm.GetComponent<ItemSelectDescription>().SetNew();
            }
            gm.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
            gm.GetComponent<ItemSelectDescription>().SetStrings(items[i].GetComponent<ItemSelectDescription>());
            gm.GetComponent<ItemSell>().rarity = items[i].GetComponent<ItemSell>().rarity;
            gm.GetComponent<ItemSell>().type = items[i].GetComponent<ItemSell>().type;
            gm.GetComponent<Image>().sprite = items[i].GetComponent<SpriteRenderer>().sprite;
            // Paired with quests by index, so quests needs at least as many entries as
            // itemsAchievements.
            bool coloredColor =  FindObjectOfType<SystemInfo>().quests[i].isComplete;
            if (coloredColor == true)
            {
                gm.GetComponent<Image>().color = items[i].GetComponent<SpriteRenderer>().color;
            }
            else
            {
                gm.GetComponent<Image>().color = Color.black;
            }

            gm.GetComponent<ItemSelectDescription>().oldColor = gm.GetComponent<Image>().color;
            itemsHold.Add(gm);
        }
        // Any language other than English gets the Portuguese labels.
        if (FindObjectOfType<SystemInfo>().lang == SystemLanguage.English)
        {
            GameObject.Find("Text 1").GetComponent<Text>().text = "You can find these items in chests.";
            GameObject.Find("Text 3").GetComponent<Text>().text = "Unlock these items by completing achievements.";
            GameObject.Find("TextLegendary").GetComponent<Text>().text = "Legendary Items";
        }
        else
        {
            GameObject.Find("Text 1").GetComponent<Text>().text = "Voce pode encontrar estes itens em baus.";
            GameObject.Find("Text 3").GetComponent<Text>().text = "Libere estes itens completando conquistas.";
            GameObject.Find("TextLegendary").GetComponent<Text>().text = "Itens Lendários";
        }

        // Pushed toward the end of its parent's children, since later UI siblings draw on top.
        windowInfo.transform.SetSiblingIndex(100);
	}

    /// <summary>
    /// gm may carry either a UI Image or a SpriteRenderer, and its sprite and color are shown
    /// either way. It must also have ItemSelectDescription and ItemSell.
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
    }

    public void CloseWindowInfo()
    {
        windowInfo.SetActive(false);
    }
	
	public void LoadMenu()
	{
		Application.LoadLevel("Main");
	}

	// Update is called once per frame
	void Update () {
	    
	}
}
