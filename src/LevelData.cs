/*
 * Serializable record of one level's saved progress: a level ID plus progress entries that can be
 * cleared, found by entry ID, or deep-copied from another level.
 */
using System;
using System.Linq;

[Serializable]
public class LevelData
{
    public string levelID;
    public ProgressSaver.ProgressData[] progressData;

    
    public void Reset()
    {
        for(int i = 0; i < progressData.Length; i++)
        {
            progressData[i].boolValue = false;
            progressData[i].intValue = 0;
            progressData[i].floatValue = 0;
        }
    }

    
    public ProgressSaver.ProgressData GetProgressData(string progressID)
    {
        // Returns null when no entry has that ID, and the first match when IDs repeat.
        return progressData.Where(d => d.dataID.Equals(progressID)).FirstOrDefault();
    }

    
    public void CloneProgressData(LevelData source)
    {
        levelID = source.levelID;
        progressData = new ProgressSaver.ProgressData[source.progressData.Length];
        for (int i = 0; i < progressData.Length; i++)
        {
            // Creates fresh entries so that later edits to this copy leave the source's entries
            // untouched.
            progressData[i] = new ProgressSaver.ProgressData();
            progressData[i].Clone(source.progressData[i]);
        }
    }
}
