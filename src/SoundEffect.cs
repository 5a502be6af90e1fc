/*
 * Plays named sounds, each one a clip loaded from Resources under "Sounds/", either at once or
 * after a delay, through a single AudioSource that is added to the holder object on the first
 * play. Instance makes that holder on first access and keeps it across scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the game's sounds. The one instance is made on first use and kept across scenes.
/// </summary>
public class SoundEffect : MonoBehaviour {

    public const string Click = "Click";

    private static SoundEffect _instance;
    public static SoundEffect Instance {
        get {
            if (_instance == null) {
                GameObject go = new GameObject("SoundEffect");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<SoundEffect>();
            }
            return _instance;
        }
    }

    private Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();
    private AudioSource audioSource;

    public void Init() {
        sounds[Click] = Resources.Load<AudioClip>("Sounds/" + Click);
    }

    public void PlaySound(string sound, float delay) {
        StartCoroutine(DoPlaySound(sound, delay));
    }

    private IEnumerator DoPlaySound(string sound, float delay) {
        if (delay > 0) {
            yield return new WaitForSeconds(delay);
        }
        // The clip table fills lazily here, on the first play, so callers need not call Init
        // beforehand.
        if (!sounds.ContainsKey(sound)) {
            Init();
        }
        if (audioSource == null) {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        audioSource.PlayOneShot(sounds[sound]);
    }
}
