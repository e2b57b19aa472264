/*
 * A reusable popup with body text and optional close and confirm buttons, whose presses are raised
 * as public events. close plays the out animation and then destroys the object. closeSilent only
 * deactivates it, so it can be opened again.
 */
using UnityEngine;
using UnityEngine.UI;

public class Popup : View
{
    [SerializeField]
    private CanvasGroup m_background;
    [SerializeField]
    private RectTransform m_content;

    [SerializeField]
    private Text m_body;

    [SerializeField]
    private Button m_closeButton;
    [SerializeField]
    private Button m_confirmButton;

    public event System.Action closeAction = delegate { };
    public event System.Action confirmAction = delegate { };

    //------------------------------------------
    // Public Functions
    //------------------------------------------
    public override void open()
    {
        doPopupInAnimation(m_content, m_content.GetComponent<CanvasGroup>(), m_background);

        // A popup closed by code kept its listeners, so they come off before being added again.
        removeListeners();

        // Unity's object truth test lets either button be left unassigned in the inspector.
        if (m_closeButton)
            m_closeButton.onClick.AddListener(onCloseButton);

        if (m_confirmButton)
            m_confirmButton.onClick.AddListener(onConfirmButton);
    }

    public override void close()
    {
        doPopupOutAnimation(m_content, m_content.GetComponent<CanvasGroup>(), m_background, base.closeImmediate);
    }

    public void closeSilent()
    {
        // Deactivating instead of destroying keeps the object available for the next open.
        doPopupOutAnimation(m_content, m_content.GetComponent<CanvasGroup>(), m_background, () => gameObject.SetActive(false));
    }

    public void setBody(string p_text)
    {
        m_body.text = p_text;
    }

    //------------------------------------
    // Private Functions
    //------------------------------------
    private void onCloseButton()
    {
        // Listeners come off before the event is raised, so further presses do nothing until the
        // next open.
        removeListeners();
        this.closeAction?.Invoke();
    }

    private void onConfirmButton()
    {
        removeListeners();
        this.confirmAction?.Invoke();
    }

    private void removeListeners()
    {
        if (m_closeButton)
            m_closeButton.onClick.RemoveListener(onCloseButton);

        if (m_confirmButton)
            m_confirmButton.onClick.RemoveListener(onConfirmButton);

    }
}
