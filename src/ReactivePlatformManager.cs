/*
 * While kimo stands inside its trigger, passes each interact press to every child
 * IOnWispyInteract. A frame coroutine polls a flag set by the input action, and leaving the
 * trigger stops it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class ReactivePlatformManager : MonoBehaviour, ITriggerWithKimo
{
    public bool active;
    IOnWispyInteract[] iowis;

    bool interactDown;
    private void Awake()
    {
        iowis = GetComponentsInChildren<IOnWispyInteract>();

        // Requires a GameManager to be registered with inputActions already created; the callback
        // only records the press.
        ServiceLocator.Resolve<GameManager>().inputActions.WispyController.Interact.performed += ctx =>
        {
            // Values above 0.5 count as pressed.
            interactDown = ctx.ReadValue<float>() > 0.5f;
        };
    }

    public void SetActive(bool active)
    {
        this.active = active;
        if(active)
            StartCoroutine("OnUpdate");
        else
            StopCoroutine("OnUpdate");
    }

    IEnumerator OnUpdate()
    {
        while (active)
        {
            if (interactDown)
            {
                Interact();
            }
            // Cleared every frame so a single press triggers one interaction.
            interactDown = false;
            yield return null;
        }
    }


    public void Interact()
    {
        if (!active)
            return;

        for (int i = 0; i < iowis.Length; i++)
        {
            iowis[i].Interact();
        }
    }
    void ITriggerWithKimo.OnTriggerEnter(KimoController kimo, Vector2 sourcePoint)
    {
        SetActive(true);
    }

    void ITriggerWithKimo.OnTriggerExit(KimoController kimo)
    {
        SetActive(false);
    }

    void ITriggerWithKimo.OnTriggerStay(KimoController kimo, Vector2 sourcePoint)
    {
      
    }
}
