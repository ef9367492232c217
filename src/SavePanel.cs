/*
 * A single save slot button: Init stores its owner and index and switches between the empty view
 * and the used view, which shows level name and play time. Selecting it records the slot in
 * SaveMenu for hold-to-delete, and StartGame loads or creates its file.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SavePanel : CustomButton
{
    [Header("Base")]
    public int panelID;
    public bool used;
    public string filename;
    public GameObject selectedMarker;
    public CanvasGroup canvasGroup;
    public Image deleteBar;
    public GameObject createNew;
    public SaveMenu saveMenu;

    [Header("Unused")]
    public GameObject unusedContainer;

    [Header("Used")]
    public GameObject usedContainer;
    public GameObject healthPrefab;
    public Transform healthContainer;
    public GameObject[] healths;
    public TextMeshProUGUI placeName;
    public TextMeshProUGUI timePlayed;

    public void Init(SaveMenu saveMenu, int panelID, bool used)
    {
        this.saveMenu = saveMenu;
        this.panelID = panelID;
        UpdatePanel(used);
    }
    void UpdatePanel(bool used)
    {
        usedContainer.SetActive(used);
        unusedContainer.SetActive(!used);
        if (used)
        {
            SaveData saveData = SaveManager.LoadGameData(filename);
            placeName.text = saveData.gameProgress.levelName;
            var s = TimeSpan.FromSeconds(saveData.gameProgress.playingTime);
            // Colons are escaped; 3725 s shows 01:02:05. hh is only the hours part, so 25 hours
            // shows 01:00:00.
            timePlayed.text = s.ToString("hh\\:mm\\:ss");

            for (int i = 0; i < healths.Length; i++)
            {
                Destroy(healths[i]);
            }
        }
    }

    public void UpdateDelete(float progress)
    {
        deleteBar.fillAmount = progress;
        if (progress >= 1)
        {
            // DeleteFile sets progress back to 0 and calls this again with 0.
            saveMenu.DeleteFile(filename);
        }
    }


    public override void OnSelected()
    {
        base.OnSelected();
        // Makes SaveMenu's hold-to-delete act on this slot.
        saveMenu.activePanelID = panelID;
        Selected(true);
    }
    public override void OnDeselected()
    {
        base.OnDeselected();
        Selected(false);
    }
    void Selected(bool selected)
    {
        selectedMarker.SetActive(selected);
        // Unselected slots are dimmed to 70% opacity.
        canvasGroup.alpha = selected ? 1f : 0.7f;
    }
    public void StartGame()
    {
        if (used)
        {
            print("continue the game");
            saveMenu.LoadFile(filename);
        }
        else
        {
            saveMenu.CreateNewFile(filename);
        }
    }
}
