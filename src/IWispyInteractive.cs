/*
 * Contract for trigger enter and exit, then starting an interaction with a WispyController and
 * stopping it.
 */
using UnityEngine;

internal interface IWispyInteractive
{
    public void EnterTrigger();
    public void ExitTrigger();
    public void StartInteract(WispyController wispy);
    public void StopInteract();
}
