/*
 * Describes one named sound: its clips plus volume and pitch ranges, each read either fixed or
 * randomized according to its flag.
 */
using UnityEngine;

[System.Serializable]
public class Sound {
	public string name;
	public AudioClip[] audioClips;
	public Range volume;
	public Range pitch;
	public bool randomizeClips;
	public bool randomizeVolume;
	public bool randomizePitch;

	/// <summary>
	/// With randomizeClips set, id is ignored; the int Random.Range excludes Length, so the index
	/// stays in bounds.
	/// </summary>
	public AudioClip GetAudioClip(int id = 0) {
		if(randomizeClips) {
			return audioClips[Random.Range(0, audioClips.Length)];
		}
		return audioClips[id];
	} 

	public float GetVolume() {
		if(randomizeVolume) {
			return Random.Range(volume.min, volume.max);
		}
		return volume.min;
	}	
	
	public float GetPitch() {
		if(randomizePitch) {
			return Random.Range(pitch.min, pitch.max);
		}
		return pitch.min;
	}
}
