/*
 * Clears the board cell at the wall's truncated integer position, then hides the wall object.
 */
using UnityEngine;

public class Lever : MonoBehaviour {
    public GameObject wall;
	
	public void SetWall(GameObject g)
    {
        wall = g;
    }

    public void RemoveWall()
    {
        GameManager.instance.boardScript.RemoveBlock((int)wall.transform.position.x, (int)wall.transform.position.y);
        wall.SetActive(false);
    }
}
