/*
 * Serializable line of dialogue: multi-line text, an actor, an integer avatar ID, a Left/Right
 * avatar position and start/end strings.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class Speech
{
    [TextArea]
    public string text;

    public Actor actor;
    public int avatarID;

    public enum AvatarPosition
    {
        Left, Right
    }
    public AvatarPosition avatarPosition;
    public string onStartSpeech;
    public string onEndSpeech;
}
