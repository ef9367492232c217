/*
 * Marks a respawn point whose animator switches between an idle clip and an active clip. Activate
 * and Deactivate can be repeated safely because of the activated flag, and CheckpointManager calls
 * them by id. Entering the trigger only records the id as the savepoint in GameManager. ActivateCP
 * records the id as both checkpoint and savepoint, adds 100 health to the player and plays a
 * sound.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour, ITriggerWithKimo
{
    public enum CheckpointType
    {
        Checkpoint,
        Savepoint
    }

    public CheckpointType type;
    /// <summary>
    /// 1-based; CheckpointManager.Assign sets it, and the manager reads the array at id - 1.
    /// </summary>
    public int id;
    public Transform spawnPosition;


    [Header("Animations")]
    public Animator animator;
    public string idleAnimName;
    public string activeAnimName;

    private GameManager gm;
    private SoundManager sound;

    private bool activated;

    private void Awake()
    {
        gm = ServiceLocator.Resolve<GameManager>();
        sound = ServiceLocator.Resolve<SoundManager>();
    }

    public bool IsActivated()
    {
        return activated;
    }

    public void Activate()
    {
        // Repeated activation does not restart the active clip.
        if (activated) return;

        animator.Play(activeAnimName);

        activated = true;
    }

    public void Deactivate()
    {
        if (!activated) return;

        animator.Play(idleAnimName);

        activated = false;
    }

    public Vector2 GetSpawnPosition()
    {
        // Returned as Vector2, so z is dropped.
        return spawnPosition.position;
    }

    public void ActivateCP()
    {
        gm.SetCheckpointID(id);
        gm.SetSavepointID(id);
        gm.kimo.AddHealth(100);

        sound.PlaySFX("checkpoint", transform.position, 2f);
    }

    void ITriggerWithKimo.OnTriggerEnter(KimoController kimo, Vector2 sourcePoint)
    {
        gm.SetSavepointID(id);
    }

    void ITriggerWithKimo.OnTriggerExit(KimoController kimo)
    {
        
    }

    void ITriggerWithKimo.OnTriggerStay(KimoController kimo, Vector2 sourcePoint)
    {
        
    }

    [ContextMenu("Make Current Checkpoint")]
    private void MakeCurrentCheckpoint()
    {
        // Editor context-menu action: finds GameManager with FindObjectOfType instead of using the
        // cached gm, and writes the id straight into the current save data.
        FindObjectOfType<GameManager>().currentData.currentSaveData.gameProgress.checkpointID = id;
    }
}
