using System.Collections.Generic;
using UnityEngine;

public class DecalManager : MonoBehaviour
{

    [Tooltip("How many decals we can have in the scene before we stop allowing new ones.")]
    public int m_iMaxDecals = 200;
	[Tooltip("Sprites to use for burns.")]
	public List<Sprite> m_BurnSprites;
	[Tooltip("Sprites to use for melt trails")]
	public List<Sprite> m_MeltSprites;

	private GameObject m_DecalTemplate;
    private List<GameObject> m_ActiveDecals;

    // Singleton to manage the decal.
    public static DecalManager m_DecalManager;

    void Start()
    {
        if (m_DecalManager != null)
        {
            Debug.LogWarning("Multiple decal managers existed, destroying excess.");
            Destroy(this);
            return;
        }

        m_DecalManager = this;
        m_ActiveDecals = new List<GameObject>();
        // Load up debacked prefab to spawn decals using.
        m_DecalTemplate = (GameObject)Resources.Load("Prefabs/Decal/DecalBase");

        if (m_DecalTemplate == null)
        {
            Debug.LogError("Cannot find base prefab template for decals....this is problematic.");
        }

        // Error check
        if (m_iMaxDecals <= 0)
        {
            Debug.LogWarning("Decal manager set to allow 0 decals. Fixing.");
            m_iMaxDecals = 200;
        }
    }

    public void CreateNewDecal(Vector3 vecSpawnPosition, float flScale, bool bAllowRandomRotation, DecalTypes type, Color decalTint, GameObject parentObject,
                                float flStartFadeTime = -1.0f, float flLifetime = 20.0f, bool bKillOldestIfNeeded = false)
    {
        // If were about to spawn too many decals, destroy the oldest if we can.
        if (m_ActiveDecals.Count >= m_iMaxDecals)
        {
            if (!bKillOldestIfNeeded)
            {
                Debug.Log("Ran out of room to make a new decal.");
                return;
            }
            else
            {
                GameObject objToDestroy = m_ActiveDecals[0];
                objToDestroy.transform.parent = null;
                m_ActiveDecals.RemoveAt(0);
                Destroy(objToDestroy);
            }
        }

        // Create the new decal
        GameObject newDecal = Instantiate(m_DecalTemplate);

        // set the correct sprite for the decal
        if (type == DecalTypes.DECAL_BURN)
        {
            newDecal.GetComponent<SpriteRenderer>().sprite = m_BurnSprites[Random.RandomRange(0, m_BurnSprites.Count)];
        }

        if (type == DecalTypes.DECAL_MELT_TRAIL)
        {
            newDecal.GetComponent<SpriteRenderer>().sprite = m_MeltSprites[Random.RandomRange(0, m_MeltSprites.Count)];
        }

        // Set it to the position
        newDecal.transform.position = vecSpawnPosition;

        newDecal.transform.localScale = new Vector3(flScale, flScale, 1.0f);

        // If were allowing random rotation, rotate a random angle.
        if (bAllowRandomRotation)
        {
            newDecal.transform.eulerAngles = new Vector3(0.0f, 0.0f, Random.RandomRange(0.0f, 360.0f));
        }

        // Set its deletion time, which is for effeciency reasons.
        newDecal.GetComponent<DecalLogic>().m_flDeletionTime = Time.time + flLifetime;

        // Set its fade in time.
        if (flStartFadeTime > 0.0f)
        {
            newDecal.GetComponent<DecalLogic>().m_flFadeStartTime = Time.time + flStartFadeTime;
        }
        else
        {
            newDecal.GetComponent<DecalLogic>().m_flFadeStartTime = -1.0f;
        }

        // Set its color
        newDecal.GetComponent<SpriteRenderer>().color = decalTint;

        // Stick it to what it was made on, and keep track of it.
        if (parentObject != null)
        {
            newDecal.transform.parent = parentObject.transform;
        }
        m_ActiveDecals.Add(newDecal);
    }

    void Update()
    {
        // If any of the active decals is destroyed, remove it from the list.
        for (int i = 0; i < m_ActiveDecals.Count; ++i)
        {
            if (m_ActiveDecals[i] == null)
            {
                m_ActiveDecals.RemoveAt(i);
                --i;
            }
        }
    }
}
