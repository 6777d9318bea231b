/*
 * Widens a beam's LineRenderer by 0.8 per second and destroys the object once game time reaches
 * the absolute time passed to SetDeathTime.
 */
using UnityEngine;

public class BeamLogic : MonoBehaviour {
    private float m_flScaleSpeed = 0.8f;
    private float m_flDeathTime;
    private LineRenderer m_LineRenderer;

    private void Start() {
        m_LineRenderer = GetComponent<LineRenderer>();
    }

    private void Update() {
        m_LineRenderer.widthMultiplier += m_flScaleSpeed * Time.deltaTime;

        if (Time.time >= m_flDeathTime) {
            Destroy(gameObject);
        }
    }

    public void SetDeathTime(float flDeathTime) {
        m_flDeathTime = flDeathTime;
    }
}
