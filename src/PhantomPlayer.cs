/*
 * Shows a short-lived sprite that scales linearly from its creation time and destroys itself once
 * the lifetime given to SetLifeTime has run down.
 */
using UnityEngine;

public class PhantomPlayer : MonoBehaviour {
    private SpriteRenderer m_SpriteRenderer;
    private float m_flLifetime;
    private float m_flCreationTime;

    private float m_flStartScale;
    private float m_flEndScale;
    private float m_flScaleDuration;

    private void Start() {
        m_SpriteRenderer = GetComponent<SpriteRenderer>();
        m_flCreationTime = Time.time;
    }

    private void Update() {
        // Lifetime defaults to 0, so without SetLifeTime the object is destroyed on its first
        // Update.
        m_flLifetime -= Time.deltaTime;

        // Scale
        if (m_flScaleDuration > 0) {
            // For example, start 1, end 0 and duration 0.5 give a scale of 0.5 a quarter second
            // after Start; the fraction is unclamped.
            float flResult = (m_flEndScale - m_flStartScale) * ((Time.time - m_flCreationTime) / m_flScaleDuration) + m_flStartScale;
            transform.localScale = new Vector3(flResult, flResult, 1f);
        }

        if (m_flLifetime < 0) {
            Destroy(gameObject);
        }
    }

    public void SetLifeTime(float flLifetime) {
        m_flLifetime = flLifetime;
    }

    public void SetScaleInfo(float flStartScale, float flEndScale, float flDuration) {
        m_flStartScale = flStartScale;
        m_flEndScale = flEndScale;
        m_flScaleDuration = flDuration;

        transform.localScale = new Vector3(flStartScale, flStartScale, 1f);
    }
}
