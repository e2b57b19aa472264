/*
 * Serializable player settings and progress: the sound and music switches, the current level,
 * several counters and a list of per-level records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerData
{
    public bool playMusic;
    public bool playSound;
    public int currentLevel;
    public int zombieKillCount;
    public int vampireKillCount;
    public int headWalkStepCount;
    public int undoCount;
    public int reviveCount;
    public List<PlayerLevelData> levelData;

    public PlayerData()
    {
    }
}
