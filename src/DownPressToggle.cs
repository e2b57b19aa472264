using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An on/off switch that flips as soon as it is pressed, not on release; its state shows as which
/// of its two graphics is active.
/// </summary>
public class DownPressToggle : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    private GameObject m_onGraphic;
    [SerializeField]
    private GameObject m_offGraphic;

    private bool m_isOn;

    private event Action<bool> m_onClickAction = delegate {};

    public void addOnClickAction(Action<bool> p_onClickAction)
    {
        this.m_onClickAction += p_onClickAction;
    }

    public void removeOnClickAction(Action<bool> p_onClickAction)
    {
        this.m_onClickAction -= p_onClickAction;
    }

    /// <summary>
    /// Shows the state only; nobody is told.
    /// </summary>
    public void setIsOn(bool p_isOn)
    {
        m_isOn = p_isOn;
        m_onGraphic.SetActive(m_isOn);
        m_offGraphic.SetActive(!m_isOn);
    }

    // IPointerDownHandler
    public void OnPointerDown(PointerEventData p_data)
    {
        setIsOn(!m_isOn);
        m_onClickAction?.Invoke(m_isOn);
    }
}
