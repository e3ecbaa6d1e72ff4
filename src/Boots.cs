using UnityEngine;
using System;
using UnityEngine.UI;

public class Boots : MonoBehaviour{
	public bool isBroken;
	public Vector2[] area;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Only broken boots get a new pattern; working boots keep whatever area was assigned, and a
	/// call always replaces all six offsets.
	/// </summary>
	public void Refresh(){
		if(isBroken){
			this.area = new Vector2[6];
			for(int i = 0; i < 6; i++){
				// Random.Range with ints excludes the max, so each offset component is in -2..2, a
				// 5x5 square around the unit.
				this.area[i] = new Vector2(UnityEngine.Random.Range(-2,3),UnityEngine.Random.Range(-2,3));
			}
		}
	}

}
