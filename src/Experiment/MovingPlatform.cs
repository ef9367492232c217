/*
 * Moves the object back and forth between its start position and the destination's position with
 * DOTween, pausing at each end. Both positions are captured once in Awake, so later moves of the
 * destination are ignored; the loop starts in Start, and with no destination neither runs. On
 * collision enter it passes its transform to the KimoController's SetParent, and on exit it passes
 * null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Experiment
{
    public class MovingPlatform : MonoBehaviour, ICollideWithKimo
    {
        public float movingDuration;
        public float stayDuration;
        public Transform destination;

        private Vector2 startPos;
        private Vector2 targetPos;

        private void Awake()
        {
            if (!destination) return;

            startPos = transform.position;
            targetPos = destination.position;
        }

        private void Start()
        {
            if (!destination) return;

            StartCoroutine(DoMoveLoop());
        }

        private IEnumerator DoMoveLoop()
        {
            // Each leg waits movingDuration plus stayDuration, so the tween finishes before the
            // pause; with 2 and 1, each leg takes 3 seconds.
            while (transform) {
                // 이동
                transform.DOMove(targetPos, movingDuration).SetEase(Ease.InOutCubic);
                yield return new WaitForSeconds(movingDuration + stayDuration);

                // 복귀
                transform.DOMove(startPos, movingDuration).SetEase(Ease.InOutCubic);
                yield return new WaitForSeconds(movingDuration + stayDuration);
            }
        }

        // 키모를 발판에 변경
        void ICollideWithKimo.OnCollisionEnter(KimoController kimo, Vector2 sourcePoint)
        {
            kimo.SetParent(this.transform);
        }

        // 발판 위에 키모가 계속 있는 동안
        void ICollideWithKimo.OnCollisionStay(KimoController kimo, Vector2 sourcePoint)
        {
            
        }

        // 발판 바깥으로 나감
        void ICollideWithKimo.OnCollisionExit(KimoController kimo)
        {
            kimo.SetParent(null);
        }
    }
}
