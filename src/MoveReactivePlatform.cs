/*
 * Platform that moves between its placed position and a target's position each time wispy
 * interacts, tweening with DOTween and ignoring requests while already moving. Kimo is parented to
 * it on contact so it rides along, and unparented when contact ends.
 */
using UnityEngine;
using DG.Tweening;

public class MoveReactivePlatform : MonoBehaviour, IOnWispyInteract, ICollideWithKimo
{
    [Header("Properties")]
    public float movingDuration;
    [Header("References")]
    public Transform target;

    Vector2 startingPos;
    Vector2 targetPos;
    bool moving;
    bool moved;
    System.Collections.IEnumerator cor_move;
    private void Awake()
    {
        Init();
    }

    void Init()
    {
        startingPos = transform.position;
        targetPos = target.position;
    }

    public void Move()
    {
        // Requests during a move are dropped rather than queued.
        if (moving)
            return;
        if (cor_move != null)
            StopCoroutine(cor_move);

        cor_move = DoMove();
        StartCoroutine(cor_move);
   
    }

    System.Collections.IEnumerator DoMove()
    {
        moving = true;

        // Alternates direction on each call: first to the target, then back to the start.
        Vector2 destination = moved? startingPos : targetPos;
        moved = !moved;

        Tweener t = transform.DOMove(destination, movingDuration).SetEase(Ease.InOutCubic);

        yield return t.WaitForCompletion();

        moving = false;
    }

    void IOnWispyInteract.Interact()
    {
        Move();
    }

    void ICollideWithKimo.OnCollisionEnter(KimoController kimo, Vector2 sourcePoint)
    {
        // Parenting makes kimo move with the platform's transform.
        kimo.SetParent(this.transform);
    }

    void ICollideWithKimo.OnCollisionStay(KimoController kimo, Vector2 sourcePoint)
    {
       
    }

    void ICollideWithKimo.OnCollisionExit(KimoController kimo)
    {
        kimo.SetParent(null);
    }
}
