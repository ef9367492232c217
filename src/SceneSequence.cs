/*
 * Plays a list of UnityEvents one after another, after an initial delay, waiting each entry's own
 * delay before the next.
 */
using UnityEngine;
using UnityEngine.Events;

public class SceneSequence : MonoBehaviour
{
    public float delay;
    public Sequence[] sequences;

    [NaughtyAttributes.Button]
    public void Play()
    {
        StartCoroutine(DoPlay());
    }

    System.Collections.IEnumerator DoPlay()
    {
        yield return new WaitForSeconds(delay);
        for (int i = 0; i < sequences.Length; i++)
        {
            sequences[i].events.Invoke();
            // The wait runs after the last entry too, though nothing follows it.
            yield return new WaitForSeconds(sequences[i].delayToNextEvent);
        }
    }

    [System.Serializable]
    public struct Sequence
    {
        public UnityEvent events;
        public float delayToNextEvent;
    }
}
