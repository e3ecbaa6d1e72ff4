/*
 * Tints a selection marker by its action type, and when it is clicked, passes its object and type
 * to the Player found by name.
 */
using UnityEngine;

public class Select : MonoBehaviour {
	
	public SelectType type;

	void OnMouseDown()
	{
		GameObject.Find("Player").GetComponent<Player>().ClickOnSelect(gameObject, type);
	}

	public void SetType(SelectType t){
		type = t;
		// Attack is tinted red, Move blue and Interact magenta.
		if(t == SelectType.Attack){
			GetComponent<SpriteRenderer>().color = new Color(255,0,0);
		}
		if(t == SelectType.Move){
			GetComponent<SpriteRenderer>().color = new Color(0,0,255);
		}
		if(t == SelectType.Interact){
			GetComponent<SpriteRenderer>().color = new Color(255,0,255);
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
