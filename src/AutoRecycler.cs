/*
 * Each time the object is enabled, waits lifeTime seconds and then calls Recycle on its
 * GameObject, so the countdown restarts on every reuse.
 */
using UnityEngine;
using System.Collections;

public class AutoRecycler : MonoBehaviour
{
    public float lifeTime;

    void OnEnable()
    {
        StartCoroutine(RecycleLater(lifeTime));
    }

    IEnumerator RecycleLater(float time)
    {
        yield return new WaitForSeconds (time);
        gameObject.Recycle();
    }
}
