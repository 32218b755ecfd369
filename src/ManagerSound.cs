/*
 * Plays one-shot sound effects and the dialog and battle music tracks. Effects go through one
 * shared source, chosen by a byte code from GameConfiguration and gated by GameOptions.flagSound.
 * Music uses one source per mode; a static activeMusic flag, shared by every instance, records the
 * current mode and decides which source is played, stopped or faded. Mode switches cross-fade with
 * two coroutines at once, one fading the old source out and one fading the new source in after a
 * delay, both ramping toward the level last set through SetVolumeMusic.
 */
using UnityEngine;
using System.Collections;

public class ManagerSound : MonoBehaviour {

	/// <summary>
	/// Direction of a FadeAudio ramp: In starts the source silent and raises it, Out lowers it and
	/// then stops it.
	/// </summary>
	public enum Fade {
		In,
		Out
	}

	/// <summary>
	/// Length of each ramp; the switch methods subtract their overlap from it to get the delay
	/// before the new track starts.
	/// </summary>
	private const float FADE_DURATION = 3.5f; // seconds
	
	public AudioSource audioMusicDialog;
	public AudioSource audioMusicBattle;
	public AudioSource audioSound;

	public AudioClip musicBattle1;
	public AudioClip musicBattle2;
	public AudioClip musicBattle3;

	public AudioClip musicDialog1;
	public AudioClip musicDialog2;
	
	public AudioClip soundSlash;
	public AudioClip soundSlash2;
	public AudioClip soundArrow;
	public AudioClip soundArrow2;
	public AudioClip soundThunder;
	public AudioClip soundFire;
	public AudioClip soundHeal;
	public AudioClip soundBoar;
	public AudioClip soundSpider;
	public AudioClip soundSkull;
	public AudioClip soundSpear;
	public AudioClip soundSpear2;
	public AudioClip soundSpear3;
	public AudioClip soundCashRegister;
	public AudioClip soundStaffMissile;
	public AudioClip soundBewitch;
	public AudioClip soundBtnClick;
	public AudioClip soundExplode;
	public AudioClip soundDeath;
	public AudioClip soundAnimalGrowl;
	public AudioClip soundTeleport;
	public AudioClip soundWarCry;
	public AudioClip soundMagicMissile;
	public AudioClip soundBodyHit;
	public AudioClip soundShield;
	public AudioClip soundMeditate;
	public AudioClip soundWolf;
	public AudioClip soundKnifeThrow;
	public AudioClip soundKnifeSlash1;
	public AudioClip soundKnifeSlash2;
	public AudioClip soundFireMissile;
	public AudioClip soundVanish;
	public AudioClip soundPoison;
	public AudioClip soundItemDrop;
	public AudioClip soundLevelUp;
	public AudioClip soundVampire;
	public AudioClip soundFailure;
	public AudioClip soundGiant;
	public AudioClip soundStarBurst;
	public AudioClip soundShield2;
	
	/// <summary>
	/// Fixed level passed to every one-shot; volumeMusic is replaced by SetVolumeMusic and also
	/// serves as the fade target.
	/// </summary>
	private float volumeSound = 0.9f;
	private float volumeMusic = 1.0f;
	
