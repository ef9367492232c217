/*
 * Unity asset that stores one SaveData value, created from the Game Data editor menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data Holder", menuName = "Game Data/Data Holder", order = 1)]
public class DataHolder : ScriptableObject
{
    public SaveData currentSaveData;
}
