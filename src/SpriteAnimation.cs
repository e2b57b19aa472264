using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays named clips of sprite frames on the SpriteRenderer of its GameObject, m_frameRate frames a
/// second. A looping clip starts over after its last frame; any other holds its last frame.
/// </summary>
public class SpriteAnimation : MonoBehaviour
{
    [SerializeField]
    private List<SpriteAnimationClip> m_clips = new List<SpriteAnimationClip>();
    [SerializeField]
    private float m_frameRate = 12f;
    /// <summary>
    /// Played on Awake; empty plays the first clip.
    /// </summary>
    [SerializeField]
    private string m_defaultClip = string.Empty;

    private SpriteRenderer m_renderer;
    private SpriteAnimationClip m_clip;
    private int m_frame;
    private float m_time;
    private bool m_ended;
    private Action<SpriteAnimation, string> m_onEnd;
    private Action<SpriteAnimation, string, int, Sprite> m_onFrame;

    private string m_currentAnimationName = string.Empty;
    /// <summary>
    /// The clip last asked for, even one this animation doesn't have; empty before the first Play.
    /// </summary>
    public string currentAnimationName { get { return m_currentAnimationName; } }

    void Awake()
    {
        // A clip played before the object went live (an inactive hint, say) wins over the default.
        if (m_currentAnimationName.Length == 0 && m_clips.Count > 0)
        {
            Play(string.IsNullOrEmpty(m_defaultClip) ? m_clips[0].name : m_defaultClip);
        }
    }

    public void Play(string p_name)
    {
        play(p_name, null, null);
    }

    /// <summary>
    /// p_onEnd gets this animation and the clip name once, when the clip's last frame has run its
    /// time (for a looping clip, at the end of the first pass).
    /// </summary>
    public void PlayWithCallBack(string p_name, Action<SpriteAnimation, string> p_onEnd)
    {
        play(p_name, p_onEnd, null);
    }

    /// <summary>
    /// p_onFrame gets this animation, the clip name, the frame index and its sprite each time a
    /// frame is shown, frame 0 first.
    /// </summary>
    public void PlayWithOnKeyFrameEvent(string p_name, Action<SpriteAnimation, string, int, Sprite> p_onFrame)
    {
        play(p_name, null, p_onFrame);
    }

    private void play(string p_name, Action<SpriteAnimation, string> p_onEnd, Action<SpriteAnimation, string, int, Sprite> p_onFrame)
    {
        m_currentAnimationName = p_name;
        m_clip = m_clips.Find(l_clip => l_clip.name == p_name);
        m_frame = 0;
        m_time = 0f;
        m_ended = false;
        m_onEnd = p_onEnd;
        m_onFrame = p_onFrame;
        if (m_clip == null)
        {
            Debug.LogWarningFormat("{0} has no animation {1}", name, p_name);
            return;
        }
        showFrame();
    }

    void Update()
    {
        if (m_clip == null || m_ended)
        {
            return;
        }
        SpriteAnimationClip l_clip = m_clip;
        float l_frameTime = 1f / m_frameRate;
        m_time += Time.deltaTime;
        while (m_time >= l_frameTime && !m_ended)
        {
            m_time -= l_frameTime;
            if (m_frame + 1 < m_clip.frames.Count)
            {
                m_frame++;
                showFrame();
            }
            else
            {
                endPass();
            }
            // A callback may have played another clip; that one starts on the next Update.
            if (m_clip != l_clip)
            {
                return;
            }
        }
    }

    private void endPass()
    {
        if (m_clip.loop)
        {
            m_frame = 0;
            showFrame();
        }
        else
        {
            m_ended = true;
        }
        Action<SpriteAnimation, string> l_onEnd = m_onEnd;
        m_onEnd = null;
        if (l_onEnd != null)
        {
            l_onEnd(this, m_currentAnimationName);
        }
    }

    private void showFrame()
    {
        if (m_frame >= m_clip.frames.Count)
        {
            return;
        }
        if (m_renderer == null)
        {
            m_renderer = GetComponent<SpriteRenderer>();
        }
        if (m_renderer != null)
        {
            m_renderer.sprite = m_clip.frames[m_frame];
        }
        if (m_onFrame != null)
        {
            m_onFrame(this, m_currentAnimationName, m_frame, m_clip.frames[m_frame]);
        }
    }
}
