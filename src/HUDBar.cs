using UnityEngine;
using UnityEngine.UI;

public class HUDBar : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Copies the Canvas size every frame so the bar follows resolution changes. Needs an
		// object named Canvas.
		GetComponent<RectTransform>().sizeDelta = GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta;
	}
}
