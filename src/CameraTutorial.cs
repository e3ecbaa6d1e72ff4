using UnityEngine;

public class CameraTutorial : MonoBehaviour{
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnClickB(){
		// Loads the main scene from the tutorial.
		Application.LoadLevel("Main");
	}
}
