/*
 * Plays named background music on one AudioSource and effects on pooled sources, surviving scene
 * loads. Awake keeps only the first instance registered with ServiceLocator, then Init builds the
 * name lookups and the pool. currentBGM, isBGMPlaying and the transition handle tie PlayBGM,
 * StopBGM and the fade together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour {
	public AudioSource bgmSource;
	public GameObject sfxObject;
	public List<Sound> musics = new List<Sound>();
	public List<Sound> soundFX = new List<Sound>();
	private Dictionary<string, Sound> bgms = new Dictionary<string, Sound>();
	private Dictionary<string, Sound> sfxs = new Dictionary<string, Sound>();

	public static SoundManager Instance;
	public bool isBGMPlaying;
	public string currentBGM = "";

	private void Awake() {
		// If the locator already holds a SoundManager, this copy discards itself.
		if (ServiceLocator.Contains(typeof(SoundManager))) {
			Destroy(gameObject);
			return;
		}

		if (Instance != null && Instance != this) {
			ServiceLocator.Register<SoundManager>(Instance);
			Destroy(gameObject);
			return;
		}

		Instance = this;
		ServiceLocator.Register<SoundManager>(this);
		// DontDestroyOnLoad works only on root objects, so the manager is detached from its parent
		// first.
		transform.SetParent(null);
		DontDestroyOnLoad(gameObject);
		Init();
	}

	public void Init() {
		for (int i = 0; i < musics.Count; i++) {
			// Dictionary.Add throws on a repeated key, so every sound in a list needs a distinct
			// name.
			bgms.Add(musics[i].name, musics[i]);
		}

		for (int i = 0; i < soundFX.Count; i++) {
			sfxs.Add(soundFX[i].name, soundFX[i]);
		}

		sfxObject.CreatePool(5);
	}

	public void PlaySFX(string name, Vector2 position, float duration = 2) {
		Sound sound = sfxs[name];
		GameObject source = sfxObject.Spawn(position);
		AudioSource audio = source.GetComponent<AudioSource>();
		audio.clip = sound.GetAudioClip();
		audio.volume = sound.GetVolume();
		audio.pitch = sound.GetPitch();
		audio.Play();


		// The source goes back to the pool after duration seconds, whatever the clip's length.
		StartCoroutine(RecycleSound(source, duration));
	}

	IEnumerator RecycleSound(GameObject go, float duration) {
		yield return new WaitForSeconds(duration);
		go.Recycle();
	}

	public void PlayBGM(string name, bool loop = true) {
		// Asking for the track already set does nothing; otherwise a pending fade-out is cancelled
		// so it cannot later stop the new track.
		if (name.Equals(currentBGM)) { return; }
		if (transition != null) { StopCoroutine(transition); }

		isBGMPlaying = true;
		currentBGM = name;
		Sound sound = bgms[name];
		bgmSource.volume = sound.GetVolume();
		bgmSource.pitch = sound.GetPitch();

		bgmSource.clip = sound.GetAudioClip();
		bgmSource.loop = loop;
		bgmSource.Play();
	}


	public void StopBGM() {
		currentBGM = "";
		bgmSource.Stop();
		isBGMPlaying = false;
	}


	private IEnumerator transition;
	public void StopBGM(float fadeOutDuration = 0) {
		if (!isBGMPlaying) { return; }
		if (transition != null) { StopCoroutine(transition); }

		transition = DoStopBGM(fadeOutDuration);
		StartCoroutine(transition);
	}

	IEnumerator DoStopBGM(float fadeduration) {
		float currentTime = 0;
		float start = bgmSource.volume;

		while (currentTime < fadeduration) {
			currentTime += Time.deltaTime;
			// Example: with start 1 and fadeduration 2, after 0.5 s the volume is Lerp(1, 0, 0.25)
			// = 0.75; with duration 0 the loop is skipped and the stop is immediate.
			bgmSource.volume = Mathf.Lerp(start, 0, currentTime / fadeduration);
			yield return null;
		}

		currentBGM = "";
		bgmSource.Stop();
		isBGMPlaying = false;
	}
}
