/*
 * Makes a platform disappear after Kimo lands on it and return later. DoVanish waits, disables the
 * collider and fades the renderer to 30% alpha, then waits again and restores both; vanished
 * blocks retriggering until the cycle ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VanishingPlatform : MonoBehaviour, ICollideWithKimo {
    [Header("Properties")]
    public float vanishDelay;
    public float vanishDuration;
    public float vanishTransition;

    [Header("References")]
    public Collider2D col;
    [SerializeField] private bool vanished = false;

    private void Awake(){
        Init();
    }

    private void Init() {
        vanished = false;
    }

    public void Vanish() {
        // vanished is set before DoVanish's first yield, so contacts during a cycle are ignored.
        if(vanished) { return; }

        if(cor_vanish != null) { StopCoroutine(cor_vanish); }
        cor_vanish = DoVanish();
        StartCoroutine(cor_vanish);
    }

    IEnumerator cor_vanish;
    IEnumerator DoVanish() {
        vanished = true;
        // Transition time is added to both waits: delay 1 and transition 0.5 keep the platform
        // solid for 1.5 s.
        yield return new WaitForSeconds(vanishDelay + vanishTransition);
        col.enabled = false;
        GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0.3f);
        yield return new WaitForSeconds(vanishDuration + vanishTransition);
        col.enabled = true;
        GetComponent<Renderer>().material.color = Color.white;
        vanished = false;
    }

    void ICollideWithKimo.OnCollisionEnter(KimoController kimo, Vector2 sourcePoint) {
        Vanish();
    }

    void ICollideWithKimo.OnCollisionExit(KimoController kimo) {
    }

    void ICollideWithKimo.OnCollisionStay(KimoController kimo, Vector2 sourcePoint) {
    }
}
