/*
 * Gold turns a world object into a canvas element: MoveTo converts its position to screen space,
 * reparents it under the Canvas-tagged object, scales it to 50 and starts MoveCR. MoveCR then
 * flies it at 10 units per second and destroys it on arrival.
 */
using UnityEngine;
using System.Collections;

public class Gold : MonoBehaviour {
	public int qt;
	private float moveSpeed;
	public Vector3 movePosition;
	
	public void SetQt(int qt){
		this.qt = qt;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void MoveTo(Vector3 pos){
		movePosition = pos;
		transform.position = Camera.main.WorldToScreenPoint(transform.position);
		transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
		transform.localScale = new Vector3(50, 50);
		moveSpeed = 10;
		StartCoroutine(MoveCR());
	}

	IEnumerator MoveCR(){
		float sqrRemainingDistance = (transform.position - movePosition).sqrMagnitude;
		// A squared distance of 10 ends the flight within about 3.16 units of the goal.
		while (sqrRemainingDistance > 10) {
			transform.position = Vector3.MoveTowards (transform.position, movePosition, moveSpeed * Time.deltaTime);
			sqrRemainingDistance = (transform.position - movePosition).sqrMagnitude;
			yield return null;
		}
		Destroy(gameObject);
	}
}
