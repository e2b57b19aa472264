/*
 * A target cell and the ordered points of one path, as parsed by Level.decode.
 */
using System.Collections.Generic;
using UnityEngine;

public class NodePath
{
    public Vector2 target;
    public List<Vector2> points;

    public NodePath()
    {
    }
}
