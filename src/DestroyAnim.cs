/*
 * Destroys its own game object 0.27 seconds after Start, using a coroutine.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;

public class DestroyAnim : MonoBehaviour
{
    private void Start ()
    {
        StartCoroutine (Die ());
    }

    private void Update ()
    {
    }

    IEnumerator Die()
    {
        // WaitForSeconds uses scaled time, so a zero timeScale delays the destroy.
        yield return new WaitForSeconds (0.27f);
        Destroy (gameObject);
    }

}