	/// <summary>
	/// Returns at once when sound is turned off; a code with no matching case plays nothing.
	/// </summary>
	public void PlaySound(byte type) {
		if(!GameOptions.flagSound){
			return;
		}
		switch(type) {
		case GameConfiguration.SOUND_SLASH:
			PlaySoundNormal(soundSlash,volumeSound);
			break;
		case GameConfiguration.SOUND_SLASH2:
			PlaySoundNormal(soundSlash2,volumeSound);
			break;
		case GameConfiguration.SOUND_ARROW:
			PlaySoundNormal(soundArrow,volumeSound);
			break;
		case GameConfiguration.SOUND_ARROW2:
			PlaySoundNormal(soundArrow2,volumeSound);
			break;
		case GameConfiguration.SOUND_THUNDER:
			PlaySoundNormal(soundThunder,volumeSound);
			break;
		case GameConfiguration.SOUND_FIRE:
			PlaySoundNormal(soundFire,volumeSound);
			break;
		case GameConfiguration.SOUND_HEAL:
			PlaySoundNormal(soundHeal,volumeSound);
			break;
		case GameConfiguration.SOUND_BOAR:
			PlaySoundNormal(soundBoar,volumeSound);
			break;
		case GameConfiguration.SOUND_SPIDER:
			PlaySoundNormal(soundSpider,volumeSound);
			break;
		case GameConfiguration.SOUND_SKULL:
			PlaySoundNormal(soundSkull,volumeSound);
			break;
		case GameConfiguration.SOUND_SPEAR:
			PlaySoundNormal(soundSpear,volumeSound);
			break;
		case GameConfiguration.SOUND_SPEAR2:
			PlaySoundNormal(soundSpear2,volumeSound);
			break;
		case GameConfiguration.SOUND_SPEAR3:
			PlaySoundNormal(soundSpear3,volumeSound);
			break;
		case GameConfiguration.SOUND_CASH_REGISTER:
			PlaySoundNormal(soundCashRegister,volumeSound);
			break;
		case GameConfiguration.SOUND_STAFF_MISSILE:
			PlaySoundNormal(soundStaffMissile,volumeSound);
			break;
		case GameConfiguration.SOUND_BEWITCH:
			PlaySoundNormal(soundBewitch,volumeSound);
			break;
		case GameConfiguration.SOUND_BTN_CLICK:
			PlaySoundNormal(soundBtnClick,volumeSound);
			break;
		case GameConfiguration.SOUND_EXPLODE:
			PlaySoundNormal(soundExplode,volumeSound);
			break;
		case GameConfiguration.SOUND_DEATH:
			PlaySoundNormal(soundDeath,volumeSound);
			break;
		case GameConfiguration.SOUND_ANIMAL_GROWL:
			PlaySoundNormal(soundAnimalGrowl,volumeSound);
			break;
		case GameConfiguration.SOUND_TELEPORT:
			PlaySoundNormal(soundTeleport,volumeSound);
			break;
		case GameConfiguration.SOUND_WAR_CRY:
			PlaySoundNormal(soundWarCry,volumeSound);
			break;
		case GameConfiguration.SOUND_MAGIC_MISSILE:
			PlaySoundNormal(soundMagicMissile,volumeSound);
			break;
		case GameConfiguration.SOUND_BODY_HIT:
			PlaySoundNormal(soundBodyHit,volumeSound);
			break;
		case GameConfiguration.SOUND_SHIELD:
			PlaySoundNormal(soundShield,volumeSound);
			break;
		case GameConfiguration.SOUND_MEDITATE:
			PlaySoundNormal(soundMeditate,volumeSound);
			break;
		case GameConfiguration.SOUND_WOLF:
			PlaySoundNormal(soundWolf,volumeSound);
			break;
		case GameConfiguration.SOUND_KNIFE_THROW:
			PlaySoundNormal(soundKnifeThrow,volumeSound);
			break;
		case GameConfiguration.SOUND_KNIFE_SLASH1:
			PlaySoundNormal(soundKnifeSlash1,volumeSound);
			break;
		case GameConfiguration.SOUND_KNIFE_SLASH2:
			PlaySoundNormal(soundKnifeSlash2,volumeSound);
			break;
		case GameConfiguration.SOUND_FIRE_MISSILE:
			PlaySoundNormal(soundFireMissile,volumeSound);
			break;
		case GameConfiguration.SOUND_VANISH:
			PlaySoundNormal(soundVanish,volumeSound);
			break;
		case GameConfiguration.SOUND_POISON:
			PlaySoundNormal(soundPoison,volumeSound);
			break;
		case GameConfiguration.SOUND_ITEM_DROP:
			PlaySoundNormal(soundItemDrop,volumeSound);
			break;
		case GameConfiguration.SOUND_LEVEL_UP:
			PlaySoundNormal(soundLevelUp,volumeSound);
			break;
		case GameConfiguration.SOUND_VAMPIRE:
			PlaySoundNormal(soundVampire,volumeSound);
			break;
		case GameConfiguration.SOUND_FAILURE:
			PlaySoundNormal(soundFailure,volumeSound);
			break;
		case GameConfiguration.SOUND_GIANT:
			PlaySoundNormal(soundGiant,volumeSound);
			break;
		case GameConfiguration.SOUND_STAR_BURST:
			PlaySoundNormal(soundStarBurst,volumeSound);
			break;
		case GameConfiguration.SOUND_SHIELD2:
			PlaySoundNormal(soundShield2,volumeSound);
			break;
		}
	}
	
