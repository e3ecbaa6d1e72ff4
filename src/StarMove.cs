/*
 * Scrolls the object left by a random 0.01 to 0.08 units per frame, wrapping it from below x -10
 * to x 10.
 */
using UnityEngine;

public class StarMove : MonoBehaviour {

	float speed;

	void Start () {
		speed = Random.Range(-0.01f,-0.08f);
	}
	

	void Update () {
		transform.position = transform.position + new Vector3(speed,0);
		if(transform.position.x < -10)
			transform.position = new Vector3(10,transform.position.y);
	}
}
