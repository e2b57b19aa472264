/*
 * Saved state of one entity, built by getMeta and read by applyMeta. values carries extras for
 * each type, such as BulletBlock's count and fired.
 */
using System.Collections.Generic;
using UnityEngine;

public class Meta
{
    public int id;
    public int layer;
    public bool active;
    public Vector2 position;
    public Vector2 direction;
    public Vector2 looking;
    public bool deathDiving;
    public bool erased;
    public Dictionary<string, object> values;

    public Meta()
    {
        this.values = new Dictionary<string, object>();
    }
}
