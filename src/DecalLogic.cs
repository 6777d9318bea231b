using UnityEngine;

public class DecalLogic : MonoBehaviour
{
    private SpriteRenderer m_SpriteRenderer;

    [HideInInspector]
    public float m_flDeletionTime;

    [HideInInspector] // Time it will start to fade.
    public float m_flFadeStartTime;
    // Start is called before the first frame update
    void Start()
    {
        m_SpriteRenderer = GetComponent<SpriteRenderer>();
    }


    // Update is called once per frame
    void Update()
    {
        // Check if we should start fading out this decal
        if (Time.time > m_flFadeStartTime && m_flFadeStartTime != -1.0f)
        {
            float flAlphaToSet = 1.0f - ((Time.time - m_flFadeStartTime) / (m_flDeletionTime - m_flFadeStartTime));
            m_SpriteRenderer.color = new Color(m_SpriteRenderer.color.r, m_SpriteRenderer.color.g, m_SpriteRenderer.color.b, flAlphaToSet);
        }

        // Check if we should kill the decal
        if (Time.time >= m_flDeletionTime)
        {
            transform.parent = null;
            Destroy(gameObject);
        }
    }


}
