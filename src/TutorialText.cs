using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Only holds a trigger name for other scripts to read.
/// </summary>
public class TutorialText : MonoBehaviour
{
    
    public string trigger;


	// Use this for initialization
	void Start ()
    {
	
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
