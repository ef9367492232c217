/*
 * Contract with a single Interact callback that gets no WispyController argument.
 */
using UnityEngine;

internal interface IOnWispyInteract
{
    public void Interact();
}
