using UnityEngine;

// The game's music and sounds, in the scene.
public class SoundManager : MonoBehaviour
{
	public static SoundManager instance;

	// 0 sound on, 1 off.
	public int soundStatus = 0;
	// 0 no music, 1 the begin music through runs, 2 the game music in each run.
	public int soundMusicType = 1;

	public AudioSource musicSource;
	public AudioSource soundSource;

	public AudioClip beginMusic;
	public AudioClip gameMusic;
	public AudioClip tapAudio;
	public AudioClip breakAudio;
	public AudioClip scoreAudio;
	public AudioClip gameOver;
	public AudioClip gameOverSuccess;

	void Awake()
	{
		instance = this;
	}

	// mStopMusic stops the music first; mOwnSource plays the clip alone on the sound source instead
	// of over the other sounds.
	public void PlaySound(AudioClip mClip, bool mStopMusic = false, bool mOwnSource = false, float mVolume = 1f)
	{
		if (this.soundStatus != 0 || mClip == null)
		{
			return;
		}
		if (mStopMusic)
		{
			this.musicSource.Stop();
		}
		if (mOwnSource)
		{
			this.soundSource.clip = mClip;
			this.soundSource.Play();
		}
		else
		{
			this.soundSource.PlayOneShot(mClip, mVolume);
		}
	}

	public void PlayMusic(AudioClip mClip, bool mLoop)
	{
		if (this.soundStatus != 0)
		{
			return;
		}
		this.musicSource.clip = mClip;
		this.musicSource.loop = mLoop;
		this.musicSource.Play();
	}

	public void Stop()
	{
		this.musicSource.Stop();
	}

	public void PauseMusic()
	{
		this.musicSource.Pause();
	}

	public void ResumeMusic()
	{
		this.musicSource.UnPause();
	}

	public bool IsMusicOn()
	{
		return this.musicSource.isPlaying;
	}
}
