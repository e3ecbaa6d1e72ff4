/*
 * Swaps a projectile's sprite between a flying arrow drawn on the Items layer and a stuck sprite
 * drawn on the Units layer.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {
	public Sprite stuck;
	public Sprite arrow;
	public Sprite stuckFront;
	public bool isFlying = true;
	// Use this for initialization
	public void Start () {

	}

	public void SetStuck(){
		// The rotation is a quaternion, so this reads its z component rather than an angle; a
		// negative value picks the front-facing stuck sprite.
		if(transform.rotation.z < 0){
			GetComponent<SpriteRenderer>().sprite = stuckFront;
		}
		else{
			GetComponent<SpriteRenderer>().sprite = stuck;
		}
		GetComponent<SpriteRenderer>().sortingLayerName = "Units";
	}
	public void SetArrow(){
		GetComponent<SpriteRenderer>().sprite = arrow;
		GetComponent<SpriteRenderer>().sortingLayerName = "Items";
	}
}
