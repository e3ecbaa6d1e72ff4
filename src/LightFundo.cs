using UnityEngine;

/// <summary>
/// Spins its object by half a degree each frame, so the speed depends on frame rate.
/// </summary>
public class LightFundo : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        transform.Rotate(new Vector3(0, 0, 0.5f));
	}
}
