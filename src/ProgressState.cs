/*
 * Keeps an activated flag and a progress value. In Init it collects the ISkippable of each
 * savable, then calls SkipAll if the flag is already set. UpdateActive and UpdateProgress change
 * the data and then call SaveToFile.
 */
using UnityEngine;
using NaughtyAttributes;
using System;

public class ProgressState : MonoBehaviour
{
    public int id;
    public GameObject[] savables;
    ISkippable[] skippables;

    [Serializable]
    public struct ProgressData
    {
        public bool activated;
        public float progress;
    }
    public ProgressData data;

    public void Init()
    {
        skippables = new ISkippable[savables.Length];
        for(int i = 0; i < skippables.Length; i++)
        {
            // The entry is null when its savable has no ISkippable.
            skippables[i] = savables[i].GetComponent<ISkippable>();
        }
        CheckSkip();   
    }

    void CheckSkip()
    {
        if(data.activated)
        {
            SkipAll();
        }
    }

    void SkipAll()
    {
    }

    public void UpdateActive(bool active)
    {
        data.activated = active;
        SaveToFile();
    }

    public void UpdateProgress(float progress)
    {
        data.progress = progress;
        SaveToFile();
    }
    void SaveToFile()
    {
    }
}
