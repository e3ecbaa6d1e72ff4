/*
 * An active item on a cooldown that counts down one step per turn. The cooldown is cleared when
 * the item is created and halved if the player holds the Watch. UseItem does nothing while the
 * cooldown is running. Otherwise it plays a sound, restarts the cooldown, refreshes the shared
 * description text and branches on type. Most branches act on the Player found in the scene or on
 * the GameManager's enemy list and board, and several spawn the go prefab at the player's
 * position.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActiveItem : MonoBehaviour
{
    public ActiveItems type;
    public int CDMax;
    [HideInInspector]
    public int CDAtual;
    public GameObject go;

    // Start is called before the first frame update
    void Start()
    {
        CDAtual = 0;
        if (FindObjectOfType<Player>().HasMiscItem(MiscItems.Watch))
        {
            // Integer division rounds down, so a cooldown of 5 becomes 2 and a cooldown of 1
            // becomes 0, which makes the item usable every turn.
            CDMax /= 2;
        }
    }

    /// <summary>
    /// The owner calls this once per turn. The cooldown stops at zero, so extra calls cannot push
    /// it negative.
    /// </summary>
    public void UpdateTurn()
    {
        if (CDAtual > 0)
        {
            CDAtual--;
        }
    }

    public void SetDescription()
    {
        GameManager.instance.SetMiscText(GetComponent<ItemSelectDescription>().GetDescription());
    }

    public void UseItem()
    {
        // While any cooldown remains the call exits before the sound, the cooldown reset and the
        // effect, so nothing happens.
        if (CDAtual > 0)
            return;

        SoundManager.instance.RandomizeSfx(FindObjectOfType<Player>().explosionSound);
        // The cooldown restarts before the effect runs, so even a branch that returns early uses
        // up the charge.
        CDAtual = CDMax;
        SetDescription();

        if (type == ActiveItems.DamageRoom)
        {
            //explode ao redor
            Instantiate(go, FindObjectOfType<Player>().transform.position, Quaternion.identity);
            for (int i = 0; i < GameManager.instance.enemies.Count; i++)
            {
                // Only visible enemies are affected, so the same rule holds for DamageRoom, Stun,
                // Confusion and Poison.
                if (GameManager.instance.enemies[i].isVisible)
                {
                    //vai diminuir vida do inimigo
                    GameManager.instance.enemies[i].OnHit(0.5f, DamageType.Magic);
                }
            }
        }
        else if (type == ActiveItems.Fire)
        {
            //loop
            Player player = FindObjectOfType<Player>();

            GameObject newFire = Instantiate(go, player.transform.position, Quaternion.identity) as GameObject;
            // The four fires start on the player and head down, up, right and left, each targeting
            // "Enemy" with the same value of 1.
            newFire.GetComponent<Fire>().SetFire("Enemy", new Vector3(0, -1), 1);
            // Each fire is added to the GameManager's list after it is configured.
            GameManager.instance.AddFireToList(newFire.GetComponent<Fire>());

            newFire = Instantiate(go, player.transform.position, Quaternion.identity) as GameObject;
            newFire.GetComponent<Fire>().SetFire("Enemy", new Vector3(0, 1), 1);
            GameManager.instance.AddFireToList(newFire.GetComponent<Fire>());

            newFire = Instantiate(go, player.transform.position, Quaternion.identity) as GameObject;
            newFire.GetComponent<Fire>().SetFire("Enemy", new Vector3(1, 0), 1);
            GameManager.instance.AddFireToList(newFire.GetComponent<Fire>());

            newFire = Instantiate(go, player.transform.position, Quaternion.identity) as GameObject;
            newFire.GetComponent<Fire>().SetFire("Enemy", new Vector3(-1, 0), 1);
            GameManager.instance.AddFireToList(newFire.GetComponent<Fire>());
        }
        else if (type == ActiveItems.d6)
        {
            //muda a carta em todo tabuleiro
            GameManager.instance.boardScript.RerollResources();
        }
        else if (type == ActiveItems.Pet || type == ActiveItems.Swap || type == ActiveItems.Teleport)
        {
            Player player = FindObjectOfType<Player>();
            // Pet, Swap and Teleport share one path: the player is told which item set its
            // targeting range, and the effect itself happens there.
            player.SetRange(type);
        }
        else if (type == ActiveItems.Stealth)
        {
            //te deixa invisivel quando andar
            FindObjectOfType<Player>().Stealth(7);
        }
        else if (type == ActiveItems.Invincible)
        {
            //inimigos nao te atacam
            FindObjectOfType<Player>().Invincible(6);
        }
        else if (type == ActiveItems.Stun)
        {
            //loop em cada inimigo
            Instantiate(go, FindObjectOfType<Player>().transform.position, Quaternion.identity);
            for (int i = 0; i < GameManager.instance.enemies.Count; i++)
            {
                if (GameManager.instance.enemies[i].isVisible)
                {
                    GameManager.instance.enemies[i].Stun(2); //cada inimigo fica parado por 2 turnos
                }
            }
        }
        else if (type == ActiveItems.Confusion)
        {
            //loop
            Instantiate(go, FindObjectOfType<Player>().transform.position, Quaternion.identity);
            for (int i = 0; i < GameManager.instance.enemies.Count; i++)
            {
                if (GameManager.instance.enemies[i].isVisible)
                {
                    GameManager.instance.enemies[i].Confusion(2);
                }
            }
        }
        else if (type == ActiveItems.Poison)
        {
            Instantiate(go, FindObjectOfType<Player>().transform.position, Quaternion.identity);
            for (int i = 0; i < GameManager.instance.enemies.Count; i++)
            {
                if (GameManager.instance.enemies[i].isVisible)
                {
                    GameManager.instance.enemies[i].Poison(2); //cada inimigo fica envenenado por 2 turnos
                }
            }
        }
        else if (type == ActiveItems.DamageRange)
        {
            //loop em inimigos dentro de cada lugar da arma do player
            Player player = FindObjectOfType<Player>();
            // Slots with no range object keep the default Vector3.zero and match no enemy.
            Vector3[] rangePositions = new Vector3[player.weaponRange.Length];
            for (int i = 0; i < player.weaponRange.Length; i++)
            {
                if (player.weaponRange[i] != null)
                {
                    // Each slot takes the world position of the player's matching weapon-range
                    // object.
                    rangePositions[i] = player.weaponRange[i].transform.position;
                }
            }

            for (int i = 0; i < GameManager.instance.enemies.Count; i++)
            {
                //calculando se esta atacando
                Enemy enemy = GameManager.instance.enemies[i];
                // If the player has no weapon-range slots, the whole method returns here, after
                // the cooldown has already been spent.
                if (rangePositions.Length <= 0)
                    return;
                for (int j = 0; j < rangePositions.Length; j++)
                {
                    // Only exact x and y equality counts as a hit. An enemy on a tile shared by
                    // two slots is hit once for each slot, taking 1 magic damage each time.
                    if (player.weaponRange[j] != null && enemy.transform.position.x == rangePositions[j].x)
                    {
                        if (enemy.transform.position.y == rangePositions[j].y)
                        {
                            enemy.OnHit(1, DamageType.Magic);
                        }
                    }
                }
            }
        }
        else if (type == ActiveItems.Heal)
        {
            FindObjectOfType<Player>().Heal(0.5f, false);
        }
        else if (type == ActiveItems.TeleportShop)
        {
            // The player is placed two units below the shopkeeper's stored position.
            FindObjectOfType<Player>().SetPosition(GameManager.instance.boardScript.shopKeeperPos + new Vector3(0, -2));
        }
        else if (type == ActiveItems.Trap)
        {
            // The go prefab is placed through the board at the player's current position, not
            // created directly with Instantiate.
            GameManager.instance.boardScript.InstantiateBoard(go, FindObjectOfType<Player>().transform.position);
        }
    }
}
