/*
 * Plays one-shot sound effects through the AudioSource on its own GameObject, looking clips up by
 * name, and can fade that source out. Instance is set only in Awake, so it stays null until a
 * SoundManager in the scene has woken.
 */
using UnityEngine;
using System.Collections;

public class SoundManager : MonoBehaviour {
    private static SoundManager instance;
    public static SoundManager Instance
    {
        get
        {
            return instance;
        }
    }

    [SerializeField]
    AudioClip[] soundClips;

    [SerializeField]
    AudioClip[] bloodClips;
    Hashtable sounds;
    private AudioSource audio;

    private Hashtable characterSounds;

    void Awake()
    {
        instance = this;
        audio = GetComponent<AudioSource>();

        sounds = new Hashtable();

        // Clips are keyed by their asset name; Hashtable.Add throws if two clips share a name.
        foreach (AudioClip clip in soundClips)
        {
            if (clip != null)
                sounds.Add(clip.name, clip);
        }
    }

    public void PlaySound(string soundName, float vol = 1f)
    {
        audio.PlayOneShot((AudioClip)sounds[soundName], vol);
    }

    public void PlayBloodSound()
    {
        audio.PlayOneShot(bloodClips[Random.Range(0, bloodClips.Length)], 0.4f);
    }
	
	public void FadeOut() {
		StartCoroutine(fadeOutMusic());
	}
	
	IEnumerator fadeOutMusic() {
		// From full volume this steps down by 0.1 every 0.1 seconds, about a second in all, then
		// stops and restores volume 1 so the next playback starts at full level.
		while(audio.volume > 0.1f) {
			audio.volume -= 0.1f;
			yield return new WaitForSeconds(0.1f);
		}
		
		audio.Stop();
		audio.volume = 1;
	}

}
