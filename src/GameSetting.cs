/*
 * Serializable settings data holding one nested group of master, music and sound volume values.
 */
using UnityEngine;

[System.Serializable]
public class GameSetting
{
    public SoundSetting soundSetting;

    [System.Serializable]
    public class SoundSetting
    {
        public float masterVolume;

        public float musicVolume;

        public float soundVolume;
    }
}
