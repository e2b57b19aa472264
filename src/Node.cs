/*
 * One grid cell for A* search; gCost, hCost and parent are written by Pathfinding, and fCost sums
 * the first two.
 */
using UnityEngine;

public class Node{
	
	public bool walkable;
	public Vector3 worldPosition;
	public int gridX, gridY;
	
	public int gCost;
	public int hCost;
	
	public Node parent;
	
	public Node (bool _walkable, Vector3 _worldPos, int _gridX, int _gridY)
	{
		walkable = _walkable;
		worldPosition = _worldPos;
		gridX = _gridX;
		gridY = _gridY;
	}
	
	public int fCost
	{
		get { return gCost + hCost; }
	}
	
}
