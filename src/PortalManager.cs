/*
 * Looks up portals by ID to give the position where kimo appears after travelling through a
 * portal.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PortalManager : MonoBehaviour
{
    public List<Portal> portals = new List<Portal>();
    public Vector2 GetSpawnPosition(string portalID)
    {
        // Takes the first portal whose own ID matches; if none does, a warning is logged and the
        // origin is returned.
        var match = portals.Where(x => x.data.portalID.Equals(portalID)).FirstOrDefault();
        if (match)
        {
            return match.GetSpawnPosition();
        }
        else
        {
            Debug.LogWarning("portal not found!");
            return Vector2.zero;
        }
    }

    [ContextMenu("Assign Portal")]
    void AssignPortal()
    {
        // Editor helper that fills the list from child portals.
        portals = GetComponentsInChildren<Portal>().ToList();
    }
}
