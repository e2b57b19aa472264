/*
 * Counts a timer down by the frame time and, when it reaches zero, plays a strike sound, tweens
 * the main camera's colour white and black twice, plays the STRIKE sprite animation and restarts
 * the timer. Start must run first because it caches the animator and camera that the strike uses.
 */
using UnityEngine;
using DG.Tweening;

public class LighteningGUI : MonoBehaviour
{
    public const float STRIKE_DELAY = 24;
    float m_delay;
    SpriteAnimation m_animator;
    Camera m_cam;


    public void Start()
    {
        m_delay = STRIKE_DELAY;
        m_animator = GetComponent<SpriteAnimation>();
        m_cam = Camera.main;
        setupPosition();
    }

    void setupPosition()
    {
        // Puts the object above the camera's top edge: with orthographic size 5 and scale 1, y is
        // (5 + 1.5625) * 1 = 6.5.
        this.transform.localPosition = new Vector3(0, (m_cam.orthographicSize + 1.5625f) * transform.localScale.y, 10);
    }

    public void Update()
    {
        m_delay -= Time.deltaTime;
        if (m_delay <= 0) {
            strike();
        }
    }

    public void strike()
    {
        AudioManager.Instance.play("Gameplay/LighteningStrike");
        Sequence s = DOTween.Sequence();
        s.Append(m_cam.DOColor(Color.white, 0.04f).SetEase(Ease.Flash));
        s.Append(m_cam.DOColor(Color.black, 0.04f).SetEase(Ease.Flash));
        s.Append(m_cam.DOColor(Color.white, 0.04f).SetEase(Ease.Flash));
        s.Append(m_cam.DOColor(Color.black, 0.04f).SetEase(Ease.Flash));
        m_animator.Play("STRIKE");
        // Resetting here makes strikes repeat every 24 seconds of frame time.
        m_delay = STRIKE_DELAY; 
    }
}
