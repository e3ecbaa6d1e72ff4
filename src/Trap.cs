/*
 * A turn-based trap that registers with GameManager when it starts and unregisters when it is
 * destroyed. Each UpdateTrap call either counts its cooldown down and shows the disabled sprite,
 * or resets the cooldown and fires. A Fire trap that fires sends out four flames, one along each
 * axis direction, and registers each one with GameManager.
 */
using UnityEngine;

public class Trap : MonoBehaviour
{
    public TrapType type;
    public int cdMax, cdAtual;
    public Sprite spriteActive, spriteDisable;
    public GameObject go;

	// Use this for initialization
	void Start () {
        // Random.Range with int bounds excludes cdMax, so traps start anywhere from 0 to cdMax-1
        // and do not all fire on the same call.
        cdAtual = Random.Range(0, cdMax);
        GameManager.instance.AddTrapToList(this);
	}

    /// <summary>
    /// Unregisters the trap however it is destroyed, so the manager never keeps a destroyed trap.
    /// </summary>
    private void OnDestroy()
    {
        GameManager.instance.RemoveTrapFromList(this);
    }
	
    /// <summary>
    /// The trap fires once every cdMax+1 calls. For example, with cdMax 3 and cdAtual 1: the first
    /// call drops cdAtual to 0 and shows the disabled sprite; the second call resets it to 3, shows
    /// the active sprite and fires.
    /// </summary>
    public void UpdateTrap()
    {
        if (cdAtual <= 0)
            cdAtual = cdMax;
        else
        {
            cdAtual--;
            GetComponent<SpriteRenderer>().sprite = spriteDisable;
            return;
        }

        GetComponent<SpriteRenderer>().sprite = spriteActive;
        if (type == TrapType.Fire)
        {
            GameObject newGo = Instantiate(go, transform.position, Quaternion.identity) as GameObject;

            // Each flame receives the "Player" string, a unit direction and 1f, and is registered
            // with GameManager right after it is set up.
            newGo.GetComponent<Fire>().SetFire("Player", new Vector3(0, -1), 1f);
            GameManager.instance.AddFireToList(newGo.GetComponent<Fire>());

            newGo = Instantiate(go, transform.position, Quaternion.identity) as GameObject;

            newGo.GetComponent<Fire>().SetFire("Player", new Vector3(0, 1), 1f);
            GameManager.instance.AddFireToList(newGo.GetComponent<Fire>());


            newGo = Instantiate(go, transform.position, Quaternion.identity) as GameObject;

            newGo.GetComponent<Fire>().SetFire("Player", new Vector3(1, 0), 1f);
            GameManager.instance.AddFireToList(newGo.GetComponent<Fire>());


            newGo = Instantiate(go, transform.position, Quaternion.identity) as GameObject;

            newGo.GetComponent<Fire>().SetFire("Player", new Vector3(-1, 0), 1f);
            GameManager.instance.AddFireToList(newGo.GetComponent<Fire>());

        }
    }
}
