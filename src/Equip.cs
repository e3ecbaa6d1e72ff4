/*
 * Carries only a pickUp flag for other components; it has no behaviour of its own.
 */
using UnityEngine;

public class Equip : MonoBehaviour {

	public bool pickUp;

	void Start () {

	}

	void Update () {

	}
}
