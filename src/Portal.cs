/*
 * Level exit that sends the GameManager to its destination level when kimo enters it, and provides
 * the spawn point used when kimo arrives through this portal.
 */
using UnityEngine;

public class Portal : MonoBehaviour, ITriggerWithKimo
{
    public PortalData data;
    public PortalData destinationData;
    public Transform spawnTransform;

    [ContextMenu("Assign Level ID")]
    public void AssignLevelID()
    {
        // Editor helper that stamps this portal with the level ID from the scene's
        // LevelDataManager.
        data.levelID = FindObjectOfType<LevelDataManager>().levelData.levelID;
    }

    public Vector2 GetSpawnPosition()
    {
        return spawnTransform.position;
    }

    public string GetDestinationLevelID()
    {
        return destinationData.levelID;
    }

    void ITriggerWithKimo.OnTriggerEnter(KimoController kimo, Vector2 sourcePoint)
    {
        // Passes the destination's level and portal IDs, which the next scene reads through
        // PortalManager to spawn kimo.
        ServiceLocator.Resolve<GameManager>().ChangeLevelFromPortal(destinationData);
       
    }

    void ITriggerWithKimo.OnTriggerStay(KimoController kimo, Vector2 sourcePoint)
    {
        
    }

    void ITriggerWithKimo.OnTriggerExit(KimoController kimo)
    {
      
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "door.png", true);
    }

    [System.Serializable]
    public struct PortalData
    {
        public string levelID;
        public string portalID;
    }
}
