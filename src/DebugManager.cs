/*
 * Debug helpers gated by useDebug. When enabled, Start can pass a reference position to
 * GameManager.MakeDebug, and holding the 5 key runs the game at timeScaleParam. GameManager is
 * resolved in Awake so that Start can use it.
 */
using UnityEngine;

public class DebugManager : MonoBehaviour
{
    public bool useDebug;
    public bool godMode; // unused yet I dont know what will put here

    public bool restartWithNumkey;

    public bool repositionPlayer;
    public Transform repositionReference;

    public bool changeTimescaleWithNumkey5;
    public float timeScaleParam;

    GameManager gm;

    void Awake()
    {
        if (!useDebug)
            return;

        gm = ServiceLocator.Resolve<GameManager>();
    }

    void Start()
    {
        if (!useDebug)
            return;

        if(repositionPlayer)
        {
            Vector2 pos = repositionReference.position;
            gm.MakeDebug(pos);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(useDebug)
        {
            if(changeTimescaleWithNumkey5)
            {
                // The time scale applies only while 5 is held and resets to 1 on release.
                if(Input.GetKeyDown(KeyCode.Alpha5))
                {
                    Time.timeScale = timeScaleParam;
                }
                else if(Input.GetKeyUp(KeyCode.Alpha5))
                {
                    Time.timeScale = 1f;
                }
            }
        }
    }
}
