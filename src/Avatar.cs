/*
 * Serializable pairing of a string ID with a sprite, editable in the Unity inspector.
 */
using UnityEngine;

[System.Serializable]
public class Avatar 
{
    public string avatarID;
    public Sprite sprite;
}
