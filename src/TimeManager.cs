using System.Collections.Generic;
using UnityEngine;

public class TimeManager : MonoBehaviour
{
    /// <summary>
    /// The first instance to run Start claims this. Later ones remove only their own component with
    /// Destroy(this), not their GameObject.
    /// </summary>
    public static TimeManager m_TimeManagerInstance;

    // Mantains an active list of all time changes in the scene, which gets reset each reset.
    private List<TimeScaleChange> m_TimeScaleChangeList = new List<TimeScaleChange>();

    private void Start()
    {
        if (m_TimeManagerInstance != null)
        {
            Debug.LogError("Additional time managers were found, destroying excess.");
            Destroy(this);
            return;
        }

        m_TimeManagerInstance = this;
    }

    // Update time management
    void Update()
    {
        // Active changes multiply together, starting from normal speed. Changes at 0.5 and 0.4
        // give 0.2, and an empty list gives 1.
        float flCurrentTime = 1.0f;

        for (int i = 0; i < m_TimeScaleChangeList.Count; ++i)
        {
            if (m_TimeScaleChangeList[i] == null)
            {
                // Step the index back after a removal so the entry shifted into slot i is not
                // skipped.
                m_TimeScaleChangeList.RemoveAt(i);
                i--;
                continue;
            }

            // First check if this is past end change time
            if (Time.unscaledTime >= m_TimeScaleChangeList[i].m_flEndChangeTime && !m_TimeScaleChangeList[i].m_bInfiniteUntilExplictlyDestroyed)
            {
                Debug.Log("TEST?");
                // Stop every other change too if this one asks for it
                if (m_TimeScaleChangeList[i].m_bStopAllChangesOnceFinished)
                {
                    // Clearing drops every change and resets the scale for this frame, discarding
                    // any factors already multiplied in.
                    m_TimeScaleChangeList.Clear();
                    flCurrentTime = 1.0f;
                    break;
                }
                m_TimeScaleChangeList.RemoveAt(i);
                i--;
                continue;
            }

            // Check if we should be lerping / changing the values to bring time back to normal.
            if (Time.unscaledTime >= m_TimeScaleChangeList[i].m_flBeginFadeToEndScaleTime)
            {
                // Unscaled time keeps the effect's own slowdown from stretching its timing. For
                // example, with the fade from 10s to 12s and the time now 11s, progress is 0.5, so
                // a 0.2 to 1.0 change gives 0.6.
                float flProgress = (Time.unscaledTime - m_TimeScaleChangeList[i].m_flBeginFadeToEndScaleTime) /
                                (m_TimeScaleChangeList[i].m_flEndChangeTime - m_TimeScaleChangeList[i].m_flBeginFadeToEndScaleTime);

                // Infinite changes are never removed at their end time. The cap holds them at
                // their end scale instead of extrapolating past it.
                flProgress = Mathf.Min(flProgress, 1.0f);
                flCurrentTime *= Mathf.Lerp(m_TimeScaleChangeList[i].m_flStartScale,
                                                    m_TimeScaleChangeList[i].m_flEndScale, flProgress);
            }
            else// Otherwise, simply load it at full power
            {
                flCurrentTime *= m_TimeScaleChangeList[i].m_flStartScale;
            }
        }

        // set the time scale to be the result
        Time.timeScale = flCurrentTime;
    }

    // Create a time change event
    public void CreateTimeChangeEvent(float flStartScale, float flEndScale, float flEffectDuration, 
                                        float flBeginFadeToEndScaleTime, TimeChangeEventType eventType, 
                                        bool bStopAllOnceFinished, bool bInfiniteUntilExplictlyDestroyed = false)
    {
        // Create and populate the needed variables.
        TimeScaleChange tempTimeChange = new TimeScaleChange(flStartScale, flEndScale, 
                                            Time.unscaledTime + flBeginFadeToEndScaleTime, Time.unscaledTime + flEffectDuration,
                                             eventType, bStopAllOnceFinished, bInfiniteUntilExplictlyDestroyed);

        // Add that change to the existing list, which will be recalculated each frame.
        m_TimeScaleChangeList.Add(tempTimeChange);
    }

    // Returns if it found anyone of that type, and removes it if specified
    public bool RemoveEventWithID(TimeChangeEventType eventTypeToFind, bool bRemoveAllOfType = true)
    {
        // Returns true if at least one change of the type was removed. With bRemoveAllOfType
        // false, it stops after the first match in list order.
        bool bFoundType = false;

        for (int i = 0; i < m_TimeScaleChangeList.Count; ++i)
        {
            if (m_TimeScaleChangeList[i] == null)
            {
                m_TimeScaleChangeList.RemoveAt(i);
                --i;
                continue;
            }

            if (m_TimeScaleChangeList[i].m_EventType == eventTypeToFind)
            {
                m_TimeScaleChangeList[i] = null;
                m_TimeScaleChangeList.RemoveAt(i);
                --i;
                bFoundType = true;

                if (!bRemoveAllOfType)
                {
                    return bFoundType;
                }
            }
        }

        return bFoundType;
    }

}
