/*
 * Unity asset that stores one LevelData value, created from the Game Data editor menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Level Data", menuName = "Game Data/Level Data")]
public class LevelDataHolder : ScriptableObject
{
    public LevelData levelData;
}
