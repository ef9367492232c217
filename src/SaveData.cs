/*
 * Represents the whole save as one JsonUtility-serializable object: game progress, both
 * characters' abilities and maximum properties, and a list of per-level LevelData found by level
 * ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class SaveData
{
    public string filename;
    public GameManager.GameProgress gameProgress;
    public KimoController.KimoAbility kimoAbility;
    public KimoController.KimoProperties maxKimoProperties;
    public WispyController.WispyAbility wispyAbility;
    public WispyController.WispyProperties maxWispyProperties;
    public List<LevelData> levelData;

    public SaveData()
    {
        // Creates the objects that Reset calls into, so Reset can run on a new instance.
        gameProgress = new GameManager.GameProgress();
        kimoAbility = new KimoController.KimoAbility();
        maxKimoProperties = new KimoController.KimoProperties();
        levelData =  new List<LevelData>();
    }

    public LevelData GetLevelData(string levelID)
    {
        // Returns null when no level has that ID, and the first match if several share it.
        return levelData.Where(ld => ld.levelID.Equals(levelID)).FirstOrDefault();
    }

    public void AddLevelData(LevelData newLevelData)
    {
        //add level data
        levelData.Add(newLevelData);
    }

    public void Reset()
    {
        gameProgress.Reset();
        kimoAbility.Reset();
        maxKimoProperties.Reset();
        levelData.Clear();
    }
}
