/*
 * Keeps the level's checkpoints in an array indexed by id - 1 and shows only the most recently
 * activated one as active.
 */
using UnityEngine;

public class CheckpointManager : MonoBehaviour
{
    public Checkpoint[] checkpoints;
    /// <summary>
    /// 0 means no checkpoint has been activated yet, since ids start at 1.
    /// </summary>
    private int lastCPid;

    public Vector2 GetSpawnPosition(int checkpointID)
    {
        // Id 1 maps to index 0; an id of 0 or above the array length throws an index exception.
        return checkpoints[checkpointID - 1].GetSpawnPosition();
    }

    public void ActivateCheckpoint(int id)
    {
        // With lastCPid 2 and id 3, checkpoint 2 is deactivated and 3 activated. Repeating the
        // same id deactivates nothing, and Activate returns early.
        if (lastCPid > 0 && lastCPid != id)
        {
            checkpoints[lastCPid - 1].Deactivate();
        }

        checkpoints[id - 1].Activate();
        lastCPid = id;
    }

    [ContextMenu("Assign")]
    public Checkpoint[] Assign()
    {
        // Ids follow the order GetComponentsInChildren returns, so reordering children renumbers
        // the checkpoints.
        checkpoints = GetComponentsInChildren<Checkpoint>();
        for (int a = 0; a < checkpoints.Length; a++)
        {
            checkpoints[a].id = a + 1;
        }
        return checkpoints;
    }
}
