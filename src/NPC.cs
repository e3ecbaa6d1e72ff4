using UnityEngine;
using UnityEngine.UI;

public class NPC : MonoBehaviour
{
    public NPCType type;
    GameObject moveText;
    [HideInInspector]
    public int chance = 20;
    public int cost = 20;

    void Start()
    {
        //Type specific setup:
        if (type == NPCType.Gambler || type == NPCType.Enchanter || type == NPCType.Consumable)
        {
            // Only Gambler, Enchanter and Consumable NPCs create a price label and register with
            // GameManager; for other types moveText stays null and the HUD methods below would
            // throw.
            moveText = Instantiate(GameManager.instance.goldText, Vector3.zero, Quaternion.identity) as GameObject;
            moveText.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
            moveText.GetComponent<Text>().text = cost + "G";
            moveText.SetActive(true);
            moveText.GetComponent<Text>().color = Color.yellow;
            GameManager.instance.AddNPC(this);
        }
    }

    //Update gold cost text
    public void UpdateText()
    {
        moveText.GetComponent<Text>().text = cost + "G";
    }

    //Fix HUD position for new text.
    public void UpdatePosition()
    {
        // The label is placed 30 screen pixels below the NPC's projected position, so it has to be
        // called again whenever the camera moves.
        moveText.transform.position = Camera.main.WorldToScreenPoint(transform.position) + new Vector3(0, -30);
    }


    //Disable/enable in case the player isn't at the given NPC.
    public void DisableHUD()
    {
        moveText.gameObject.SetActive(false);
    }

    public void EnableHUD()
    {
        moveText.gameObject.SetActive(true);
    }

    // The price label lives on the canvas and not under this object, so it goes here.
    void OnDestroy()
    {
        Destroy(moveText);
    }
}
