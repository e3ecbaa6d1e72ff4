using UnityEngine;

/// <summary>
/// step is public but hidden in the Inspector, so it is set only from code.
/// </summary>
public class Ground : MonoBehaviour {
	//Esse step é pra o tile invisível poder remover/setar os inimigos em tiles da forma que eles estão
	//Pensa a lógica é que eu vou setar isso no BlockPlayer e no BlockSolid e usar para boolean no pathfind
	[HideInInspector]
	public bool step;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
