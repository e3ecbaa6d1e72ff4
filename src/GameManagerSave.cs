using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Plain class, not a MonoBehaviour, so Unity never calls Start or Update here.
/// </summary>
public class GameManagerSave {
	public GameManagerSave () {}
	
	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}
}
