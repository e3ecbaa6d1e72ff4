using System.Collections.Generic;
using UnityEngine;

public partial class BoardManager
{
	/// <summary>
	/// Side 0 takes the room of salas farthest left, 1 farthest right, 2 lowest and 3 highest as
	/// roomOnPath, and puts a width x height roomOff beyond it with one wall tile between them. Its
	/// middle row (sides 0 and 1) or column (sides 2 and 3) matches roomOnPath's, so the corridor
	/// drawn from the centres runs through both. salas is left as it is.
	/// </summary>
	private void GetOffSala(int side, List<Rect> salas, ref Rect roomOnPath, ref Rect roomOff, int width, int height){
		roomOnPath = salas [0];
		foreach (var item in salas) {
			if ((side == 0 && item.x < roomOnPath.x) || (side == 1 && item.xMax > roomOnPath.xMax)
			    || (side == 2 && item.y < roomOnPath.y) || (side == 3 && item.yMax > roomOnPath.yMax)) {
				roomOnPath = item;
			}
		}
		int x = (int)roomOnPath.center.x - width / 2;
		int y = (int)roomOnPath.center.y - height / 2;
		if (side == 0) {
			x = (int)roomOnPath.x - 1 - width;
		}
		if (side == 1) {
			x = (int)roomOnPath.xMax + 1;
		}
		if (side == 2) {
			y = (int)roomOnPath.y - 1 - height;
		}
		if (side == 3) {
			y = (int)roomOnPath.yMax + 1;
		}
		roomOff = new Rect (x, y, width, height);
	}
}
