/*
 * Grid positions for one link from a source tile to a target tile.
 */
using UnityEngine;

public class Connection
{
    public Vector2 source;
    public Vector2 target;
}
