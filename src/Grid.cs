/*
 * Builds a walkability grid from the map's physics and entity layers and answers neighbour and
 * position lookups for Pathfinding, which also stores its result in path.
 */
using UnityEngine;
using System.Collections.Generic;

public class Grid{
	
	public Node[,] nodes;
	
	public int sizeX, sizeY;
	public List<Node> path;
	
	public static Grid CreateGrid(MapController p_map)
	{
		Grid grid = new Grid();
		
		grid.sizeX = p_map.level.width;
		// One row more than the level height is allocated, so row index height also exists.
		grid.sizeY = p_map.level.height + 1;
		grid.nodes = new Node[grid.sizeX, grid.sizeY];
		
		for(int i = 0; i < grid.sizeX; i ++)
		{
			for(int j = 0; j < grid.sizeY; j ++)
			{
				Vector2 pos = new Vector2(i, j);
				
				Entity entFloor = p_map.getEntity(MapController.PHYSICS_LAYER, pos);
				bool floorBlocks = entFloor != null && (entFloor.id & 549) != 0x0;
				
				Entity entOccupant = p_map.getEntity(MapController.ENTITY_LAYER, pos);
				bool entityBlocks = entOccupant != null && (entOccupant.id & Entity.PLAYER) == 0x0;

				// A cell is blocked when its floor entity matches mask 549 or an entity without the
				// PLAYER id bit stands in it; cells empty on both layers are walkable.
				bool walkable = !floorBlocks && !entityBlocks;
				
				grid.nodes[i, j] = new Node(walkable, pos, i, j);
				
			}
		}
		
		return grid;
		
	}
	
	public List<Node> GetNeighbours(Node node)
	{
		List<Node> neighours = new List<Node>();

		// Returns up to four orthogonal neighbours in the order below, above, left, right;
		// unwalkable ones are included and left for the caller to filter.
		if(node.gridY > 0)
		{
			Node next = nodes[node.gridX, node.gridY - 1];
			neighours.Add(next);
		}
		
		if(node.gridY < sizeY - 1)
		{
			Node next = nodes[node.gridX, node.gridY + 1];
			neighours.Add(next);
		}

		if(node.gridX > 0)
		{
			Node next = nodes[node.gridX - 1, node.gridY];
			neighours.Add(next);
		}
		
		if(node.gridX < sizeX - 1)
		{
			Node next = nodes[node.gridX + 1, node.gridY];
			neighours.Add(next);
		}
		
		return neighours;
	}
	
	public Node NodeFromWorldPoint(Vector2 worldPosition)
	{
		// Coordinates are truncated to ints and used directly as indices, so positions outside the
		// grid throw IndexOutOfRangeException.
		return nodes[(int)worldPosition.x, (int)worldPosition.y];
	}
}
