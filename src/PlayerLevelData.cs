/*
 * Serializable progress for one level: whether its cross was collected and whether it is unlocked.
 */
using System;

[Serializable]
public class PlayerLevelData
{
    public bool crossCollected;
    public bool unlocked;

    public PlayerLevelData()
    {
    }
}
