/*
 * Runs menu navigation as a stack: ActivateSubmenu pushes the current submenu ID onto path and
 * crossfades to the new one, and the Cancel action pops path through Back. A busy flag blocks a
 * new transition until the running fade ends. Awake creates inputActions before calling
 * saveMenu.Init, and SaveMenu's own Awake subscribes to that same inputActions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public DataHolder gameData;
    public LevelDataHolder levelDataHolder;
    public EventSystem ev;
    public TextMeshProUGUI verstionText;
    public SaveMenu saveMenu;
    public GameObject[] submenus;
    public int activeSubmenuID;
    public List<int> path = new List<int>();
    bool busy;
    bool back;
    bool deleteInputActive;
    HUD hud;
    SoundManager sound;
    public PlayerInputActions inputActions;
    private void Awake()
    {
        hud = ServiceLocator.Resolve<HUD>();
        sound = ServiceLocator.Resolve<SoundManager>();

        // set up input system
        inputActions = new PlayerInputActions();
        // The callback only sets a flag; Update acts on it during the frame.
        inputActions.UIController.Cancel.performed += ctx => back = true;
        Version();
        saveMenu.Init();
    }
    private void OnEnable()
    {
        inputActions.Enable();
    }
    private void OnDisable()
    {
        inputActions.Disable();
    }
    private void Start()
    {
        hud.Screen_FadeIn(1);
        sound.PlayBGM("main menu", true);
    }
    private void Update()
    {
        if (back)
        {
            Back();
            // The flag is cleared even when Back returned early, so a press made during a
            // transition is dropped.
            back = false;
        }
    }
    private void Back()
    {
        if (path.Count <= 0 || busy) return;
        int last = path.Count - 1;
        // Example: path [0, 2] while on submenu 3 fades to 2 and leaves [0].
        StartCoroutine(DoActivateSubmenu(path[last]));
        path.RemoveAt(last);
    }
    public void ActivateSubmenu(int submenuID)
    {
        if (busy) return;
        // activeSubmenuID changes only at the end of the coroutine, so the pushed ID is the one
        // being left.
        path.Add(activeSubmenuID);
        StartCoroutine(DoActivateSubmenu(submenuID));

    }

    IEnumerator DoActivateSubmenu(int submenuID)
    {
        busy = true;
        ev.SetSelectedGameObject(null);
        // remove active highlight on buttons
        foreach (var item in submenus[submenuID].GetComponentsInChildren<CustomButton>(true))
        {
            item.OnDeselected();
        }

        // Fades the current submenu out over 0.5 s, swaps, then fades the new one in over 0.5 s,
        // about one second in all.
        var tweener = submenus[activeSubmenuID].GetComponent<CanvasGroup>().DOFade(0, 0.5f);
        yield return tweener.WaitForCompletion();


        submenus[activeSubmenuID].SetActive(false);
        CanvasGroup cg = submenus[submenuID].GetComponent<CanvasGroup>();
        cg.alpha = 0;
        submenus[submenuID].SetActive(true);
        var button = submenus[submenuID].GetComponentsInChildren<Button>(true);
        // Selects the first Button, inactive ones included, so keyboard and gamepad navigation has
        // a focus.
        if (button.Length > 0) ev.SetSelectedGameObject(button[0].gameObject);

        tweener = cg.DOFade(1, 0.5f);
        yield return tweener.WaitForCompletion();
        activeSubmenuID = submenuID;
        busy = false;
    }
    void Version()
    {
        verstionText.text = "v " + Application.version + "\nstudio.example\ndiscord.gg / EXAMPLE";
    }
    public void GiveFeedback()
    {
        Application.OpenURL("https://discordapp.com/invite/EXAMPLE");
    }
    string MyEscapeURL(string url)
    {
        // EscapeURL encodes spaces as '+', which is replaced here by '%20'.
        return UnityWebRequest.EscapeURL(url).Replace("+", "%20");
    }
    public void Quit()
    {
        Application.Quit();
    }
    private void OnApplicationQuit()
    {
        // Outside the editor the current process is killed at quit; inside it, that process would
        // be the editor itself.
        if (!Application.isEditor)
        {
            // Kill the process
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }
}
