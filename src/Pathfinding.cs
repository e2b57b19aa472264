/*
 * Runs an A* search over a Grid and leaves the route in the grid's path list, from the step after
 * the start up to the target; an unreachable target leaves path empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pathfinding : MonoBehaviour {
	
	public static Grid m_grid;
	
	public static void FindPath(Vector2 startPos, Vector2 targetPos, Grid p_grid)
	{
		m_grid = p_grid;
		m_grid.path = new List<Node>();
		
		Node startNode = m_grid.NodeFromWorldPoint(startPos);
		Node targetNode = m_grid.NodeFromWorldPoint(targetPos);
		
		List<Node> openSet = new List<Node>();
		HashSet<Node> closedSet = new HashSet<Node>();
		openSet.Add(startNode);
		
		while(openSet.Count > 0)
		{
			Node node = openSet[0];
			// Picks the open node with the lowest fCost, breaking ties by lower hCost; among exact
			// ties the earliest stays.
			for(int i = 1;i < openSet.Count; i ++)
			{
				if(openSet[i].fCost < node.fCost || openSet[i].fCost == node.fCost)
				{
					if(openSet[i].fCost < node.fCost || openSet[i].hCost < node.hCost)
						node = openSet[i];
				}
			}
			
			openSet.Remove(node);
			closedSet.Add(node);
			
			if(node == targetNode)
			{
				RetracePath(startNode, targetNode);
				return;
			}
				
			foreach(Node neighbour in m_grid.GetNeighbours(node) )
			{
				if(!neighbour.walkable || closedSet.Contains(neighbour))
					continue;
					
				int newCostToNeighbour = node.gCost + GetDistance(node, neighbour);
				// Nodes not yet open get costs and a parent unconditionally, while open ones
				// change only when this route is cheaper.
				if(newCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour))
				{
					neighbour.gCost = newCostToNeighbour;
					neighbour.hCost = GetDistance(neighbour, targetNode);
					neighbour.parent = node;
					
					if(!openSet.Contains(neighbour))
						openSet.Add(neighbour);
				}
			}
		}
	}
	
	static void RetracePath(Node startNode, Node endNode)
	{
		List<Node> path = new List<Node>();
		Node tempNode = endNode;
		
		// Follows parent links back from the target; when start equals target the loop never runs
		// and the path is empty.
		while(tempNode != startNode)
		{
			path.Add(tempNode);
			tempNode = tempNode.parent;
		}
		
		path.Reverse();
		m_grid.path = path;
	}
	
	static int GetDistance(Node nodeA, Node nodeB)
	{
		// Horizontal steps cost 2 and vertical ones 1, and the same rule serves as the heuristic
		// toward the target.
		if(nodeA.worldPosition.y == nodeB.worldPosition.y)
			return 2;

		return 1;
	}
}
