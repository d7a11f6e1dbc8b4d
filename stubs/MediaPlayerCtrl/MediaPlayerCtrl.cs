// Stand-in for the EasyMovieTexture video player component (MediaPlayerCtrl): no decoding; once enabled it
// plays from the next frame for its length (the stand-in for the video file), then ends and calls OnEnd once.
// A length of 0 or less stands for a file that fails to load: the player enters ERROR instead of playing.
using System;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE
    {
        NOT_READY,
        READY,
        END,
        PLAYING,
        ERROR
    }

    public delegate void VideoEnd();

    /// <summary>Called once when the video reaches its end.</summary>
    [NonSerialized]
    public VideoEnd OnEnd;

    /// <summary>Length of the video in seconds.</summary>
    [SerializeField]
    private float m_fLength = 1f;

    [NonSerialized]
    private MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;

    [NonSerialized]
    private int enabledFrame;

    [NonSerialized]
    private float playedTime;

    public MEDIAPLAYER_STATE GetCurrentState()
    {
        return state;
    }

    private void OnEnable()
    {
        enabledFrame = Time.frameCount;
        if (state == MEDIAPLAYER_STATE.NOT_READY)
        {
            state = MEDIAPLAYER_STATE.READY;
        }
    }

    private void Update()
    {
        if (state == MEDIAPLAYER_STATE.READY)
        {
            if (Time.frameCount > enabledFrame)
            {
                state = m_fLength > 0f ? MEDIAPLAYER_STATE.PLAYING : MEDIAPLAYER_STATE.ERROR;
            }
            return;
        }
        if (state != MEDIAPLAYER_STATE.PLAYING)
        {
            return;
        }
        playedTime += Time.deltaTime;
        if (playedTime >= m_fLength)
        {
            state = MEDIAPLAYER_STATE.END;
            if (OnEnd != null)
            {
                OnEnd();
            }
        }
    }
}
