using UnityEngine;

/// <summary>
/// Behaviour holds no logic; it only attaches to a GameObject.
/// </summary>
public class PurchaseLoading : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }
    
    // Update is called once per frame
    void Update()
    {

    }
}
