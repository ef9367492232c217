/*
 * Builds three save slots from a prefab, one for each of the files gamedata01 to gamedata03, and
 * marks which ones hold a save. Holding the Delete action raises deleteProgress, which the
 * selected SavePanel shows and which deletes that slot's file once it reaches 1. Loading or
 * creating a file fills main.gameData.currentSaveData and loads a scene through the HUD.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class SaveMenu : MonoBehaviour
{
    public MainMenu main;
    public GameObject savePanel;
    public int activePanelID;
    public List<GameObject> panels = new List<GameObject>();
    SavePanel[] savePanels;
    HUD hud;
    bool deleteButton;
    public float deleteProgress;
    public TextMeshProUGUI saveInstructionText;
    [TextArea]
    public string[] saveInstructions;
    private void Awake()
    {
        hud = ServiceLocator.Resolve<HUD>();
        // MainMenu's Awake must already have created inputActions.
        main.inputActions.UIController.Delete.performed += ctx => IncreseDelete(ctx);
    }
    void IncreseDelete(InputAction.CallbackContext context)
    {
        // Values above 0.5 count as held; on release the progress and the bar reset to zero.
        deleteButton = context.ReadValue<float>() > 0.5f;
        if (!deleteButton)
        {
            deleteProgress = 0;
            savePanels[activePanelID].UpdateDelete(deleteProgress);
        }
    }
    private void Update()
    {
        // Runs only while this object is active and the selected slot holds a save, so empty slots
        // ignore the hold.
        if (deleteButton && gameObject.activeSelf && savePanels[activePanelID].used)
        {
            // At 0.2 per second a full hold takes five seconds; the clamp makes it land exactly on
            // 1, the value at which UpdateDelete deletes.
            deleteProgress += Time.deltaTime * 0.2f;
            if (deleteProgress > 1) deleteProgress = 1;
            savePanels[activePanelID].UpdateDelete(deleteProgress);
        }
    }
    private void OnEnable()
    {
        // Refreshed each time the menu is shown, so it matches the device in use: entry 1 with a
        // gamepad, entry 0 otherwise.
        UpdateInstruction();
    }
    public void Init()
    {
        savePanels = new SavePanel[3];
        // spawn empty slot save
        for (int i = 0; i < 3; i++)
        {
            var sv = savePanel.Spawn(transform);
            sv.transform.localScale = Vector2.one;
            // Slots are stacked 175 apart: y is 150, -25 and -200.
            sv.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 150 - i * 175);
            panels.Add(sv);

            // check if there is a save file in that slot
            string current_filename = $"/gamedata0{i + 1}.json";
            bool isSaveExist = SaveManager.IsSaveFileExist(current_filename);

            //assign script
            var panel = sv.GetComponent<SavePanel>();
            // Set before Init, because the panel loads this file when the slot is used.
            panel.filename = current_filename;
            panel.used = isSaveExist;
            panel.Init(this, i, isSaveExist);
            savePanels[i] = panel;
        }
    }
    public void UpdatePanel()
    {
        for (int i = 0; i < 3; i++)
        {
            string current_filename = $"/gamedata0{i + 1}.json";
            bool isSaveExist = SaveManager.IsSaveFileExist(current_filename);
            var panel = panels[i].GetComponent<SavePanel>();
            panel.used = isSaveExist;
            // Init runs here before the filename line, so the panel loads using the name it
            // already holds from the first Init.
            panel.Init(this, i, isSaveExist);
            panel.filename = current_filename;
        }
    }
    void UpdateInstruction()
    {
        if (InputDeviceManager.IsGamepadAvailable)
        {
            saveInstructionText.text = saveInstructions[1];
        }
        else
        {
            saveInstructionText.text = saveInstructions[0];
        }
    }
    public void LoadFile(string filename)
    {
        main.gameData.currentSaveData = SaveManager.LoadGameData(filename);
        main.gameData.currentSaveData.gameProgress.startType = GameManager.StartType.FromDead;
        hud.SimpleSceneLoading(main.gameData.currentSaveData.gameProgress.levelName);
    }
    public void CreateNewFile(string filename)
    {
        SaveData sv = new SaveData();
        sv.filename = filename;
        main.gameData.currentSaveData = sv;
        // Runs before SaveGameData, so the new slot still shows as empty at this point.
        UpdatePanel();

        //first level for the first time always be level 1
        var levelName = "level 1";

        main.gameData.currentSaveData.gameProgress.levelName = levelName;
        main.gameData.currentSaveData.gameProgress.startType = GameManager.StartType.FromDead;
        main.gameData.currentSaveData.gameProgress.checkpointID = 1;

        SaveManager.SaveGameData(sv);

        hud.SimpleSceneLoading(levelName);

        print("new data created and play");
    }
    public void DeleteFile(string filename)
    {
        SaveManager.DeleteGameData(filename);

        UpdatePanel();

        // Clearing deleteButton stops the hold from carrying on after the delete; a new press is
        // needed.
        deleteButton = false;
        deleteProgress = 0;
        savePanels[activePanelID].UpdateDelete(deleteProgress);
    }
}
