/*
 * Base class for objects that call OnInteracting once per physics step while an interaction is
 * active. StartInteract ignores repeated calls while interacting. StopInteract clears the flag and
 * stops the coroutine. Subclasses override OnInteracting, and overrides of the start or stop
 * methods must call the base to keep the loop working.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractiveObject : MonoBehaviour
{
    public bool stick;

    private bool isInteracting;
    private IEnumerator ie_interact;

    public virtual void StartInteract()
    {
        if (isInteracting) return;

        isInteracting = true;

        ie_interact = Interacting();
        StartCoroutine(ie_interact);
    }

    public virtual void StopInteract()
    {
        isInteracting = false;

        if(ie_interact != null)
        {
            StopCoroutine(ie_interact);
        }
    }

    public virtual void OnInteracting()
    {

    }

    public bool IsInteracting() 
    {
        return isInteracting; 
    }

    IEnumerator Interacting()
    {
        // The loop also ends on its own once the flag is cleared.
        while (isInteracting)
        {
            OnInteracting();

            // Ticks are tied to physics steps rather than rendered frames.
            yield return new WaitForFixedUpdate();
        }
    }
}
