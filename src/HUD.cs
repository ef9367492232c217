/*
 * Drives the in-game overlay: a row of health icons, an energy fill bar, a fading info panel, an
 * animated pause menu and a full-screen fade image used around scene loads. Each piece is animated
 * with DOTween tweens, and the longer sequences run as coroutines that set the shared isBusy flag
 * while they play, so callers can poll IsBusy before starting another transition. InitHealth and
 * InitEnergy must be called before the matching Update methods, since those rely on the stored
 * maxima and the spawned icon array. Resume and quit forward to the GameManager resolved in Awake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class HUD : MonoBehaviour
{
    [Header("Reference")]
    public EventSystem eventSystem;

    public CanvasGroup info;
    public GameObject[] infos;

    public TextMeshProUGUI infoText;

    [Header("Screen Fader")]
    public Image transitionI;

    [Header("Pause Menu")]
    public Image pauseBG;
    public GameObject pauseMenu;
    public GameObject buttonBase;
    public GameObject resumeButton;

    [Header("Player Stats")]
    public Transform healthPanel;
    public GameObject healthPrefab;

    /// <summary>
    /// Filled by InitHealth with one spawned icon per point of maximum health; UpdateHealth indexes
    /// it up to maxHealth.
    /// </summary>
    public GameObject[] healths;
    public Image energyBar;

    /// <summary>
    /// Value fed to UpdateHealth by the TestHealth context-menu entry.
    /// </summary>
    public int testHealth;

    /// <summary>
    /// Seconds; used for info-panel fades, the health panel slide and screen fades.
    /// </summary>
    public const float TRANSITION_DURATION_SHORT = 0.5f;
    /// <summary>
    /// Seconds; used for health icon pops and each pause menu step.
    /// </summary>
    public const float TRANSITION_DURATION_VERY_SHORT = 0.25f;

    int maxHealth;
    int maxEnergy;

    GameManager gm;
    /// <summary>
    /// Set by the info and pause coroutines while they run and read through IsBusy; any finishing
    /// coroutine clears it.
    /// </summary>
    bool isBusy;

    void Awake()
    {
        gm = ServiceLocator.Resolve<GameManager>();
    }

    public void Init()
    {
        
    }

    // ======= PLAYER
    // HEALTH
    public void InitHealth(int maxHealth)
    {
        // Lays the icons out in one centred row, 70 wide with 10 between. For maxHealth 3 the row
        // spans 230, so startPos is -115 + 35 = -80 and the icons sit at x -80, 0 and 80, all at y
        // -35.
        this.maxHealth = maxHealth;
        float width = 70;
        float space = 10;
        float startPos = ((width * maxHealth) + (space * (maxHealth - 1))) * -0.5f + (width * 0.5f);
        healths = new GameObject[maxHealth];
        for (int i = 0; i < healths.Length; i++)
        {
            healths[i] = healthPrefab.Spawn(healthPanel);
            healths[i].transform.localScale = Vector3.one;
            var rt = healths[i].GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(startPos + (width + space) * i, -35);
        }
        // Slides the panel into view once the icons exist.
        ShowHealth(true);
    }

    [ContextMenu("Test")]
    public void TestHealth()
    {
        UpdateHealth(testHealth);
    }

    /// <summary>
    /// The first child of each icon is the part that pops in or out: icons with index at or above
    /// health shrink and are deactivated when the tween completes, lower ones are shown. With
    /// maxHealth 3 and health 1, icon 0 stays while icons 1 and 2 shrink. A health above maxHealth
    /// shows every icon; zero or less hides them all.
    /// </summary>
    public void UpdateHealth(int health)
    {
        for (int i = 0; i < maxHealth; i++)
        {
            var check = healths[i].transform.GetChild(0);
            if (i > health - 1)
            {
                // Only an active child starts a shrink, so repeated calls don't restart it.
                if (check.gameObject.activeSelf == true)
                    check.DOScale(0, TRANSITION_DURATION_VERY_SHORT).SetEase(Ease.InBack).OnComplete(() => SetActiveHealth(check.gameObject, false));
            }
            else
            {
                // Ends any tween still running on the child before it is shown, so a shrink in
                // progress doesn't keep playing over the pop-in.
                check.DOComplete();
                if (check.gameObject.activeSelf == false)
                {
                    check.gameObject.SetActive(true);
                    check.DOScale(1, TRANSITION_DURATION_VERY_SHORT).SetEase(Ease.OutBack);
                }
            }
        }
    }

    // ENERGY
    public void InitEnergy(int maxEnergy)
    {
        this.maxEnergy = maxEnergy;
    }

    public void UpdateEnergy(int energy)
    {
        // InitEnergy must have set a nonzero maximum first; for energy 50 of 100 the bar fills to
        // 0.5.
        energyBar.fillAmount = (float)energy / maxEnergy;
    }

    public void ShowHealth(bool show)
    {
        // Shown anchors the panel at y -15, hidden at y 80, each over half a second.
        if (show) healthPanel.GetComponent<RectTransform>().DOAnchorPosY(-15, TRANSITION_DURATION_SHORT).SetEase(Ease.OutCubic);
        else healthPanel.GetComponent<RectTransform>().DOAnchorPosY(80, TRANSITION_DURATION_SHORT).SetEase(Ease.InCubic);
    }

    void SetActiveHealth(GameObject go, bool active)
    {
        go.SetActive(active);
    }

    public void ShowInfo(string textInfo, bool show)
    {
        if (show) StartCoroutine(DoShowInfo(textInfo));
        else StartCoroutine(DoHideInfo());
    }

    /// <summary>
    /// Text is set and alpha reset to zero before activating, so the panel fades in from invisible
    /// instead of appearing at its previous alpha.
    /// </summary>
    IEnumerator DoShowInfo(string textInfo)
    {
        isBusy = true;

        infoText.text = textInfo;
        info.alpha = 0;
        info.gameObject.SetActive(true);

        info.DOFade(1, TRANSITION_DURATION_SHORT).SetEase(Ease.OutCubic);

        // Waits the tween's length so isBusy covers the whole fade.
        yield return new WaitForSeconds(TRANSITION_DURATION_SHORT);

        isBusy = false;
    }

    IEnumerator DoHideInfo()
    {
        isBusy = true;

        info.DOFade(0, TRANSITION_DURATION_SHORT).SetEase(Ease.InCubic);

        yield return new WaitForSeconds(TRANSITION_DURATION_SHORT);
        // Deactivated only after the fade-out has had time to finish.
        info.gameObject.SetActive(false);

        isBusy = false;
    }

    public bool IsBusy()
    {
        return isBusy;
    }

    public void ResumeGame()
    {
        gm.TogglePause();
    }

    public void Quit()
    {
        gm.Quit();
    }

    public void PauseMenu(bool paused)
    {
        StartCoroutine(DoPauseMenu(paused));
    }

    /// <summary>
    /// Opening darkens the background to 0.8 alpha, then shows the buttons, selects resume and
    /// scales the buttons from 0.7 to 1; closing runs the same steps in reverse. Every tween uses
    /// SetUpdate(true), so it runs on unscaled time and still plays if Time.timeScale is zero.
    /// </summary>
    IEnumerator DoPauseMenu(bool paused)
    {
        isBusy = true;

        if (paused)
        {
            pauseBG.color = Color.clear;

            // Buttons are hidden and shrunk before the menu root is enabled, so they don't show at
            // full size during the background fade.
            buttonBase.SetActive(false);
            buttonBase.transform.localScale = Vector3.one * 0.7f;

            pauseMenu.SetActive(true);

            yield return pauseBG.DOFade(0.8f, TRANSITION_DURATION_VERY_SHORT).SetEase(Ease.OutCubic).SetUpdate(true).WaitForCompletion();

            buttonBase.SetActive(true);

            // Selecting resume gives keyboard and gamepad navigation a starting point.
            eventSystem.SetSelectedGameObject(resumeButton);

            yield return buttonBase.transform.DOScale(Vector3.one, TRANSITION_DURATION_VERY_SHORT).SetEase(Ease.OutBack).SetUpdate(true).WaitForCompletion();
        }
        else
        {
            yield return buttonBase.transform.DOScale(Vector3.one * 0.7f, TRANSITION_DURATION_VERY_SHORT).SetEase(Ease.InBack).SetUpdate(true).WaitForCompletion();

            buttonBase.SetActive(false);

            yield return pauseBG.DOFade(0f, TRANSITION_DURATION_VERY_SHORT).SetEase(Ease.InCubic).SetUpdate(true).WaitForCompletion();

            pauseMenu.SetActive(false);
        }

        isBusy = false;
    }

    public void BlankScreen()
    {
        // Makes the fade image fully opaque at once, with no tween, keeping its colour channels.
        var color = transitionI.color;
        color.a = 1;
        transitionI.color = color;
        transitionI.gameObject.SetActive(true);
    }
    public void Screen_FadeOut(float duration)
    {
        StartCoroutine(DoFadeout());
    }

    public void Screen_FadeIn(float duration)
    {
        StartCoroutine(DoFadein());
    }

    /// <summary>
    /// Starts opaque and fades to clear, then deactivates the image so it no longer covers the
    /// screen.
    /// </summary>
    IEnumerator DoFadein()
    {
        var color = transitionI.color;
        color.a = 1;
        transitionI.color = color;

        transitionI.gameObject.SetActive(true);

        transitionI.DOFade(0, TRANSITION_DURATION_SHORT);

        yield return new WaitForSeconds(TRANSITION_DURATION_SHORT);

        transitionI.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts clear and fades to opaque; the image is left active and covering the screen
    /// afterwards.
    /// </summary>
    IEnumerator DoFadeout()
    {
        var color = transitionI.color;
        color.a = 0;
        transitionI.color = color;

        transitionI.gameObject.SetActive(true);

        transitionI.DOFade(1, TRANSITION_DURATION_SHORT);

        yield return new WaitForSeconds(TRANSITION_DURATION_SHORT);
    }

    public void SimpleSceneLoading(string sceneName)
    {
        StartCoroutine(DoSimpleSceneLoading(sceneName));
    }

    /// <summary>
    /// Waits out the fade-out before starting the async load, then yields every frame until the
    /// load reports done.
    /// </summary>
    IEnumerator DoSimpleSceneLoading(string sceneName)
    {
        Screen_FadeOut(TRANSITION_DURATION_SHORT);

        yield return new WaitForSeconds(TRANSITION_DURATION_SHORT);

        AsyncOperation ao = SceneManager.LoadSceneAsync(sceneName);
        while(!ao.isDone)
        {
            yield return null;
        }
    }
}
