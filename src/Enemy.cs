/*
 * Base enemy component that counts hits against a health pool and switches to a dead state at
 * zero. Awake caches the renderers and colliders on this object and its children, the spawn
 * position, the Spawner and the SoundManager. The explicit IHittable and ICollideWithKimo members
 * only forward to protected virtual methods, so subclasses change behaviour by overriding those.
 * Flashing and Tint animate a local float with a DOTween tween, and a coroutine copies that float
 * into every cached renderer's material each frame.
 */
using UnityEngine;
using DG.Tweening;

public class Enemy : MonoBehaviour, IHittable, ICollideWithKimo
{
    public EnemyProps props;
    public EnemyStatus status;

    Collider2D[] colliders;
    Renderer[] sprites;
    private System.Collections.IEnumerator flashing_cor;
    private Tweener flashing_t;
    private System.Collections.IEnumerator tint_cor;
    private Tweener tint_t;
    /// <summary>
    /// Captured once in Awake; Respawn teleports back here.
    /// </summary>
    Vector2 spawnPosition;
    protected Spawner      spawner;

    protected SoundManager sound;

    protected virtual void Awake()
    {
        sprites        = this.GetComponentsInChildren<Renderer>();
        colliders      = this.GetComponentsInChildren<Collider2D>();
        spawnPosition  = transform.position;
        // The Spawner must sit on this same GameObject, because Init is called on the result with
        // no null check.
        spawner        = GetComponent<Spawner>();
        spawner.Init();
        sound          = ServiceLocator.Resolve<SoundManager>();
    }

    /// <summary>
    /// Subclasses call this from Start and again after respawning, so it must fully restore a
    /// living state.
    /// </summary>
    public virtual void Init()
    {
        status.dead   = false;
        status.health = props.maxHealth;
    }

    void IHittable.Hit(Vector2 sourcePosition)
    {
        DoHit(sourcePosition);
    }

    /// <summary>
    /// The white flash plays even when the enemy is dead or not vulnerable. Each counted hit
    /// removes exactly one health, so with maxHealth 3 the third hit goes 1 to 0, clamps at 0 and
    /// calls Dead.
    /// </summary>
    protected virtual void DoHit(Vector2 sourcePosition)
    {
        Flashing(Color.white, 0.4f);
        if (!status.dead && status.vulnerable)
        {
            status.health -= 1;

            if (status.health <= 0)
            {
                status.health = 0;
                Dead();
            }
        }
    }

    public virtual void Possess(bool isPossessed)
    {
        status.possessed = isPossessed;
    }

    protected void ActivateCollider(bool active)
    {
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = active;
        }
    }

    /// <summary>
    /// Leaves status.dead true. Subclasses extend this to drive their own death state.
    /// </summary>
    protected virtual void Dead()
    {
        status.dead = false;
        status.dead = true;
    }

    protected virtual void Respawn()
    {
        transform.position = spawnPosition;
    }

    void ICollideWithKimo.OnCollisionEnter(KimoController kimo, Vector2 sourcePoint)
    {
        OnCollisionWithKimoEnter(kimo, sourcePoint);
    }

    /// <summary>
    /// The default contact hits Kimo both on the first touch and on every stay callback while
    /// touching.
    /// </summary>
    protected virtual void OnCollisionWithKimoEnter(KimoController kimo, Vector2 sourcePoint)
    {
        kimo.GettingHit(sourcePoint);
    }

    void ICollideWithKimo.OnCollisionStay(KimoController kimo, Vector2 sourcePoint)
    {
        OnCollisionWithKimoStay(kimo, sourcePoint);
    }

    protected virtual void OnCollisionWithKimoStay(KimoController kimo, Vector2 sourcePoint)
    {
        kimo.GettingHit(sourcePoint);
    }

    void ICollideWithKimo.OnCollisionExit(KimoController kimo)
    {
        OnCollisionWithKimoExit(kimo);
    }

    protected virtual void OnCollisionWithKimoExit(KimoController kimo)
    {
    }

    public virtual void OnStartInteract() { }
    public virtual void OnInteracting(float progress) { }
    public virtual void OnStopInteract() { }

    /// <summary>
    /// Stops any running flash so that two overlapping flashes never write the tint at once. The
    /// flash then fades the tint amount from 1 to 0 over the given duration.
    /// </summary>
    protected void Flashing(Color color, float duration)
    {
        if (flashing_cor != null) StopCoroutine(flashing_cor);
        SetTintColor(color);
        flashing_cor = DoFlashing(duration);
        StartCoroutine(flashing_cor);
    }

    System.Collections.IEnumerator DoFlashing(float duration)
    {
        float value = 1;
        SetTintValue(value);
        flashing_t = DOTween.To(()=> value, x=> value = x, 0, duration).SetEase(Ease.InQuad);
        // The tween writes into the captured local value, and this loop pushes it to the materials
        // once per frame. The final write of 0 ensures that no partial tint is left after the
        // tween ends.
        while (flashing_t.IsPlaying())
        {
            SetTintValue(value);
            yield return null;
        }
        value = 0;
        SetTintValue(value);
    }


    /// <summary>
    /// The ramp goes from 0 to 1 and ends at 1, so the tint stays on after it finishes, unlike
    /// Flashing.
    /// </summary>
    public void Tint(Color color, float duration)
    {
        if (tint_cor != null) StopCoroutine(tint_cor);
        SetTintColor(color);
        tint_cor = DoTint(color, duration);
        StartCoroutine(tint_cor);
    }

    System.Collections.IEnumerator DoTint(Color color, float duration)
    {
        float value = 0;
        SetTintValue(value);
        tint_t = DOTween.To(()=> value, x=> value = x, 1, duration);
        while (tint_t.IsPlaying())
        {
            SetTintValue(value);
            yield return null;
        }
        SetTintValue(1);
    }

    void SetTintValue(float value)
    {
        for (int i = 0; i < sprites.Length; i++)
        {
            // Renderer.material gives each renderer its own material instance, so the tint affects
            // only this enemy.
            sprites[i].material.SetFloat("_FlashAmount", value);
        }
    }

    void SetTintColor(Color color)
    {
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].material.SetColor("_FlashColor", color);
        }
    }
}
