/*
 * Tweens an object between two points with DOTween, in either direction depending on
 * startPosAsDestination, and jumps straight to the end point when progress data says the move was
 * already done.
 */
using UnityEngine;
using DG.Tweening;

public class Mover : MonoBehaviour, ISkippable
{

    public Transform startPos;
    public float delay;
    public float duration;
  
    public bool startPosAsDestination;

    Vector2 endPosition;
    Vector2 startPosition;
    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        // If set, the object moves from where it was placed to startPos; otherwise it is snapped
        // to startPos in Awake and later moves to where it was placed.
        if (startPosAsDestination)
        {
            endPosition = startPos.position;
            startPosition = transform.position;
        }
        else
        {
            endPosition = transform.position;
            transform.position = startPosition = startPos.position;
        }
    }

    public void Move()
    {
        transform.DOMove(endPosition, duration).SetDelay(delay);
    }

    public void MoveBack()
    {
        transform.DOMove(startPosition, duration).SetDelay(delay);
    }
   

    /// <summary>
    /// With boolValue true the object is placed at its end point without tweening.
    /// </summary>
    void ISkippable.SkipState(ProgressSaver.ProgressData data)
    {
        if (data.boolValue)
        {
            transform.position = endPosition;
        }
    }
}
