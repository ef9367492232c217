/*
 * Holds one saved progress entry for a spot in the level. When data is loaded, it passes that
 * entry to each ISkippable on its skip objects so they can jump to their saved state. The nested
 * ProgressData is the serialized entry itself: an ID, a bool and two numeric values that Reset
 * clears and Clone copies field by field.
 */
using UnityEngine;
using NaughtyAttributes;
using System;

public class ProgressSaver : MonoBehaviour
{
    [Serializable]
    public class ProgressData
    {
        public string dataID;
        public bool boolValue;
        public int intValue;
        public int floatValue;
        public bool GetBoolValue()
        {
            return boolValue;
        }
        public int GetIntValue()
        {
            return intValue;
        }
        public float GetFloatValue()
        {
            return floatValue;
        }
        public void Reset()
        {
            boolValue = false;
            intValue = 0;
            floatValue = 0;
        }
        public void Clone(ProgressData source)
        {
            dataID = source.dataID;
            boolValue = source.boolValue;
            intValue = source.intValue;
            floatValue = source.floatValue;
        }
    }
    public ProgressData data;
    public GameObject[] skipObjects;


    void Awake()
    {
    }

    public void LoadData(ProgressData newData)
    {
        // Keeps the given entry by reference, so later ChangeBoolData calls write into the level's
        // shared entry.
        data = newData;
        Skip();
    }

    public void SaveData()
    {
    }

    public void ChangeBoolData(bool boolData)
    {
        data.boolValue = boolData;
    }


    public void Skip()
    {
        for(int i = 0; i < skipObjects.Length; i++)
        {
            ISkippable skippable = skipObjects[i].GetComponent<ISkippable>();
            // Skip objects without an ISkippable are passed over.
            if(skippable != null)
	        {
		        skippable.SkipState(data);
	        }
        }
    }
    void OnDrawGizmos() 
    {
        Gizmos.DrawIcon(transform.position, "floppy.png");
    }
}
