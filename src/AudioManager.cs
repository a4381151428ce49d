using UnityEngine;
using System.Collections;

public class AudioManager : MonoBehaviour {

	public enum SFX {
		PickUp,
		LevelUp,
		EnemyDies
	}

	public enum MUSIC {
		Main,
		Spinning
	}

	public static AudioManager instance;

	[Header("Sources")]
	public AudioSource musicAS;
	public AudioSource sfxAS;
	public AudioSource wheelAS;

	[Header("Music")]
	public AudioClip m_main;
	public AudioClip m_spinning;

	[Header("SFX")]
	public AudioClip s_pickUp;
	public AudioClip s_levelUp;
	public AudioClip s_enemyDies;
	public AudioClip s_coinDrop;
	public AudioClip s_tap1;
	public AudioClip s_tap2;
	public AudioClip s_tap3;
	public AudioClip s_tap4;

	[Header("Randomize")]
	public float lowPitchRange = 0.95f;
	public float highPitchRange = 1.05f;
	public int numCoinSounds = 3;

	private WaitForSeconds coinWait = new WaitForSeconds (0.1f);

	void Awake () {
		instance = this;
	}

	void Start () {
		PlayMusic (MUSIC.Main);
	}

	public void PlaySFX (SFX sfx) {
		switch (sfx) {
		case SFX.PickUp:
			sfxAS.PlayOneShot (s_pickUp);
			break;
		case SFX.LevelUp:
			sfxAS.PlayOneShot (s_levelUp);
			break;
		case SFX.EnemyDies:
			sfxAS.PlayOneShot (s_enemyDies);
			break;
		}
	}

	public void PlayMusic (MUSIC music) {
		musicAS.clip = music == MUSIC.Spinning ? m_spinning : m_main;
		musicAS.loop = true;
		musicAS.Play ();
	}

	/// <summary>
	/// Mutes (or unmutes) every sound effect source.
	/// </summary>
	public void MuteAllSounds (bool mute) {
		sfxAS.mute = mute;
		wheelAS.mute = mute;
	}

	public void MuteMusic (bool mute) {
		musicAS.mute = mute;
	}

	public void MuteSounds (AudioSource source, bool mute) {
		source.mute = mute;
	}

	/// <summary>
	/// Plays one of the clips, chosen at random, with a slightly random pitch.
	/// </summary>
	public void RandomizeSfx (params AudioClip[] clips) {
		sfxAS.pitch = Random.Range (lowPitchRange, highPitchRange);
		sfxAS.PlayOneShot (clips [Random.Range (0, clips.Length)]);
	}

	/// <summary>
	/// The clip of coins falling, a few times in a row.
	/// </summary>
	public IEnumerator RandomizeCoins (AudioClip clip) {
		for (int i = 0; i < numCoinSounds; i++) {
			RandomizeSfx (clip);
			yield return coinWait;
		}
	}
}
