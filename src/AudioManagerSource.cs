/*
 * Wraps one AudioSource and runs its timed changes as coroutines: plain playback, queued playback
 * with fades, fade-outs and volume ramps. Each entry point first stops all running coroutines, so
 * a new request cancels any earlier fade or ramp on this source. The audible volume is the clip
 * volume multiplied by a separate factor that AdjustVolume sets.
 */
using UnityEngine;
using System.Collections;

public class AudioManagerSource : MonoBehaviour 
{
	public AudioSource audioSource;

	private bool _mute;
	private float lastVolume = 0;
	private float currentClipVolume;
	/// <summary>
	/// Factor applied on top of the clip volume. Pausing sets it to 0.3 or 0, and resuming sets it
	/// back to 1.
	/// </summary>
	private float currentVolume = 1;

	public bool IsPlaying
	{
		get {
			return audioSource.isPlaying;
		}
	}
	
	public void Mute(bool mute)
	{
		audioSource.mute = mute;
		_mute = mute;
	}
	
	public void PlayAudio(AudioClip clip, float volume, bool loop = false, float pitch = 1)
	{
		StopAllCoroutines();
		currentClipVolume = volume;
		audioSource.clip = clip;
		audioSource.time = 0;
		audioSource.loop = loop;
		audioSource.pitch = pitch;
		audioSource.volume = volume * currentVolume;
		audioSource.Play();
	}
	
	public void PlayAudioQueued(AudioClip clip, float volume, bool loop, float pitch, float fadeIn, float fadeOut, float prevFadeOut, float delay = 0)
	{
		currentClipVolume = volume;
		StopAllCoroutines();
		// The factor is applied here, once, so a later AdjustVolume call does not change the
		// target volume the queued fades work toward.
		StartCoroutine(DelayedQueueAudio(clip, volume * currentVolume, loop, pitch, fadeIn, fadeOut, prevFadeOut, delay));
	}
	
	public void StopAudio()
	{
		StopAllCoroutines();
		audioSource.Stop();
		audioSource.clip = null;
	}

	public void FadeAudio(float fade)
	{
		StopAllCoroutines();
		StartCoroutine("DelayedFadeAudio",fade);
	}
	
	IEnumerator DelayedFadeAudio(float fade)
	{
		if(fade > 0)
		{
			float vol = audioSource.volume;
			// Fades linearly from the starting volume to zero over fade seconds; for example, 0.6
			// over 2 s drops by 0.3 per second. While the source is muted the volume holds and the
			// loop just waits, so the fade resumes after unmuting.
			float volChange = -(audioSource.volume / fade);
			while(audioSource.isPlaying && vol > 0)
			{
				if(!_mute)
				{
					vol += volChange * Time.deltaTime;
					audioSource.volume = vol;
				}
				yield return 0;
			}
		}
		audioSource.Stop();
	}
	
	IEnumerator DelayedQueueAudio(AudioClip clip, float volume, bool loop, float pitch, float fadeIn, float fadeOut, float prevFadeOut, float delay)
	{
		if(delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		
		if(audioSource.isPlaying && prevFadeOut > 0)
		{
			float vol = audioSource.volume;
			float volChange = -(audioSource.volume / prevFadeOut);
			while(audioSource.isPlaying && vol > 0)
			{
				if(!_mute)
				{
					vol += volChange * Time.deltaTime;
					audioSource.volume = vol;
				}
				yield return 0;
			}
		}
		else if(audioSource.isPlaying)
		{
			audioSource.Stop();
		}
		
		if(clip != null)
		{
			audioSource.clip = clip;
			audioSource.loop = loop;
			audioSource.pitch = pitch;
			audioSource.time = 0;
			
			if(fadeIn > 0)
			{
				audioSource.volume = 0;
				float vol = audioSource.volume;
				float volChange = volume / fadeIn;
				audioSource.Play();
				while(vol < volume)
				{
					if(!_mute)
					{
						vol += volChange * Time.deltaTime;
						audioSource.volume = vol;
					}
					yield return 0;
				}
			}
			else
			{
				audioSource.volume = volume;
				audioSource.Play();
			}
			
			if(fadeOut > 0)
			{
				audioSource.volume = volume;
				float vol = audioSource.volume;
				float volChange = -volume / fadeOut;
				// Times the fade-out to end with the clip. A 10 s clip with fadeIn 1 and fadeOut 2
				// waits 7 s before fading.
				float waitTime = clip.length - fadeIn - fadeOut;
				yield return new WaitForSeconds(waitTime);
				while(vol > 0)
				{
					if(!_mute)
					{
						vol += volChange * Time.deltaTime;
						audioSource.volume = vol;
					}
					yield return 0;
				}
			}
		}
	}

	// Take volume between 0 and 1 (adjusts percentage of current volume)
	public void AdjustVolume(float v)
	{
		currentVolume = v;
		audioSource.volume = currentClipVolume * currentVolume;
	}

	public void ChangeVolume(float v, float fade)
	{
		StopAllCoroutines();
		StartCoroutine(DelayedChangeVolume(v, fade));
	}
	
	IEnumerator DelayedChangeVolume(float vol, float delay)
	{
		float timer = delay;
		// Ramps currentClipVolume linearly; for example, going from 0.2 to 0.8 over 2 s adds 0.3
		// per second. With a delay of zero the loop never runs, and the lines after it set the
		// target directly.
		float fade = (vol - currentClipVolume) / delay;
		
		while(timer > 0)
		{
			timer -= Time.deltaTime;
			currentClipVolume += fade * Time.deltaTime;
			audioSource.volume = currentClipVolume * currentVolume;
			yield return 0;
		}
		currentClipVolume = vol;
		audioSource.volume = vol * currentVolume;
	}
}
