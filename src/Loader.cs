using UnityEngine;

public class Loader : MonoBehaviour {

	public GameObject gameManager;

	void Awake()
	{
		// Makes only one GameManager when scenes load again.
		if (GameManager.instance == null) 
		{
			Instantiate(gameManager);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
