/*
 * Counts playtime in seconds during GameLoop only, starting from the saved value given to Init,
 * and returns it truncated to whole seconds for saving.
 */
using UnityEngine;

public class PlaytimeManager : MonoBehaviour
{
    public int time;
    /// <summary>
    /// Static and float so fractions add up between frames; the int time is only refreshed when
    /// GetTime runs.
    /// </summary>
    public static float timef;
    GameManager gm;
    private void Awake()
    {
        gm = ServiceLocator.Resolve<GameManager>();
    }

    public void Init(int time)
    {
        this.time = time;
        timef = time;
    }

    private void Update()
    {
        if (gm.currentState != GameManager.GameState.GameLoop)
            return;

        // Scaled delta time, so paused or slowed time counts less.
        timef += Time.deltaTime;
    }

    [ContextMenu("Get Time")]
    public int GetTime()
    {
        // Truncates: 125.9 accumulated seconds returns 125.
        time = (int)timef;
        return time;
    }
}
