using UnityEngine;

public class TimeController : MonoBehaviour {

    public static float deltaTime;

    static float _lastframetime;

    // Start is called before the first frame update
    void Start() {

        _lastframetime = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update() {
        // Real time keeps counting while Time.timeScale is zero or slowed, so this delta ignores
        // pausing.
        deltaTime = Time.realtimeSinceStartup - _lastframetime;
        _lastframetime = Time.realtimeSinceStartup;
    }
}
