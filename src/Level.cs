/*
 * Parses a level from JSON into its dimensions, tile layers, connections and node paths. decode
 * reads the "level" object for size, start, turn frames and the static walk phases on Character.
 * It then builds one height-by-width string grid per name in LAYER_NAMES, filled with "-" when
 * that layer is missing or empty and otherwise with RLE-decoded tiles in row-major order. The y
 * values of connections and paths are flipped by subtracting them from height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Level
{
    public string name;
    public int width;
    public int height;
    public int startX;
    public int startY;
    public int turnFrames;
    public List<string[,]> level;
    public List<Connection> connections;
    public List<NodePath> paths;
    /// <summary>
    /// This order fixes each grid's index in level, because decode adds the grids in this order.
    /// </summary>
    public static string[] LAYER_NAMES = { "background", "tile", "entity", "playerMissile", "enemyMissile", "levelControl" };

    public const int WALL = 0x1;
    public const int LADDER = 0x2;
    public const int MISSILE = 0x2;
    public const int ROAD = 0x20;
    public const int MOVABLE = 0x200;

    public enum ENTITY_LAYER { Background = -1 }

    public Level()
    {
    }

    public void decode(string p_json)
    {
        IDictionary raw = Json.Deserialize(p_json) as IDictionary;
        IDictionary levelData = raw["level"] as IDictionary;
        // "conn" and "paths" may be absent; each then yields an empty list. The "level" and
        // "layers" objects are expected to be present.
        IList connectionList = raw["conn"] as IList;
        IList pathList = raw["paths"] as IList;
        name = getString(levelData, "name");
        width = getInt(levelData, "width");
        height = getInt(levelData, "height");
        startX = getInt(levelData, "startX");
        startY = getInt(levelData, "startY");
        turnFrames = getInt(levelData, "turnFrames");
        // These are process-wide statics, so decoding a level changes the walk phases for every
        // Character.
        Character.playerWalkPhase = getInt(levelData, "playerWalkPhase");
        Character.enemyWalkPhase = getInt(levelData, "enemyWalkPhase");
        // Parse tiles
        level = new List<string[,]>();
        IDictionary layers = raw["layers"] as IDictionary;
        List<string> tiles = null;
        string[,] layer = null;
        string data = string.Empty;
        for (int i = 0; i < LAYER_NAMES.Length; i++)
        {
            layer = new string[height, width];
            data = getString(layers, LAYER_NAMES[i]);
            if (string.IsNullOrEmpty(data))
            {
                for (int h = 0; h < height; h++)
                {
                    for (int w = 0; w < width; w++)
                    {
                        layer[h, w] = "-";
                    }
                }
            }
            else
            {
                // Tiles are read at index w + h * width; with width 10, tile 23 goes to row 2,
                // column 3. The decoded list must hold at least width * height entries.
                tiles = RLE.uncompress(data, ':', ',');
                for (int h = 0; h < height; h++)
                {
                    for (int w = 0; w < width; w++)
                    {
                        layer[h, w] = tiles[w + h * width];
                    }
                }
            }
            level.Add(layer);
        }
        string debugText = string.Empty;
        debugText += "CONNECTIONS\n";
        // Parse connections
        connections = new List<Connection>();
        if (connectionList != null)
        {
            foreach (IDictionary conn in connectionList)
            {
                Connection connection = new Connection();
                // Rows are flipped: with a height of 12, a stored sy of 2 becomes 10.
                int sy = height - getInt(conn, "sy");
                int my = height - getInt(conn, "my");
                connection.source = new Vector2(getInt(conn, "sx"), sy);
                connection.target = new Vector2(getInt(conn, "mx"), my);
                connections.Add(connection);
                debugText += string.Format("{0} => {1}\n", connection.source, connection.target);
            }
        }
        debugText += "PATHS\n";
        // Parse paths
        paths = new List<NodePath>();
        if (pathList != null)
        {
            foreach (IDictionary pathObj in pathList)
            {
                NodePath path = new NodePath();
                path.target = new Vector2(getInt(pathObj, "x"), height - getInt(pathObj, "y"));
                path.points = new List<Vector2>();
                // Each path object must carry a "pts" list, and its points keep their stored
                // order.
                IList pointsList = pathObj["pts"] as IList;
                debugText += string.Format("target: {0}\n", path.target);
                foreach (IDictionary pathPoint in pointsList)
                {
                    Vector2 p = new Vector2(getInt(pathPoint, "x"), height - getInt(pathPoint, "y"));
                    path.points.Add(p);
                    debugText += string.Format("node: {0}\n", p);
                }
                paths.Add(path);
            }
        }
        // The text built in debugText is assembled here but never returned or stored by this method.
        for (int i = 0; i < level.Count; i++)
        {
            debugText += string.Format("{0}\n", LAYER_NAMES[i]);
            for (int h = 0; h < height; h++)
            {
                for (int w = 0; w < width; w++)
                {
                    debugText += string.Format("{0},", level[i][h, w]);
                }
                debugText += "\n";
            }
        }
    }

    /// <summary>
    /// A missing key yields an empty string, which decode treats as a blank layer.
    /// </summary>
    private string getString(IDictionary p_obj, string p_key)
    {
        if (p_obj.Contains(p_key))
        {
            return p_obj[p_key].ToString();
        }
        return string.Empty;
    }

    /// <summary>
    /// A missing key yields 0. Present values are parsed from their text, so text that is not an
    /// integer makes int.Parse throw.
    /// </summary>
    private int getInt(IDictionary p_obj, string p_key)
    {
        if (p_obj.Contains(p_key))
        {
            return int.Parse(p_obj[p_key].ToString());
        }
        return 0;
    }
}
