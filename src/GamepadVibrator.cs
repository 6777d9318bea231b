/*
 * Mixes timed rumble requests into the two motor speeds of a gamepad. Requests are queued per side
 * as GamepadVibration entries stamped with the current game time. UpdateVibrations must then be
 * called repeatedly: each call sums the strengths on each side, fades entries past their duration,
 * drops fully faded ones and sends the left and right totals to SetMotorSpeeds as the low- and
 * high-frequency speeds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// One rumble request: full strength from its start time for the duration, then a linear fade to
/// zero over the fade duration.
/// </summary>
public class GamepadVibration {
    public float m_flVibrationValue;
    public float m_flVibrationDuration;
    public float m_flVibrationFadeDuration;
    public float m_flVibrationStartTime;

    public GamepadVibration(float flVibrationValue, float flVibrationDuration, float flVibrationFadeDuration) {
        m_flVibrationValue = flVibrationValue;
        m_flVibrationDuration = flVibrationDuration;
        m_flVibrationFadeDuration = flVibrationFadeDuration;
        m_flVibrationStartTime = Time.time;
    }
}

public class GamepadVibrator : MonoBehaviour {
    private List<GamepadVibration> m_LeftVibrations = new List<GamepadVibration>();
    private List<GamepadVibration> m_RightVibrations = new List<GamepadVibration>();

    public void StartNewLeftVibration(float flLeftVibrationValue, float flVibrationDuration, float flFadeDuration = 0f, bool bStopAllPrevious = false) {
        // With bStopAllPrevious set, earlier left entries are discarded, so only the new one
        // plays.
        if (bStopAllPrevious) {
            m_LeftVibrations.Clear();
        }

        GamepadVibration newVibration = new GamepadVibration(flLeftVibrationValue, flVibrationDuration, flFadeDuration);

        m_LeftVibrations.Add(newVibration);
    }

    public void StartNewRightVibration(float flRightVibrationValue, float flVibrationDuration, float flFadeDuration = 0f, bool bStopAllPrevious = false) {
        if (bStopAllPrevious) {
            m_RightVibrations.Clear();
        }

        GamepadVibration newVibration = new GamepadVibration(flRightVibrationValue, flVibrationDuration, flFadeDuration);

        m_RightVibrations.Add(newVibration);
    }

    public void UpdateVibrations(Gamepad gamepad) {
        // A null gamepad only logs a warning; entries are still aged and removed, and the motors
        // are simply not set.
        if (gamepad == null) {
            Debug.LogWarning("No gamepad found for controller vibrations.");
        }

        float flTotalLeftVibration = 0f;
        float flTotalRightVibration = 0f;

        for (int i = 0; i < m_LeftVibrations.Count; i++) {
            float flCurrentVibrationValue = m_LeftVibrations[i].m_flVibrationValue;

            if (Time.time > m_LeftVibrations[i].m_flVibrationDuration + m_LeftVibrations[i].m_flVibrationStartTime) {
                // The fade factor falls from 1 to 0 across the fade duration. For example, start
                // 10, duration 1, fade 2 and value 0.5 give 1 - 1/2 = 0.5 at time 12, contributing
                // 0.25. A zero fade divides by zero, giving negative infinity, so the entry is
                // removed right after its duration.
                float flOverTime = 1 - ((Time.time - (m_LeftVibrations[i].m_flVibrationDuration + m_LeftVibrations[i].m_flVibrationStartTime)) / m_LeftVibrations[i].m_flVibrationFadeDuration);
                flOverTime = Mathf.Max(0, flOverTime);

                if (flOverTime <= 0) {
                    m_LeftVibrations.RemoveAt(i);
                    // Stepping i back keeps the element that shifted into this slot from being
                    // skipped.
                    --i;
                    continue;
                }

                flCurrentVibrationValue *= flOverTime;
            }

            // Totals are not clamped here, so overlapping entries can sum past 1.
            flTotalLeftVibration += flCurrentVibrationValue;
        }

        for (int i = 0; i < m_RightVibrations.Count; i++) {
            float flCurrentVibrationValue = m_RightVibrations[i].m_flVibrationValue;

            if (Time.time > m_RightVibrations[i].m_flVibrationDuration + m_RightVibrations[i].m_flVibrationStartTime) {
                float flOverTime = 1 - ((Time.time - (m_RightVibrations[i].m_flVibrationDuration + m_RightVibrations[i].m_flVibrationStartTime)) / m_RightVibrations[i].m_flVibrationFadeDuration);
                flOverTime = Mathf.Max(0, flOverTime);

                if (flOverTime <= 0) {
                    m_RightVibrations.RemoveAt(i);
                    --i;
                    continue;
                }

                flCurrentVibrationValue *= flOverTime;
            }

            flTotalRightVibration += flCurrentVibrationValue;
        }

        if (gamepad != null) {
            gamepad.SetMotorSpeeds(flTotalLeftVibration, flTotalRightVibration);
        }
    }

    public void ClearAllVibration() {
        // Because --i, ++i leaves i at 0, each pass removes the head until the list is empty.
        // Motor speeds change only at the next UpdateVibrations, which then sends zeros.
        for (int i = 0; i < m_LeftVibrations.Count; --i, ++i) {
            m_LeftVibrations[i] = null;
            m_LeftVibrations.RemoveAt(i);
        }

        for (int i = 0; i < m_RightVibrations.Count; --i, ++i) {
            m_RightVibrations[i] = null;
            m_RightVibrations.RemoveAt(i);
        }
    }
}
