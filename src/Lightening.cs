/*
 * Flashes the scene with periodic lightning driven by counting calls: every update lowers a
 * counter, and on reaching zero strike plays the sound and STRIKE animation, flashes the camera
 * background and resets the counter, so strikes come every 600 calls.
 */
using DG.Tweening;
using UnityEngine;

public class Lightening : MonoBehaviour
{
    public const int STRIKE_DELAY = 600;
    private int m_delay;

    private SpriteAnimation m_animator;
    private Camera m_cam;

    public void initialize( GameController p_controller )
    {
        m_delay = STRIKE_DELAY;
        m_animator = GetComponent<SpriteAnimation>();
        m_cam = p_controller.cam;

        setupPosition();
    }

    private void setupPosition()
    {
        // orthographicSize is half the view height, so this sits just above the top edge of the
        // view.
        transform.localPosition = new Vector3( 0.0f, m_cam.orthographicSize + 0.46875f/*30 pixels*/, 10 );
    }

    public void update()
    {
        m_delay--;
        if ( m_delay <= 0 )
        {
            strike();
        }
    }

    public void strike()
    {
        SingletonBehaviour<AudioManager>.Instance.play( "Gameplay/LighteningStrike", 0 );
        Sequence s = DOTween.Sequence();
        s.Append( m_cam.DOColor( Color.white, Glow.FRAME_TIME ).SetEase( Ease.Flash ) );
        s.Append( m_cam.DOColor( Color.black, Glow.FRAME_TIME ).SetEase( Ease.Flash ) );
        s.Append( m_cam.DOColor( Color.white, Glow.FRAME_TIME ).SetEase( Ease.Flash ) );
        s.Append( m_cam.DOColor( Color.black, Glow.FRAME_TIME ).SetEase( Ease.Flash ) );
        m_animator.Play( "STRIKE" );
        m_delay = STRIKE_DELAY;
    }
}
