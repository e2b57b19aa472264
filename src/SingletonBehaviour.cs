using UnityEngine;

/// <summary>
/// A behaviour reachable from anywhere through Instance: the last one awoken.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
    private static T m_instance;
    public static T Instance { get { return m_instance; } }

    protected virtual void Awake()
    {
        m_instance = (T)this;
    }
}
