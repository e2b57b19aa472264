using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One named clip of a SpriteAnimation, set from the prefab: its frames in order and whether it
/// starts over after the last one.
/// </summary>
[Serializable]
public class SpriteAnimationClip
{
    public string name;
    public List<Sprite> frames = new List<Sprite>();
    public bool loop = true;
}