	/// <summary>
	/// PlayOneShot lets several effects overlap on the one audioSound source without replacing its
	/// clip.
	/// </summary>
	private void PlaySoundNormal(AudioClip clip, float volumeSound) {
		audioSound.PlayOneShot(clip, volumeSound);
	}
	
	/// <summary>
	/// Mode codes for activeMusic, which starts in dialog mode; being static, the mode is shared by
	/// all instances.
	/// </summary>
	private static int MUSIC_DIALOG = 1;
	private static int MUSIC_BATTLE = 2;
	
	private static int activeMusic = MUSIC_DIALOG;

	/// <summary>
	/// Starts a random track for the current mode without fading; does nothing when music volume is
	/// 0, and any exception thrown inside is swallowed.
	/// </summary>
	public void PlayGameMusic() {
        if(GameOptions.musicVol == 0) {
            return;
        }
				
		try {
			if(activeMusic == MUSIC_BATTLE) { // battle music
				// The default branch takes 3 and any other value, so a clip is always assigned.
				int idx = Randomizer.getInt(1,3); // between 1..3
				switch(idx) {
				case 1: 
					audioMusicBattle.clip = musicBattle1;
					break;
				case 2:
					audioMusicBattle.clip = musicBattle2;
					break;
				default:
					audioMusicBattle.clip = musicBattle3;
					break;
				}
				audioMusicBattle.Play();
			} else if(activeMusic == MUSIC_DIALOG){
				// A result of 1 picks the first dialog clip, anything else the second.
				if(Randomizer.getInt(1,2) == 1) {
					audioMusicDialog.clip = musicDialog1;
				} else {
					audioMusicDialog.clip = musicDialog2;
				}
				audioMusicDialog.Play();
			}
		} catch(System.Exception) {
			//discard
		}
	}
	
	/// <summary>
	/// Takes a percentage, e.g. 80 becomes 0.8, and applies it at once to both music sources.
	/// </summary>
	public void SetVolumeMusic(int volume) {
		volumeMusic = volume / 100.0f;
		audioMusicBattle.volume = volumeMusic;
		audioMusicDialog.volume = volumeMusic;
	}
	
	/// <summary>
	/// Only sets the level and the mode flag; nothing starts playing here.
	/// </summary>
	public void SetActiveDialogMusic() {
			SetVolumeMusic(GameOptions.musicVol);
			activeMusic = MUSIC_DIALOG;
	}
	
	public void SetActiveBattleMusic() {
			SetVolumeMusic(GameOptions.musicVol);
			activeMusic = MUSIC_BATTLE;
	}
	
	/// <summary>
	/// Stops only the source of the current mode and leaves the mode flag as it is.
	/// </summary>
	public void StopGameMusic() {
		try {
		if(activeMusic == MUSIC_BATTLE) {
			audioMusicBattle.Stop();
		} else {
			audioMusicDialog.Stop();
		}
		} catch(System.Exception) {
			//discard
		}
	}
	
	public bool IsBattleMusicActive() {
		return activeMusic == MUSIC_BATTLE;
	}
	
