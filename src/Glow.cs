/*
 * Pulses a sprite's alpha forever: down to toAlphaValue over midFrame frames, then back over the
 * remaining frames, at 0.04 s per frame.
 */
using DG.Tweening;
using UnityEngine;

public class Glow : MonoBehaviour
{
    public const float FRAME_TIME = 0.04f;

    private SpriteRenderer m_renderer;
    public float totalFrames = 16;
    public float midFrame = 9;
    public float toAlphaValue = 0.5f;
    public float fromAlphaValue = 1.0f;

	// Use this for initialization
	void Start ()
    {
        m_renderer = GetComponent<SpriteRenderer>();
        m_renderer.color = new Color( 1.0f, 1.0f, 1.0f, fromAlphaValue );
        Sequence s = DOTween.Sequence();
        // With the defaults this goes from 1.0 to 0.5 in 0.36 s, then back in 0.28 s.
        s.Append( m_renderer.DOFade( toAlphaValue, midFrame * FRAME_TIME ) );
        s.Append( m_renderer.DOFade( fromAlphaValue, ( totalFrames - midFrame ) * FRAME_TIME ) );
        s.SetLoops( -1 );
    }
}
