using UnityEngine;

/// <summary>
/// Loads the tutorial scene.
/// </summary>
public class LoaderScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	public void Load()
	{
		Application.LoadLevel("Tutorial");
	}
}
