/*
 * Holds one time-scale change: the scale applied at first, the scale it fades toward, the unscaled
 * times when fading begins and when the change ends, and flags controlling how it ends.
 */
using UnityEngine;

public class TimeScaleChange
{
    public float m_flStartScale;
    public float m_flEndScale;
    /// <summary>
    /// This is an absolute unscaled time, not a duration; the creator adds Time.unscaledTime to the
    /// offset.
    /// </summary>
    public float m_flBeginFadeToEndScaleTime;
    public float m_flEndChangeTime;
    public TimeChangeEventType m_EventType;
    public bool m_bStopAllChangesOnceFinished;
    public bool m_bInfiniteUntilExplictlyDestroyed;

    public TimeScaleChange(float flStartScale, float flEndScale, float flBeginFadeToEndScaleTime, float flEndChangeTime,
        TimeChangeEventType eventType, bool bStopAllOnceFinished, bool bInfiniteUntilExplictlyDestroyed)
    {
        m_flStartScale = flStartScale;
        m_flEndScale = flEndScale;
        m_flBeginFadeToEndScaleTime = flBeginFadeToEndScaleTime;
        m_flEndChangeTime = flEndChangeTime;
        m_EventType = eventType;
        m_bStopAllChangesOnceFinished = bStopAllOnceFinished;
        m_bInfiniteUntilExplictlyDestroyed = bInfiniteUntilExplictlyDestroyed;
    }
}
