using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the ordered level text assets and the index of the current one. setCurrentLevel stores any
/// int unchecked, so getCurrent throws if that index is outside the list.
/// </summary>
public class LevelData : MonoBehaviour
{
    [SerializeField]
    private List<TextAsset> m_levels;

    private int m_currentIndex;

    public LevelData()
    {
    }

    public void setCurrentLevel(int p_level)
    {
        m_currentIndex = p_level;
    }

    public TextAsset getCurrent()
    {
        return m_levels[m_currentIndex];
    }

    public int getCount()
    {
        return m_levels.Count;
    }

    public int getCurrentIndex()
    {
        return m_currentIndex;
    }
}
