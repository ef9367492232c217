/*
 * Fades the logo in from transparent over one second, then, three seconds after Start begins,
 * loads the Main Menu scene through the HUD.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
    HUD hud;
    public SpriteRenderer logo;

    private void Awake()
    {
        hud = ServiceLocator.Resolve<HUD>();
        logo.color = new Color(1, 1, 1, 0);
    }
    // Start is called before the first frame update
    IEnumerator Start()
    {
        logo.DOFade(1, 1);
        yield return new WaitForSeconds(3);
        hud.SimpleSceneLoading("Main Menu");
    }
}
