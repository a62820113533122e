/*
 * Plays named clips from the sounds array. One-shot sounds go to the target object's own
 * AudioSource. The looped engine track plays on musicSource, whose pitch callers can change and
 * whose playing state they can query.
 */
using UnityEngine;

/// <summary>
/// The game's sounds by name: one-shot sounds on objects and the looped engine track
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	public AudioClip[] sounds;
	public AudioSource musicSource;
	public AudioSource loopedSource;

	public void PlaySound(string soundName, GameObject target)
	{
		AudioSource source = target.GetComponent<AudioSource>();
		source.clip = FindClip(soundName);
		source.loop = false;
		source.Play();
	}

	public void PlayMusic(string soundName, float volume)
	{
		musicSource.clip = FindClip(soundName);
		musicSource.loop = true;
		musicSource.volume = volume;
		musicSource.Play();
	}

	public void StopMusic() { musicSource.Stop(); }

	public bool GetMusicState() { return musicSource.isPlaying; }

	public void UpdateMusicPitch(float pitch) { musicSource.pitch = pitch; }

	public void StopLoopedSound() { loopedSource.Stop(); }

	private AudioClip FindClip(string soundName)
	{
		// The clip's name must match exactly, and the first match wins. An unknown name gives
		// null, and that null is then set as the source's clip.
		return System.Array.Find(sounds, clip => clip.name == soundName);
	}
}
