/*
 * Reads, writes, checks and deletes JSON save files, building each path by appending the file name
 * directly to Application.persistentDataPath.
 */
using UnityEngine;
using System.IO;

public static class SaveManager
{
    public static bool IsSaveFileExist(string filename)
    {
        string path = Application.persistentDataPath + filename;
        return File.Exists(path);
    }

    public static SaveData LoadGameData(string filename)
    {
        //save data
        SaveData saveData = new SaveData();

        //save file path
        string path = Application.persistentDataPath + filename;
        // A missing file yields a new default SaveData rather than null.
        if(File.Exists(path))
        {
            string fileJSON = File.ReadAllText(path); 
            saveData = JsonUtility.FromJson<SaveData>(fileJSON);
        }
        return saveData;
    }
    public static void SaveGameData(SaveData data)
    {
        string json = JsonUtility.ToJson(data);
        // Writes to the name stored in the data's own filename field, replacing any existing file.
        File.WriteAllText(Application.persistentDataPath + data.filename, json);
    }


    public static void DeleteGameData(string filename)
    {
        string path = Application.persistentDataPath + filename;
        if(File.Exists(path))
        {
            File.Delete(path);
        }
    }
}
