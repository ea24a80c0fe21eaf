/*
 * Acts as a central audio hub holding AudioSource references that other scripts pass to playSound.
 * If a source is already playing, playSound reuses an idle pooled copy with the same clip or
 * creates one, so the same sound can overlap itself. Update drives several fades with unscaled
 * time: a menu-to-level and a level-to-menu crossfade, a main theme fade-out, and a factory loop
 * fade in or out. Callers start these fades through the public start/stop methods, which only set
 * progress values that Update then advances. playRatSound maps a situation string and a character
 * type to a random voice clip.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using System.Collections.Generic;

public class SoundControl : MonoBehaviour {
    public AudioSource dinoRoar;
    public AudioSource mainTheme;
    public AudioSource spikeDeath;
    public AudioSource sawDeath;
    public AudioSource teleport;
    public AudioSource acidDeath;
    public AudioSource woodHit1;
    public AudioSource woodHit2;
    public AudioSource pipeIn;
    public AudioSource pipeOut;
    public AudioSource surfaceHit1;
    public AudioSource surfaceHit2;
    public AudioSource surfaceHit3;
    public AudioSource button1;
    public AudioSource button2;
    public AudioSource button3;
    public AudioSource button4;
    public AudioSource arrowBoost;
    public AudioSource triggerDoor;
    public AudioSource smokeBoost;
    public AudioSource boosterClick;
    public AudioSource boom;
    public AudioSource crack;
    public AudioSource winScreenMusic;
    public AudioSource menuMusic;
    public AudioSource gameOverMusic;
    public AudioSource applause;
    public AudioSource stageTransition;
    public AudioSource factoryRun;
    public AudioSource factoryReady;
    public AudioSource woosh;
    public AudioSource winDustEarned;
    public AudioSource achClaim;
    public AudioSource collectCheeses;
    public AudioSource dustToMachine;
    public AudioSource levelUnlock;
    public AudioSource cheeseToHole;
    public AudioSource au1;
    public AudioSource au2;
    public AudioSource au3;
    public AudioSource au4;
    public AudioSource laugh;
    public AudioSource woah1;
    public AudioSource woah2;
    public AudioSource woah3;
    public AudioSource woho1;
    public AudioSource woho2;
    public AudioSource yeah1;
    public AudioSource yeah2;
    public AudioSource yeah3;
	public AudioSource yeah4;
    public AudioSource yes1;
    public AudioSource yes2;
    public AudioSource fatAlrite1;
    public AudioSource fatAlrite2;
    public AudioSource fatau1;
    public AudioSource fatau2;
    public AudioSource fatau3;
    public AudioSource fatau4;
    public AudioSource fatau5;
    public AudioSource fatwoah1;
    public AudioSource fatwoah2;
    public AudioSource fatwoah3;
    public AudioSource fatyeah1;
    public AudioSource fatyeah2;
    public AudioSource fatyeah3;
    public AudioSource fatugh;
    public AudioSource helcheer1;
    public AudioSource helcheer2;
    public AudioSource helau1;
    public AudioSource helau2;
    public AudioSource helau3;
    public AudioSource helau4;
    public AudioSource helau5;
    public AudioSource helau6;
    public AudioSource helwoah1;
    public AudioSource helwoah2;
    public AudioSource helwoah3;
    public AudioSource helwoah4;
    public AudioSource helwoah5;
    public AudioSource helyeah1;
    public AudioSource helyeah2;
    public AudioSource helyeah3;
    public AudioSource helyeah4;
    public AudioSource spaau1;
    public AudioSource spaau2;
    public AudioSource spagj;
    public AudioSource spalesdothis;
    public AudioSource spapainful;
    public AudioSource spawedidit;
    public AudioSource spayes;
    public AudioSource can;
    public AudioSource bucket;
    public AudioSource balloon;
    public AudioSource bone;
    public AudioSource nacho;
    public AudioSource bottle;
	public AudioSource star;
	public AudioSource fuse;
	public AudioSource fiestaBackground;
	public AudioSource bounce1;
	public AudioSource bounce2;
	public AudioSource lidWin;
	public AudioSource lidLevels;
    public AudioSource bombRat;
	/// <summary>
	/// Volume of the main theme during fade-out; any value at or below zero means no fade is
	/// running.
	/// </summary>
	private float mainFade;

	/// <summary>
	/// Pool of extra sources created by createMultiple, matched to requests by clip.
	/// </summary>
	public List<AudioSource> multiples;
	/// <summary>
	/// Sign encodes state: -2 idle, -1 up to 0 fading out (volume is the negated value), 0 up to 1
	/// fading in.
	/// </summary>
	public float factoryFade = 0f;
	/// <summary>
	/// Crossfade progress from 0 to 1; a value of 1 means idle, and only the range 0 up to 1 is
	/// advanced.
	/// </summary>
	public float fadeIntoMenu = 1;
	public float fadeIntoLevel = 1;
	/// <summary>
	/// Seconds since the last booster voice line, advanced in Update and used to throttle
	/// playRatSound.
	/// </summary>
	private float lastRatSound;

	private bool started;

	private void Start(){
		// The guard turns any call after the first into a no-op, so the fade states are not reset
		// a second time.
		if(started){ return;}
		started = true;

		if(Application.isEditor){
			// In the editor the global listener volume is cut to a tenth.
			AudioListener.volume = 0.1f;
		}

		mainFade = -1;
		factoryFade = -2;
		fadeIntoLevel = 1;
		fadeIntoMenu = 1;
		multiples = new List<AudioSource> ();
	}

	//transition between the fading
	//fading music in because of a different scene
	private void Update(){
		//when the battle starts in the level, cross fade in
		if (fadeIntoLevel >= 0 && fadeIntoLevel < 1) {
			// At 0.98 per second a full crossfade takes about 1.02 seconds.
			fadeIntoLevel += Time.unscaledDeltaTime * 0.98f;
			if (fadeIntoLevel > 1) {
				fadeIntoLevel = 1;
			}
			if (menuMusic.isPlaying) {
				if (fadeIntoLevel < 0.5f) {
					// First half of the progress fades menu music out; for example progress 0.3
					// gives volume 0.4.
					menuMusic.volume = 1 - fadeIntoLevel * 2;
				} else {
					menuMusic.volume = 0;
					menuMusic.Stop ();
				}
			}
			// The main theme rises only in the second half, so at progress 0.75 its volume is 0.5.
			if (mainTheme.isPlaying && fadeIntoLevel > 0.5f) {
				mainTheme.volume = (fadeIntoLevel - 0.5f) * 2;
			}
		}

		//level lost, fading into the menu
		if (fadeIntoMenu >= 0 && fadeIntoMenu < 1) {
			fadeIntoMenu += Time.unscaledDeltaTime * 0.98f;
			if (fadeIntoMenu > 1) {
				fadeIntoMenu = 1;
			}
			// Mirror of the level crossfade: the main theme falls in the first half and the menu
			// music rises in the second.
			if (mainTheme.isPlaying) {
				if (fadeIntoMenu < 0.5f) {
					mainTheme.volume = 1 - fadeIntoMenu * 2;
				} else {
					mainTheme.volume = 0;
					mainTheme.Stop ();
				}
			}

			//can play two sounds at the same time for a moment.
			if (menuMusic.isPlaying && fadeIntoMenu > 0.5f) {
				menuMusic.volume = (fadeIntoMenu - 0.5f) * 2;
			}
		}

        // The volume is applied before the decrement, so the first frame plays at 0.99.
        if (mainFade > 0)
        {
			mainTheme.volume = mainFade;
            // At 0.45 per second the fade from 0.99 lasts about 2.2 seconds; afterwards the volume
            // is restored to 1 so the next Play starts at full level.
            mainFade -= Time.unscaledDeltaTime * 0.45f;
            if (mainFade < 0)
            {
                mainFade = -1;
				mainTheme.volume = 1;
                mainTheme.Stop();
            }
        }

		// Fade-out runs from -1 toward 0 at 1.6 per second, so about 0.63 seconds; volume -0.5
		// becomes 0.5.
		if (factoryFade >= -1 && factoryFade < 0) {
            factoryFade += Time.unscaledDeltaTime * 1.6f;
            factoryRun.volume = factoryFade * -1;
            if (factoryFade > 0)
            {
                factoryRun.Stop();
				// Reset to idle so the fade-in branch below does not pick up the value in the same
				// frame.
				factoryFade = -2;
            }
        }
        
        // The fade-in leaves the volume at its last value, just under 1, and returns to idle while
        // the loop keeps playing.
        if (factoryFade >= 0 && factoryFade < 1)
        {
            factoryFade += Time.unscaledDeltaTime * 1.6f;
            factoryRun.volume = factoryFade;
            if (factoryFade > 1)
            {
                factoryFade = -2;
            }
		}
		// Advanced every frame, so after a booster line it takes 0.88 seconds before playRatSound
		// allows another.
		lastRatSound += Time.unscaledDeltaTime;
    }

	//start fading music into battle theme
	public void startToLevelFade(){
		// Moves the level crossfade into its active range; the main theme starts silent and Update
		// raises it.
		fadeIntoLevel = 0;
		mainTheme.volume = 0;
		mainTheme.Play ();
	}

	public void startToMenuFade(){
		fadeIntoMenu = 0;
		menuMusic.volume = 0;
		menuMusic.Play ();
	}

	public void playButtonSound(){
		// Integer Range excludes its maximum, so pick is 1 to 4, one per button clip.
		int pick = Random.Range (1, 5);
		if (pick == 1) {
			playSound (button1);
		}
		if (pick == 2) {
			playSound (button2);
		}
		if (pick == 3) {
			playSound (button3);
		}
		if (pick == 4) {
			playSound (button4);
		}
	}

	public void fadeOutMainTheme(){
		// A positive value starts the countdown handled in Update.
		mainFade = 0.99f;
	}

	/// <summary>
	/// Starts the main theme only if it is not already playing, so it never restarts from the
	/// beginning; the menu music stops at once with no fade.
	/// </summary>
	public void startMainTheme(){
		if (!mainTheme.isPlaying) {
			mainTheme.Play ();
		}
		menuMusic.Stop ();
	}

	public void startMenuTheme(){
		if (!menuMusic.isPlaying) {
			menuMusic.Play ();
		}
		mainTheme.Stop ();
	}

	public void stopMainTheme(){
		mainTheme.Stop ();
	}

	public void startDustDiling(){
		winDustEarned.Play ();
	}

	public void stopDustDiling(){
		winDustEarned.Stop ();
	}

	/// <summary>
	/// Starting at 0 puts factoryFade in the fade-in range, so Update raises the volume from
	/// silence.
	/// </summary>
	public void startFactory(){
		factoryFade = 0;
		factoryRun.volume = 0;
		factoryRun.Play ();
	}

	public void stopFactory(){
		// -1 enters the fade-out range, starting from full volume.
		factoryFade = -1;
	}

	private void copyAudio(AudioSource original, AudioSource destination){
		// Only the clip and mixer group are carried over; other settings on the copy keep the
		// defaults of a new AudioSource.
		destination.clip = original.clip;
		destination.outputAudioMixerGroup = original.outputAudioMixerGroup;
		destination.playOnAwake = false;
		destination.loop = false;
	}

	private void createMultiple(AudioSource target, bool play = false){
		// The copy lives on a new child object of this controller and is added to multiples for
		// later reuse.
		GameObject holder = new GameObject ();
		holder.transform.SetParent (transform);
		copyAudio (target, holder.AddComponent<AudioSource> ());
		multiples.Add (holder.GetComponent<AudioSource> ());
		if (play) {
			holder.GetComponent<AudioSource> ().Play ();
		}
	}

	private bool playAvailable(AudioSource target){
		foreach (AudioSource source in multiples) {
			// Matching by clip means any pooled copy of the same clip qualifies, whichever source
			// field it was first made from.
			if (source.clip == target.clip && !source.isPlaying) {
				source.Play ();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Stops the target and every pooled copy sharing its clip.
	/// </summary>
	public void stopAll(AudioSource target){
		foreach (AudioSource source in multiples) {
			if (source.clip == target.clip) {
				source.Stop ();
			}
		}
		target.Stop ();
	}

	public void playSound(AudioSource target){
		// An idle source is played directly; a busy one falls back to an idle pooled copy, and a
		// new copy is made only when every existing copy is busy.
		if (target.isPlaying) {
			if (!playAvailable (target)) {
				createMultiple (target, true);
			}
		} else {
			target.Play ();
		}
	}

	/// <summary>
	/// type picks the voice set (0 to 4); for type 3 only the spawn situation has a sound here.
	/// </summary>
	public void playRatSound(string situation, int type){
		if (situation == "spawn") {
			if (type == 0) {
				int pick = Random.Range (0, 4);
				if (pick == 0) {
					playSound (woho1);
				}
				if (pick == 1) {
					playSound (laugh);
				}
				if (pick == 2) {
					playSound (woho2);
				}
			}
			if (type == 1) {
				int pick = Random.Range (0, 4);
				if (pick == 0) {
					playSound (fatyeah1);
				}
				if (pick == 1) {
					playSound (fatyeah2);
				}
				if (pick == 2) {
					playSound (fatyeah3);
				}
			}
			if (type == 2) {
				playSound (helwoah5);
			}
			if (type == 3) {
				playSound (bombRat);
			}
			if (type == 4) {
				playSound (spalesdothis);
			}
		}

		if (situation == "goal") {
			if (type == 0) {
				int pick = Random.Range (1, 7);
				if (pick == 1) {
					playSound (yes1);
				}
				if (pick == 2) {
					playSound (yes2);
				}
				if (pick == 3) {
					playSound (yeah1);
				}
				if (pick == 4) {
					playSound (yeah2);
				}
				if (pick == 5) {
					playSound (yeah3);
				}
				if (pick == 6) {
					playSound (yeah4);
				}
			}
			if (type == 1) {
				int pick = Random.Range (1, 3);
				if (pick == 1) {
					playSound (fatAlrite1);
				}
				if (pick == 2) {
					playSound (fatAlrite2);
				}
			}
			if (type == 2) {
				int pick = Random.Range (1, 3);
				if (pick == 1) {
					playSound (helcheer1);
				}
				if (pick == 2) {
					playSound (helcheer2);
				}
			}
			if (type == 4) {
				int pick = Random.Range (1, 3);
				if (pick == 1) {
					playSound (spagj);
				}
				if (pick == 2) {
					playSound (spawedidit);
				}
			}
		}

		if (situation == "wall") {
			if (type == 0) {
				int pick = Random.Range (1, 5);
				if (pick == 1) {
					playSound (au1);
				}
				if (pick == 2) {
					playSound (au2);
				}
				if (pick == 3) {
					playSound (au3);
				}
				if (pick == 4) {
					playSound (au4);
				}
			}
			if (type == 1) {
				int pick = Random.Range (1, 7);
				if (pick == 1) {
					playSound (fatau1);
				}
				if (pick == 2) {
					playSound (fatau2);
				}
				if (pick == 3) {
					playSound (fatau3);
				}
				if (pick == 4) {
					playSound (fatau4);
				}
				if (pick == 5) {
					playSound (fatau5);
				}
				if (pick == 6) {
					playSound (fatugh);
				}
			}
			if (type == 2) {
				int pick = Random.Range (1, 7);
				if (pick == 1) {
					playSound (helau1);
				}
				if (pick == 2) {
					playSound (helau2);
				}
				if (pick == 3) {
					playSound (helau3);
				}
				if (pick == 4) {
					playSound (helau4);
				}
				if (pick == 5) {
					playSound (helau5);
				}
				if (pick == 6) {
					playSound (helau6);
				}
			}
			if (type == 4) {
				int pick = Random.Range (1, 3);
				if (pick == 1) {
					playSound (spaau1);
				}
				if (pick == 2) {
					playSound (spaau2);
				}
				// On top of the pain line, a further quarter of wall hits also play spapainful.
				if (Random.Range (0f, 1f) < 0.25f) {
					playSound (spapainful);
				}
			}
		}

		// The throttle check comes first and resets the timer even for a type with no clip, such
		// as 3.
		if (situation == "booster" && lastRatSound > 0.88f) {
			lastRatSound = 0;
			if (type == 0) {
				int pick = Random.Range (1, 4);
				if (pick == 1) {
					playSound (woah1);
				}
				if (pick == 2) {
					playSound (woah2);
				}
				if (pick == 3) {
					playSound (woah3);
				}
			}
			if (type == 1) {
				int pick = Random.Range (1, 4);
				if (pick == 1) {
					playSound (fatwoah1);
				}
				if (pick == 2) {
					playSound (fatwoah2);
				}
				if (pick == 3) {
					playSound (fatwoah3);
				}
			}
			if (type == 2) {
				int pick = Random.Range (1, 5);
				if (pick == 1) {
					playSound (helwoah1);
				}
				if (pick == 2) {
					playSound (helwoah2);
				}
				if (pick == 3) {
					playSound (helwoah3);
				}
				if (pick == 4) {
					playSound (helwoah4);
				}
			}
			if (type == 4) {
				playSound (spayes);
			}
		}
	}
}