	/// <summary>
	/// Returns with nothing changed when music is muted or battle mode is already current;
	/// otherwise picks a random battle clip and cross-fades from dialog.
	/// </summary>
	public void FadeToBattleMusic() {
        if(GameOptions.musicVol == 0) {
            return;
        }

		if(activeMusic == MUSIC_BATTLE) {
			return; // already there
		}
		
        int idx = Randomizer.getInt(1,3); // between 1..3
        switch(idx) {
        case 1: 
            audioMusicBattle.clip = musicBattle1;
            break;
        case 2:
            audioMusicBattle.clip = musicBattle2;
            break;
        default:
            audioMusicBattle.clip = musicBattle3;
            break;
        }
		
		// Dialog fades out at once while battle waits 3.5 - 1.05 = 2.45 s, so both tracks sound
		// together for the last 1.05 s of the dialog fade.
		const float WAIT_DIALOG = 0;
		const float WAIT_BATTLE = FADE_DURATION - 1.05f; // 1.05s for overlap
		FadeOut(audioMusicDialog, FADE_DURATION, WAIT_DIALOG);
		FadeIn(audioMusicBattle, FADE_DURATION, WAIT_BATTLE);
			
		// The mode switches immediately, before either coroutine has finished.
		activeMusic = MUSIC_BATTLE;
	}

	public void FadeToDialogMusic() {
        if(GameOptions.musicVol == 0) {
            return;
        }

		if(activeMusic == MUSIC_DIALOG) {
			return; // already there
		}
		
		// randomly select two types
		if(Randomizer.getInt(1,2) == 1) {
			audioMusicDialog.clip = musicDialog1;
		} else {
			audioMusicDialog.clip = musicDialog2;
		}
		
		
		
		// Battle fades out at once while dialog waits 3.5 - 1.75 = 1.75 s, overlapping the two by
		// 1.75 s.
		const float WAIT_DIALOG = FADE_DURATION - 1.75f;
		const float WAIT_BATTLE = 0;
        FadeOut(audioMusicBattle, FADE_DURATION, WAIT_BATTLE);
        FadeIn(audioMusicDialog, FADE_DURATION, WAIT_DIALOG);
			
		activeMusic = MUSIC_DIALOG;
	}

	/// <summary>
	/// Runs FadeAudio as a coroutine on this MonoBehaviour, so the call returns before the fade has
	/// begun.
	/// </summary>
	public void FadeOut(AudioSource audioSource, float fadeDuration, float waitDuration) {
        StartCoroutine(FadeAudio(Fade.Out, audioSource, fadeDuration, waitDuration));
    }

    public void FadeIn(AudioSource audioSource, float fadeDuration, float waitDuration) {
        StartCoroutine(FadeAudio(Fade.In, audioSource, fadeDuration, waitDuration));
    }

    IEnumerator FadeAudio(Fade fadeType, AudioSource audioSource, float fadeDuration, float waitDuration) {

        // Wait
        yield return new WaitForSeconds(waitDuration);

        // If we fade in we need to directly start to play the track and increase the volume over time
        if (fadeType == Fade.In) {
            audioSource.volume = 0f;
            audioSource.Play();
        }

        // Fade-out ramps from volumeMusic as read after the wait, not from the source's current
        // volume.
        float start = (fadeType == Fade.In) ? 0f : volumeMusic;
        float end = (fadeType == Fade.In) ? volumeMusic : 0f;
        float t = 0f;
        // t advances by deltaTime/fadeDuration per frame; with fadeDuration 3.5 and a 0.02 s frame
        // that is about 0.0057, so the ramp takes about 175 frames.
        float step = 1f / fadeDuration;

        // Fading
        while (t <= 1.0f) {
            t += step * Time.deltaTime;
            audioSource.volume = Mathf.Lerp(start, end, t);
            // Yielding hands control back until the next frame.
            yield return true;
        }

        // If we fade out, it makes sense to stop playing the track at the end
        if (fadeType == Fade.Out) {
            // Stopping leaves the faded-out source silent and no longer playing.
            audioSource.Stop();
        }
    }
	
	/// <summary>
	/// Linear blend plus a sine bump of up to 0.7: t=0 gives from, t=0.5 gives the midpoint plus
	/// 0.7, and t=1 gives to, up to the rounding of Sin(PI).
	/// </summary>
	private float MyLerpArc(float from, float to, float t) {
		return from * (1.0f-t) + to * t + Mathf.Sin(t * Mathf.PI) * 0.7f;
	}
}
