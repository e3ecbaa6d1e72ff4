/*
 * Sways the object on an ellipse around its start position, cosine on X and sine on Y, with radii
 * floatStrengthX and floatStrengthY at speed radians per second.
 */
using UnityEngine;

public class FloatingBehavior : MonoBehaviour {

  private float originalY;
  private float originalX;

  public float floatStrengthY = 40;
  public float floatStrengthX = 10;
	public float speed=1;

  void Start () {
    originalY = this.transform.position.y;
    originalX = this.transform.position.x;
  }

  void Update () {
    this.transform.position = new Vector3(originalX + (float)System.Math.Cos(Time.time*speed) * floatStrengthX, originalY + (float)System.Math.Sin(Time.time*speed) * floatStrengthY, this.transform.position.z);
  }
}
