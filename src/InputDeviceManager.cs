/*
 * Keeps a static flag saying whether a gamepad is present, setting it in Start and again on every
 * input device change.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class InputDeviceManager : MonoBehaviour
{
    public static bool IsGamepadAvailable;

    void Awake()
    {
        InputSystem.onDeviceChange +=
        (device, change) =>
        {
            IsGamepadAvailable = Gamepad.current != null;
        };
    }

    // Start is called before the first frame update
    void Start()
    {
        IsGamepadAvailable = Gamepad.current != null;
    }

}
