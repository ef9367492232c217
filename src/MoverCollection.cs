/*
 * Groups the Mover and ISkippable components below it, so one call starts every mover and one skip
 * passes progress data to every child skippable.
 */
using UnityEngine;

public class MoverCollection : MonoBehaviour, ISkippable
{
    public ISkippable[] skipables;
    public Mover[] movers;
    void Awake()
    {
        // Includes components on this object itself, so the check in SkipState is needed.
        skipables = GetComponentsInChildren<ISkippable>();
        movers = GetComponentsInChildren<Mover>();
    }

    [ContextMenu("Move")]
    public void Move()
    {
        for (int i = 0; i < movers.Length; i++)
        {
            movers[i].Move();
        }
    }

    void ISkippable.SkipState(ProgressSaver.ProgressData data)
    {
        if (data.boolValue)
        {
            for (int i = 0; i < skipables.Length; i++)
            {
                // Skips the entry equal to this object's first ISkippable, so this collection does
                // not call SkipState on itself.
                if(skipables[i] != GetComponent<ISkippable>())
                    skipables[i].SkipState(data);
            }       
        }
        
    }
}
