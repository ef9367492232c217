/*
 * Links a level's ProgressSaver components to its LevelData. The Assign menu action gathers the
 * savers under levelParent and makes levelData's entries the same objects those savers hold.
 * LoadDataFromFile copies saved values into those entries by ID, and InitLevelData hands each
 * entry back to the saver at the same index.
 */
using UnityEngine;
using NaughtyAttributes;

public class LevelDataManager : MonoBehaviour
{
    public string musicTheme;
    public LevelData levelData;
    public Transform levelParent;
    public ProgressSaver[] progresses;


    public void LoadDataFromFile(SaveData saveData)
    {
        string levelID = levelData.levelID;
        LevelData tempLevelData = saveData.GetLevelData(levelID);

        //clone progress data from save data
        if(tempLevelData != null)
        {
            // Entries missing from the save keep their current values; a level that is absent from
            // the save is reset instead.
            for(int i = 0; i < levelData.progressData.Length; i++)
            {
                ProgressSaver.ProgressData progressData = tempLevelData.GetProgressData(levelData.progressData[i].dataID);
                if(progressData != null)
                {
                    levelData.progressData[i].Clone(progressData);
                }
            }
        }
        else
        {
            levelData.Reset();
        }
    }

    
    public void InitLevelData()
    {
        for(int i = 0; i < progresses.Length; i++)
        {
            // Relies on progresses and progressData having the same order and length, as Assign
            // builds them.
            progresses[i].LoadData(levelData.progressData[i]);
        }
    }

    [ContextMenu("Assign Data")]
    public ProgressSaver[] Assign()
    {
        progresses = levelParent.GetComponentsInChildren<ProgressSaver>();
        levelData.progressData = new ProgressSaver.ProgressData[progresses.Length];
        for(int i = 0; i < progresses.Length; i++)
        {
            // Stores references rather than copies, so later Clone calls on these entries also
            // update the savers' data.
            levelData.progressData[i] = progresses[i].data;
        }
        return progresses;
    }
}
