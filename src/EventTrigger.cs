/*
 * Fires an inspector-configured UnityEvent when the player enters the trigger, and can destroy its
 * object afterwards. When progress is restored through ISkippable, a true saved bool destroys the
 * object so the events cannot fire again.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventTrigger : MonoBehaviour, ITriggerWithKimo, ISkippable
{
    public bool destroyWhenFinished;
    public UnityEvent events;

    public void CallEvents()
    {
        events.Invoke();

        // Destruction comes after Invoke, so every listener runs first.
        if (destroyWhenFinished)
        {
            Destroy(gameObject);
        }
    }

    void ITriggerWithKimo.OnTriggerEnter(KimoController kimo, Vector2 sourcePoint)
    {
        CallEvents();
    }

    void ITriggerWithKimo.OnTriggerExit(KimoController kimo)
    {
        
    }

    void ITriggerWithKimo.OnTriggerStay(KimoController kimo, Vector2 sourcePoint)
    {
        
    }

    private void SkipState(float progress)
    {
        this.enabled = false;
    }

    void ISkippable.SkipState(ProgressSaver.ProgressData data)
    {
        // A false saved value leaves the trigger in place and armed.
        if(data.boolValue)
        {
            Destroy(this.gameObject);
        }
    }
}
