using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class CameraFollow : MonoBehaviour
{
	public Transform target;
	public float smooth  = 0.1f;
	public bool shadows = true;
	public bool distant = false;
	private bool buttonActive;
	private List<GameObject> buttons;
	private float distance;
	// Use this for initialization
	void Start (){
		buttons = new List<GameObject>();
		distance = Camera.main.orthographicSize;
	}

	// Update is called once per frame
	void Update () {
		//follows the target or centers on the board
		if(!distant){
			// Z stays at -10 so the camera is always in front of the 2D board.
			transform.position = new Vector3(target.position.x, target.position.y, -10);
			// Following moves the view, so world-anchored labels for enemies, shop items, NPCs and
			// the player are repositioned each frame.
			foreach(Enemy e in GameManager.instance.enemies){
				e.UpdateMoveText();
			}
			foreach(ItemSell i in GameManager.instance.sellItems){
				i.UpdatePosition();
			}
			foreach(NPC n in GameManager.instance.npcs){
				n.UpdatePosition();
			}
			GameObject.FindObjectOfType<Player>().UpdateMoveText();
		}
		else{
			// Rows is used for both axes, which centres the view on a square board; integer
			// division floors odd sizes.
			transform.position = new Vector3(GameManager.instance.boardScript.rows/2,
				GameManager.instance.boardScript.rows/2, -10);
		}

		//refreshes camera distance
		if(Camera.main.orthographicSize != distance && !distant){
			// Steps 0.5 per frame toward the target size; a target that is not a multiple of 0.5
			// away from the current size makes it overshoot back and forth.
			if(Camera.main.orthographicSize > distance){
				Camera.main.orthographicSize -= 0.5f;
			}
			else{
				Camera.main.orthographicSize += 0.5f;
			}
		}
	}

	//shows/hide shadows
	public void RemoveShadows(){

		//computes or removes
		if(shadows){
			GameManager.instance.boardScript.RemoveShadows();
		}
		else{
			GameManager.instance.boardScript.ComputeShadows();
		}
		//toggles
		shadows = !shadows;
	}

	//camera zoom
	public void CameraDistance(){
		// Switches between a close view of 3 and an overview of 20; the flag is flipped after, so
		// it describes the new state.
		Camera.main.orthographicSize = distant ? 3 : 20;
		distant = !distant;
	}

	//set distance
	public void SetDistance(float d){
		distance = d;
	}

	//Buttons
	public void ClearMisc(){
		GameManager.instance.ClearMiscText();
	}
	public void Reload(){
		GameManager.instance.InitGame();
	}
	public void Save(){
		SaveLoad.Save ();
	}
	public void Load(){
		SaveLoad.Load ();
	}
	public void ReloadBoss(){
		GameManager.instance.InitGameBoss();
	}
	public void ReloadTutorial(){
		GameManager.instance.InitGameTutorial();
	}
	public void HardReload(){
		Application.LoadLevel ("Main");
	}
	public void ToggleButtons(){
		this.buttonActive = !this.buttonActive;
		if(this.buttonActive){
			foreach(GameObject g in this.buttons){
				g.SetActive(true);
			}
		}
		else{
			foreach(GameObject g in this.buttons){
				g.SetActive(false);
			}
		}
	}

	//spawn items via id
	public void Spawn(){
		// Item 2 takes the opposite of item 1's state before item 1 toggles, so both end up
		// sharing the same new state. Hidden labels are found under the canvas, where Find does
		// not see them.
		Transform canvas = GameObject.FindGameObjectWithTag ("Canvas").transform;
		canvas.FindChild ("TextItemId2").gameObject.SetActive(!canvas.FindChild ("TextItemId1").gameObject.activeSelf);
		canvas.FindChild ("TextItemId1").gameObject.SetActive(!canvas.FindChild ("TextItemId1").gameObject.activeSelf);
		canvas.FindChild ("TextItemId").gameObject.SetActive(!canvas.FindChild ("TextItemId").gameObject.activeSelf);
	}

	public void SpawnId(InputField id){
		// int.Parse throws on empty or non-numeric input, so nothing is spawned then.
		GameManager.instance.boardScript.SpawnItem(int.Parse(id.text));
	}

	//camera shake
	public void Shake(){
		// Offsets are added to the current position, so the shake drifts while running; the follow
		// in Update pulls it back afterwards.
		InvokeRepeating("CameraShake", 0, 0.01f);
		// About 20 random nudges occur in the 0.2 second window before the repeat is cancelled.
		Invoke("StopShake", 0.2f);
	}
	
	void CameraShake(){
		Camera.main.transform.position = new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), UnityEngine.Random.Range(-0.2f, 0.2f), 0) + Camera.main.transform.position;
	}
	
	void StopShake(){
		CancelInvoke("CameraShake");
	}
}
