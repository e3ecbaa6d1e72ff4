/*
 * Node holds G and H, F fixed at construction as G + H, a parent link and an Int2 position.
 */
using UnityEngine;
public class Node
{
	public int H;
	public int F;
	public int G;
	public Node parent; //Parent Node

	public Int2 pos;

	public Node(int g, int h, Int2 pos, Node parent)
		{
			G = g;
			H = h;
			F = G + H;
			this.parent = parent;
			this.pos = pos;
		}
}

public class Int2{
	public int X;
	public int Y;

	public Int2(int x, int y){
		X = x;
		Y = y;
	}
}
