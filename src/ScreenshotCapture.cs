/*
 * Pressing F9 saves a PNG screenshot named after the seconds since the level loaded, and logs that
 * name.
 */
using UnityEngine;

public class ScreenshotCapture : MonoBehaviour {

    void Awake() {
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.F9)) {
            string fileName = Time.timeSinceLevelLoad.ToString() + ".png";
            ScreenCapture.CaptureScreenshot(fileName);
            print(fileName);
        }
    }
}
