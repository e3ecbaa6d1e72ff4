/*
 * Runs one boss turn's skill, depending on the boss type and the attached Enemy's movementTurnsA
 * counter. A Fire boss with the counter above zero turns red and clones the go prefab as fires
 * aimed at "Player". Each fire is registered with GameManager. A Spawn boss with the counter at
 * exactly zero places one clone of go on the board next to itself and makes it a normal enemy.
 */
using UnityEngine;

public class Boss : MonoBehaviour{
	public BossType type;
	/// <summary>
	/// Prefab cloned by SkillUse; a Fire boss needs it to carry a Fire component and a Spawn boss
	/// an Enemy component, since each branch reads that component from the clone.
	/// </summary>
	public GameObject go;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SkillUse(){
		// Each clone starts at the boss position with a unit direction, the tag "Player" and a
		// third argument of 1, and is then passed to GameManager to be tracked.
		if(this.type == BossType.Fire && this.GetComponent<Enemy>().movementTurnsA > 0){
			GetComponent<SpriteRenderer>().color = Color.red;
			GameObject t =  Instantiate(go, transform.position, Quaternion.identity) as GameObject;
			t.GetComponent<Fire>().SetFire("Player",new Vector3(0,-1),1);
			GameManager.instance.AddFireToList(t.GetComponent<Fire>());
			t =  Instantiate(go, transform.position, Quaternion.identity) as GameObject;
			t.GetComponent<Fire>().SetFire("Player",new Vector3(0,1),1);
			GameManager.instance.AddFireToList(t.GetComponent<Fire>());
			t =  Instantiate(go, transform.position, Quaternion.identity) as GameObject;
			t.GetComponent<Fire>().SetFire("Player",new Vector3(1,0),1);
			GameManager.instance.AddFireToList(t.GetComponent<Fire>());
			t =  Instantiate(go, transform.position, Quaternion.identity) as GameObject;
			t.GetComponent<Fire>().SetFire("Player",new Vector3(-1,0),1);
			GameManager.instance.AddFireToList(t.GetComponent<Fire>());
			// At 3 HP or less the burst grows from the four straight directions to eight by adding
			// the diagonals; for example HP 4 gives 4 fires and HP 3 gives 8.
			if(GetComponent<Enemy>().GetHP() <= 3){
				t =  Instantiate(go, transform.position, Quaternion.identity) as GameObject;
				t.GetComponent<Fire>().SetFire("Player",new Vector3(1,-1),1);
				GameManager.instance.AddFireToList(t.GetComponent<Fire>());
				t =  Instantiate(go, transform.position, Quaternion.identity) as GameObject;
				t.GetComponent<Fire>().SetFire("Player",new Vector3(-1,+1),1);
				GameManager.instance.AddFireToList(t.GetComponent<Fire>());
				t =  Instantiate(go, transform.position, Quaternion.identity) as GameObject;
				t.GetComponent<Fire>().SetFire("Player",new Vector3(+1,+1),1);
				GameManager.instance.AddFireToList(t.GetComponent<Fire>());
				t =  Instantiate(go, transform.position, Quaternion.identity) as GameObject;
				t.GetComponent<Fire>().SetFire("Player",new Vector3(-1,-1),1);
				GameManager.instance.AddFireToList(t.GetComponent<Fire>());
			}
		}
		// Fire acts while the counter is positive and Spawn only when it is zero, so the two types
		// use opposite states of the same counter.
		if(this.type == BossType.Spawn && this.GetComponent<Enemy>().movementTurnsA == 0){
			// n stays null when every side is blocked, and nothing spawns that turn.
			GameObject n = null;
			// Sides are tried in the fixed order up, down, left, right, and only the first one
			// whose AttemptClickAny returns false gets a clone, so at most one enemy appears per
			// call.
			if(!GetComponent<Enemy>().AttemptClickAny(new Vector3(0,1))){
				n = GameManager.instance.boardScript.InstantiateBoard(go, transform.position+new Vector3(0,1));
			}
			else if(!GetComponent<Enemy>().AttemptClickAny(new Vector3(0,-1))){
				n = GameManager.instance.boardScript.InstantiateBoard(go, transform.position+new Vector3(0,-1));
			}
			else if(!GetComponent<Enemy>().AttemptClickAny(new Vector3(-1,0))){
				n = GameManager.instance.boardScript.InstantiateBoard(go, transform.position+new Vector3(-1,0));
			}
			else if(!GetComponent<Enemy>().AttemptClickAny(new Vector3(1,0))){
				n = GameManager.instance.boardScript.InstantiateBoard(go, transform.position+new Vector3(1,0));
			}
			if(n != null)
				n.GetComponent<Enemy>().SetNormalEnemy();
		}
	}
}
