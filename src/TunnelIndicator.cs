/*
 * Draws a tunneling preview: four phantom objects and a four-point line laid out from a start
 * position along a direction, each tinted by whether it overlaps a collider.
 * InitializeTunnelIndicator must run first, since it loads the phantom prefab, creates the
 * phantoms and fetches the LineRenderer. Each UpdateTunnelIndicator call repositions everything,
 * records validity for IsTunnelingValid and pulses the glow children.
 */
using System.Collections.Generic;
using UnityEngine;

public class TunnelIndicator : MonoBehaviour
{
    private GameObject m_TunnelingPhantomTemplate;
    private List<GameObject> m_TunnelingPhantoms;

    private LineRenderer m_LineRenderer;

    /// <summary>
    /// Distance between neighbouring phantoms; three gaps give the 18-unit reach that
    /// GetTunnelingDistance returns.
    /// </summary>
    public const float m_flPhantomSpacingDistance = 6.0f;

    private bool m_bTunnelingValid;

    private void Setup()
    {
        m_TunnelingPhantomTemplate = (GameObject)Resources.Load("Prefabs/Player/Tunneling/TunnelPhantom");
        m_TunnelingPhantoms = new List<GameObject>();
        m_LineRenderer = GetComponent<LineRenderer>();
    }

    public void InitializeTunnelIndicator()
    {
        Setup();

        // Spawn in phamhtoms
        for (int i = 0; i < 4; ++i)
        {
            // Exactly four phantoms are made; the update, pulse and destroy loops all index 0 to 3
            // and rely on that count.
            GameObject currentPhantom = Instantiate(m_TunnelingPhantomTemplate);
            m_TunnelingPhantoms.Add(currentPhantom);
        }
    }

    public void UpdateTunnelIndicator(Vector2 vecStartPosition, Vector2 vecEndPosition)
    {
        // First normalize the difference.
        Vector2 vecEndDifference = (vecEndPosition - vecStartPosition);
        // Only the direction is kept, so the indicator always spans 18 units however far the end
        // position is; if start equals end the direction is zero and every point collapses onto
        // the start.
        vecEndDifference = vecEndDifference.normalized;

        // Set the start of the line.
        m_LineRenderer.SetPosition(0, vecStartPosition);


        for (int i = 1; i < 4; ++i)
        {
            m_LineRenderer.SetPosition(i, vecStartPosition + ((vecEndDifference.normalized * m_flPhantomSpacingDistance) * i));
        }

        // Now that we have the direction, set the phantoms positions.
        bool bPhantomInvalid = false;
        for (int i = 0; i < 4; ++i)
        {
            m_TunnelingPhantoms[i].transform.position = vecStartPosition + ((vecEndDifference * i) * m_flPhantomSpacingDistance);

            // Check to see if its invalid.
            if (i != 0 && (PhantomInvalid(m_TunnelingPhantoms[i]) || bPhantomInvalid))
            {
                // Once one phantom overlaps something, every later phantom is also marked invalid;
                // phantom 0 sits at the start and is never checked.
                bPhantomInvalid = true;
                m_TunnelingPhantoms[i].GetComponent<SpriteRenderer>().color = new Color(130.0f / 255.0f, 130.0f / 255.0f, 130.0f / 225.0f);
                m_TunnelingPhantoms[i].transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(160.0f / 255.0f, 160.0f / 255.0f, 160.0f / 255.0f, 80.0f / 255.0f);
            }
            else
            {
                m_TunnelingPhantoms[i].GetComponent<SpriteRenderer>().color = new Color(65.0f / 255.0f, 105.0f / 255.0f, 1.0f);
                m_TunnelingPhantoms[i].transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(65.0f / 255.0f, 105.0f / 255.0f, 1.0f, 80.0f / 255.0f);
            }
        }

        // Color the tunnel correctly.
        Gradient tunnelGradient = m_LineRenderer.colorGradient;
        var colors = tunnelGradient.colorKeys;
        // Copies each glow child's colour without its alpha into the first four gradient keys, so
        // the line's gradient must have at least four keys.
        for (int i = 0; i < 4; ++i)
        {
            colors[i].color = new Color(m_TunnelingPhantoms[i].transform.GetChild(0).GetComponent<SpriteRenderer>().color.r, 

                m_TunnelingPhantoms[i].transform.GetChild(0).GetComponent<SpriteRenderer>().color.g,

                m_TunnelingPhantoms[i].transform.GetChild(0).GetComponent<SpriteRenderer>().color.b);
        }

        tunnelGradient.colorKeys = colors;
        m_LineRenderer.colorGradient = tunnelGradient;

        m_bTunnelingValid = !bPhantomInvalid;

        PulseIndicatorElements();
    }

    private void PulseIndicatorElements()
    {
        // |sin(t)|/3 + 1 swings between 1 and about 1.333; unscaled time keeps the pulse rate
        // steady when the time scale changes.
        float flPulseScale = Mathf.Abs((Mathf.Sin(Time.unscaledTime) / 3.0f)) + 1.0f;

        // Set all elements to scale off of these values.
        for (int i = 0; i < 4; ++i)
        {
            m_TunnelingPhantoms[i].transform.GetChild(0).transform.localScale = new Vector3((flPulseScale) + (i * .2f), (flPulseScale) + (i * .2f), 1.0f);
        }
    }

    private bool PhantomInvalid(GameObject phantomToCheck)
    {
        ContactFilter2D contactFilter = new ContactFilter2D();
        Collider2D[] overlappingColliders = new Collider2D[1];

        // A default ContactFilter2D with a one-slot buffer counts any overlap, so one touching
        // collider makes the phantom invalid.
        if (phantomToCheck.GetComponent<Collider2D>().OverlapCollider(contactFilter, overlappingColliders) == 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public bool IsTunnelingValid()
    {
        return m_bTunnelingValid;
    }

    public Vector2 GetTunnelingPosition()
    {
        return m_LineRenderer.GetPosition(3);
    }

    public static float GetTunnelingDistance()
    {
        return m_flPhantomSpacingDistance * 3.0f;
    }

    private void OnDestroy()
    {
        for (int i = 0; i < 4; ++i)
        {
            // Skips phantoms that were already destroyed elsewhere.
            if (m_TunnelingPhantoms[i] != null)
            {
                Destroy(m_TunnelingPhantoms[i]);
            }
        }
    }
}
