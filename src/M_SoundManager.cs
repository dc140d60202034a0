/*
 * Holds every sound-effect AudioSource assigned in the Inspector and exposes them through a static
 * Instance, so other scripts play a sound with a call such as
 * M_SoundManager.Instance.intro.Play(). The first manager to wake claims the static reference.
 * When called with isBgm false, MuteControl sets the mute flag of all thirty sources together.
 */
using UnityEngine;

public class M_SoundManager : MonoBehaviour {
	/// <summary>
	/// Set by the first Awake and read through Instance; it stays null until a manager has woken.
	/// </summary>
	private static M_SoundManager instance = null;

	// 오디오 소스들 
	public AudioSource bossAppear;
	public AudioSource click;
	public AudioSource brickHit;
	public AudioSource buy;
	public AudioSource copy;
	public AudioSource die;
	public AudioSource end;
	public AudioSource equip;
	public AudioSource gainBall;
	public AudioSource gameOver;
	public AudioSource ghost;
	public AudioSource insertCoin;
	public AudioSource intro;
	public AudioSource kick;
	public AudioSource manayCoin;
	public AudioSource nextMap;
	public AudioSource oneCoin;
	public AudioSource revive;
	public AudioSource shotCircle;
	public AudioSource slowCircle;
	public AudioSource splash;
	public AudioSource upgrade;
	public AudioSource generalHit;
	public AudioSource inAndOut;
	public AudioSource changeCountReady;
	public AudioSource changeCountShot;
	public AudioSource changeAngleReady;
	public AudioSource changeAngleShot;
	public AudioSource spring;
	public AudioSource lastFirework;

	public static M_SoundManager Instance {
		get {
			return instance;
		}
		set {

		}
	}

	void Awake () {
		// Unity's overloaded equality treats a destroyed manager as null, so once the owning scene
		// unloads, a manager in the next scene can claim the slot. A later duplicate removes only
		// its own component and leaves its GameObject in place.
		if (instance == null) {
			instance = this;
		} else {
			DestroyImmediate (this);
		}
	}

	void Start () {

	}

	public void BGMPlayControl (bool isPlay) {
	}

	public void MuteControl (bool isBgm, bool isMute) {
		// Mute keeps a source playing silently instead of stopping it, so a clip started while
		// muted goes on and is heard once unmuted. All thirty fields must be assigned, since each
		// one is touched in both branches.
		if (isMute) {
			if (isBgm) {
			}
			if (!isBgm) {
				click.mute = true;
				brickHit.mute = true;
				buy.mute = true;
				copy.mute = true;
				die.mute = true;
				end.mute = true;
				equip.mute = true;
				gainBall.mute = true;
				gameOver.mute = true;
				ghost.mute = true;
				insertCoin.mute = true;
				intro.mute = true;
				kick.mute = true;
				manayCoin.mute = true;
				nextMap.mute = true;
				oneCoin.mute = true;
				revive.mute = true;
				shotCircle.mute = true;
				slowCircle.mute = true;
				splash.mute = true;
				upgrade.mute = true;
				generalHit.mute = true;
				inAndOut.mute = true;
				changeCountReady.mute = true;
				changeCountShot.mute = true;
				changeAngleReady.mute = true;
				changeAngleShot.mute = true;
				spring.mute = true;
				lastFirework.mute = true;
				bossAppear.mute = true;
			}
		} else if (!isMute) {
			if (isBgm) {
			}
			if (!isBgm) {
				click.mute = false;
				brickHit.mute = false;
				buy.mute = false;
				copy.mute = false;
				die.mute = false;
				end.mute = false;
				equip.mute = false;
				gainBall.mute = false;
				gameOver.mute = false;
				ghost.mute = false;
				insertCoin.mute = false;
				intro.mute = false;
				kick.mute = false;
				manayCoin.mute = false;
				nextMap.mute = false;
				oneCoin.mute = false;
				revive.mute = false;
				shotCircle.mute = false;
				slowCircle.mute = false;
				splash.mute = false;
				upgrade.mute = false;
				generalHit.mute = false;
				inAndOut.mute = false;
				changeCountReady.mute = false;
				changeCountShot.mute = false;
				changeAngleReady.mute = false;
				changeAngleShot.mute = false;
				spring.mute = false;
				lastFirework.mute = false;
				bossAppear.mute = false;
			}
		}
	}
}
