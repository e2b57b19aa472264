/*
 * Holds a snapshot for restoring a level: the shared timing values and one Meta per entity. The
 * metas list starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelBackup
{
    public int playerWalkPhase;
    public int enemyWalkPhase;
    public int turnFrames;
    public int totalEntities;
    public List<Meta> metas;

    public LevelBackup()
    {
        metas = new List<Meta>();
    }
}
