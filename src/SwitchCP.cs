using UnityEngine;

/// <summary>
/// Reusable switch: fires its events but stays interactable afterwards.
/// </summary>
public class SwitchCP : Switch
{
    protected override void OnUnlocked()
    {
        base.OnUnlocked();

        // Cleared after the base sets it, so the switch can be unlocked again.
        unlocked = false;
    }
}
