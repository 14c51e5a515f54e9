/*
 * Plays sound effects and background music, created once from the SoundCtrl prefab in Resources
 * and kept alive across scene loads. Each effect method plays its clip as a one-shot on the shared
 * effectAudioSource, so effects overlap instead of cutting each other off. Music uses the separate
 * bgm source, which can be stopped or given another clip. The mute state is read from PlayerPrefs
 * when the object wakes and applied to both sources.
 */
using UnityEngine;


public class SoundCtrl : MonoBehaviour {

	 public AudioSource       effectAudioSource;

	 public AudioSource       bgm;

	//control
	public  AudioClip  click ;
		public  AudioClip  wrong 	;
		public  AudioClip  right  ;

		public  AudioClip  die ;
		public  AudioClip  win ;
		public  AudioClip  lose ;


	public  AudioClip shot ;
	public  AudioClip exp;

	public  AudioClip pingpong;
	public  AudioClip enemyDie;
	public  AudioClip enemyHurt;
	public  AudioClip enemyHurt2;
	public  AudioClip tap;

	public AudioClip squish;
	public AudioClip crash;

	public AudioClip respawn;

	public AudioClip[] tick;

	public AudioClip birdDie;
	public AudioClip birdHit;
	public AudioClip birdShoot;
	public AudioClip spaceHit;

	public AudioClip bqAdd;

	public  AudioClip[] bgmClip ;
	public AudioClip bgmClipMenu;

	public static SoundCtrl instance;
	/// <summary>
	/// Call this before using instance; later calls do nothing. Awake runs inside Instantiate,
	/// before instance is assigned, so Awake cannot rely on instance.
	/// </summary>
	public static void Init() {
		
		if (instance == null) {
			instance = Instantiate(Resources.Load<GameObject>("SoundCtrl")).GetComponent<SoundCtrl>();
		}
	}
	
	//initial setup

	void Awake() {
		// Any stored Mute value above 0 mutes, and with no stored key the default 0 leaves sound
		// on. The preference is only read here; Mute itself does not write it.
		Mute( PlayerPrefs.GetInt("Mute", 0) > 0 );
		DontDestroyOnLoad(gameObject);
	}

	
	//##############################Set sfx Behavior

	public void PlayButtonClick()	{
		// Click volume drops from 0.5 to 0.05 while Config.inGame is true.
		effectAudioSource.PlayOneShot(click, Config.inGame ? 0.05f : 0.5f);
	}

	public void PlayWrong()  {
		effectAudioSource.PlayOneShot(wrong);
	}
	
	public void PlayRight()  {
		effectAudioSource.PlayOneShot(right);
	}

	public void PlayDie()  {
		effectAudioSource.PlayOneShot(die);
	}

	public void PlayWin()  {
		effectAudioSource.PlayOneShot(win, 0.8f);
	}
	public void PlayBQAdd()  {
		effectAudioSource.PlayOneShot(bqAdd, 0.8f);
	}
	public void PlayLose()  {
		effectAudioSource.PlayOneShot(lose, 0.8f);
	}
	public void PlayRespawn()  {
		effectAudioSource.PlayOneShot(respawn, 0.8f);
	}

	public void PlayShot()  {
		effectAudioSource.PlayOneShot(shot);
	}
	public void PlayExp()  {
		effectAudioSource.PlayOneShot(exp, 0.7f);

	}

	public void PlayHit()  {
		effectAudioSource.PlayOneShot(spaceHit, 1.0f);
	}

	public void PlayPingpong() {
		effectAudioSource.PlayOneShot(pingpong);
    }

	public void PlayEnemyDie() {
		effectAudioSource.PlayOneShot(enemyDie, 0.75f);
    }

	public void PlayEnemyHurt() {
		// Random.Range with int bounds excludes the upper bound, so this returns 0 or 1. Each hurt
		// clip is therefore picked about half the time.
		effectAudioSource.PlayOneShot(UnityEngine.Random.Range(0, 2) == 0 ?  enemyHurt : enemyHurt2, 0.75f);
	}

	public void PlayTap() {
		effectAudioSource.PlayOneShot(tap, 0.6f);
    }

	public void PlaySquish() {
		effectAudioSource.PlayOneShot(squish);
	}

	public void PlayCrash() {
		// A volume scale of 3 is three times the default one-shot scale of 1.
		effectAudioSource.PlayOneShot(crash, 3);
	}

	/// <summary>
	/// i indexes the tick array directly and must lie in 0..tick.Length-1.
	/// </summary>
	public void PlayTick(int i) {
		effectAudioSource.PlayOneShot(tick[i], 0.2f);
	}

	public void PlayBirdDie() {
		effectAudioSource.PlayOneShot(birdDie, 0.5f);
	}

	public void PlayBirdHit() {
		effectAudioSource.PlayOneShot(birdHit, 0.5f);
	}

	public void PlayBirdShoot() {
		effectAudioSource.PlayOneShot(birdShoot, 0.5f);
	}

	public void Mute(bool isOn)	{
		effectAudioSource.mute = isOn;
		bgm.mute = isOn;
	}

	public void PlayBGM() {
		// Picks any clip with equal odds, so bgmClip needs at least one entry. Pitch is reset to 1
		// because PlayBGM_Menu raises it to 1.4 on the same source.
		int i = UnityEngine.Random.Range(0, bgmClip.Length);

		bgm.clip = bgmClip[i];
		bgm.pitch = 1f;
		bgm.Play();
	}

	public void PlayBGM_Menu() {
		bgm.clip = bgmClipMenu;
		bgm.pitch = 1.4f;
		bgm.Play();
	}

	public void StopBGM() {
		bgm.Stop();
	}
}
