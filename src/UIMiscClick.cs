/*
 * Handles clicks on an inventory item slot and slides the slot around the screen. OnButton first
 * ends the inventory tutorial step if it is running. It then branches on the Misc type: cards and
 * potions act at once and mostly remove the slot through Player.RemoveMisc, MedPack heals, and
 * anything else opens the item's info window unless the slot is blocked. MoveTo and MoveTo2 set a
 * target and start the MoveCR coroutine, which uses isActive to decide whether to hide the slot on
 * arrival.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIMiscClick : MonoBehaviour {

    [HideInInspector]
    public bool selected = false;
    public Vector3 movePosition, originalPosition;
    [HideInInspector]
    public bool isActive = false;
    [HideInInspector]
    public Color oldColor;
    
    /// <summary>
    /// Blocks only the info-window branch. Card, MedPack and Potion actions still run on a blocked
    /// slot.
    /// </summary>
    public bool isBlocked;

    public Text text;

    // Use this for initialization
    void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnButton()
    {
        Player player = FindObjectOfType<Player>();
        // Runs before the item action, so a click during the "Inventario" step both stops the
        // tutorial routine and uses the item.
        if (player.tutorialTrigger == "Inventario")
        {
            Debug.Log("log");
            player.StopTutorialRoutine();
        }

        // Unlike the card branches, this branch does not call RemoveMisc itself; the slot object
        // goes to HealWithPack.
        if (GetComponent<Misc>().type == MiscItems.MedPack)
        {
            FindObjectOfType<Player>().HealWithPack(this.gameObject);
            GameManager.instance.SetMiscText(GetComponent<ItemSelectDescription>().GetDescriptionActivate());
        }
        else
        if (GetComponent<Misc>().type == MiscItems.CardWeapon)
        {
            Camera.main.GetComponent<CameraFollow>().Shake();
            player.weapon.GetComponent<Weapon>().ChangeMaterial(player.UIWeapon);
            GameManager.instance.SetMiscText(GetComponent<ItemSelectDescription>().GetDescriptionActivate());
            FindObjectOfType<Player>().RemoveMisc(this.gameObject);
        }
        else
        if (GetComponent<Misc>().type == MiscItems.CardGold)
        {
            // Adds the player's current gold to itself, e.g. 30 becomes 60.
            player.AddGold(player.gold);
            GameManager.instance.SetMiscText(GetComponent<ItemSelectDescription>().GetDescriptionActivate());
            FindObjectOfType<Player>().RemoveMisc(this.gameObject);
        }
        else
        if (GetComponent<Misc>().type == MiscItems.CardShield)
        {
            player.AddShield(10, true);
            GameManager.instance.SetMiscText(GetComponent<ItemSelectDescription>().GetDescriptionActivate());
            FindObjectOfType<Player>().RemoveMisc(this.gameObject);
        }
        else
        if (GetComponent<Misc>().type == MiscItems.CardShop)
        {
            // Moves the player to the tile two units below the shopkeeper's position.
            FindObjectOfType<Player>().SetPosition(GameManager.instance.boardScript.shopKeeperPos + new Vector3(0, -2));
            FindObjectOfType<Player>().RemoveMisc(this.gameObject);
            GameManager.instance.SetMiscText(GetComponent<ItemSelectDescription>().GetDescriptionActivate());
            
        }
        else
        if (GetComponent<Misc>().type == MiscItems.CardConsumable)
        {
            // Spawns one consumable on each of the four tiles next to the player, up, down, right
            // and left.
            Vector3 playerPos = FindObjectOfType<Player>().transform.position;
            GameManager.instance.boardScript.SpawnConsumableAtPos(playerPos + new Vector3(0,1));
            GameManager.instance.boardScript.SpawnConsumableAtPos(playerPos + new Vector3(0, -1));
            GameManager.instance.boardScript.SpawnConsumableAtPos(playerPos + new Vector3(1, 0));
            GameManager.instance.boardScript.SpawnConsumableAtPos(playerPos + new Vector3(-1, 0));

            FindObjectOfType<Player>().RemoveMisc(this.gameObject);
            GameManager.instance.SetMiscText(GetComponent<ItemSelectDescription>().GetDescriptionActivate());
        }
        else
        if (GetComponent<Misc>().type == MiscItems.CardGamble)
        {
            GameManager.instance.boardScript.SpawnGamble(FindObjectOfType<Player>().transform.position);

            FindObjectOfType<Player>().RemoveMisc(this.gameObject);
            GameManager.instance.SetMiscText(GetComponent<ItemSelectDescription>().GetDescriptionActivate());
        }
        else
            if (GetComponent<Misc>().type == MiscItems.Potion)
            {
                // TakeDmg and Heal are handled here with one point each, and the slot is removed
                // at once. The text shown comes from the Potion component, not
                // ItemSelectDescription.
                if (GetComponent<Potion>().effect == PotionEffect.TakeDmg)
                {
                    player.OnHit(1, DamageType.Fire);
                    player.RemoveMisc(this.gameObject);
                }
                else if (GetComponent<Potion>().effect == PotionEffect.Heal)
                {
                    player.Heal(1, false);
                    player.RemoveMisc(this.gameObject);
                }
                else
                {
                    player.UsePotion(this.gameObject);
                }
                GameManager.instance.SetMiscText(GetComponent<Potion>().GetEffectDescription());

            }
        else
        {
            if (isBlocked)
                return;
            player.OpenWindowInfo(this.gameObject);
        }
    }

    IEnumerator FadeOutCR()
    {
        // Fades the text's alpha linearly from 1 toward 0 over three seconds, e.g. alpha 0.5 at
        // 1.5 s, while keeping its RGB.
        float duration = 3;
        float currentTime = 0;
        while(currentTime < duration)
        {
            float alpha = Mathf.Lerp(1, 0, (currentTime / duration));
            text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
            currentTime += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Each call flips isActive. The slot is turned on before the coroutine starts, and when the
    /// call turns it off it stays visible while sliding and is hidden when it arrives.
    /// </summary>
    public void MoveTo(Vector3 pos)
    {
        movePosition = pos;
        isActive = !isActive;
        if(isActive)
            this.gameObject.SetActive(true);

        StartCoroutine(MoveCR());
    }

    /// <summary>
    /// Leaves isActive unchanged and saves the current image color. On arrival, MoveCR(true) also
    /// animates "UIArmor".
    /// </summary>
    public void MoveTo2(Vector3 pos)
    {
        oldColor = GetComponent<Image>().color;
        movePosition = pos;

        StartCoroutine(MoveCR(true));
    }

    IEnumerator MoveCR(bool isAnimate = false)
    {
        // Uses the squared distance, so the loop stops within about 3.16 units of the target,
        // without snapping onto it exactly, while moving 2000 units per second.
        float sqrRemainingDistance = (transform.position - movePosition).sqrMagnitude;


        while (sqrRemainingDistance > 10f)
        {
            transform.position = Vector3.MoveTowards(transform.position, movePosition, 2000 * Time.deltaTime);
            sqrRemainingDistance = (transform.position - movePosition).sqrMagnitude;

            yield return null;
        }
        
        // The armor animation is skipped while the pause menu is open.
        if(isAnimate && !FindObjectOfType<Player>().pauseOpen)
             GameManager.instance.SizeObject(GameObject.Find("UIArmor"));

        if(!isActive)
            this.gameObject.SetActive(false);
    }
}
