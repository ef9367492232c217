using UnityEngine;

/// <summary>
/// Reusable switch: fires its events but stays interactable afterwards.
/// </summary>
public class SwitchCP : Switch
{
    protected override void OnUnlocked()
    {
        base.OnUnlocked();

        // Cleared after the base sets them, so the switch can be unlocked again by a full hold.
        unlocked = false;
        timer = 0f;
    }
}
