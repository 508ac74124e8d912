/*
 * Runs one character placed in the world: it shows one motion child at a time ("Taiki", "Oyatsu"
 * or a numbered MofuMofu child), drives that child's Animator speed, reacts to clicks and to
 * screen press, drag and release calls, and removes the character once its stay time runs out.
 * OnChangeMotion is the single way to switch motions; it stops the previous ChangeMotion coroutine
 * so only one runs, and ChangeMotion hides every motion before enabling the chosen one and caching
 * its Animator in MotionAnimator. Most other methods act on whatever MotionAnimator holds.
 * MofumofuTime also serves as a flag: -1 means no petting session, and 0 or more is the
 * accumulated petting time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class WorldOsiri : MonoBehaviour {

	public Sprite FaceImage;
	public string OsiriName;
	public float BaseStayTime;

	/// <summary>
	/// Remaining stay, counted in scaled minutes; Awake fills it from BaseStayTime and FixedUpdate
	/// counts it down.
	/// </summary>
	public float RestStayTime;
	/// <summary>
	/// Wall-clock time of the last countdown step, so each step subtracts only the time since then.
	/// </summary>
	private System.DateTime PreTime;
	
	/// <summary>
	/// The parent's starting local position; MofuMofu motions move the parent to zero, and every
	/// other motion restores this.
	/// </summary>
	private Vector3 OrgPosition;
	/// <summary>
	/// The running ChangeMotion coroutine, kept so a new switch can stop it before it returns to
	/// "Taiki".
	/// </summary>
	private IEnumerator PreMotion;

	private Animator MotionAnimator;
	
	private Vector3 MouseDownPosition;
	/// <summary>
	/// -1 outside a petting session; OnStartMofuMofu and the Mofumofu clicks set it to 0, and
	/// OnEndMofuMofu sets it back to -1.
	/// </summary>
	private float MofumofuTime = -1;
	/// <summary>
	/// Time of the last press or the last accumulation; the next accumulation adds only the time
	/// since then.
	/// </summary>
	private float MofumofuStartTime;
	/// <summary>
	/// Particle index passed to World.ShowParticle, cycling 0, 1, 2.
	/// </summary>
	private int MofumofuEmoticon;

	public void Awake() {
		OrgPosition = transform.parent.localPosition;
		transform.Find("PositionMarker").gameObject.SetActive(false);
        foreach (SpriteRenderer renderer in gameObject.GetComponentsInChildren<SpriteRenderer>(true)) {
            // A deeper z draws lower: with z = 3, a renderer at order 10 moves to 7. The int cast
            // drops any fraction.
            renderer.sortingOrder -= (int)OrgPosition.z;
        }
        foreach (MofuMofuParameter parameter in gameObject.GetComponentsInChildren<MofuMofuParameter>(true)) {
			// ChangeMotion finds motions by these names, for example Level 2 with StartAnimation
			// becomes "StartMofuMofu2". SetMofuMofuAnimation reads the level back from the last
			// character, so a level must be one digit.
			parameter.name = "MofuMofu" + parameter.Level;
			if (parameter.StartAnimation) {
				parameter.name = "Start" + parameter.name;
			}
        }

		// Naming the instance drops Unity's "(Clone)" suffix.
		Instantiate(Resources.Load<GameObject>("FukidasiSet"), transform).name = "FukidasiSet";

		// OnClick compares clicked names with this name, and OnStartMofuMofu strips it from the
		// names it receives.
		gameObject.name = OsiriName;
		RestStayTime = BaseStayTime;
		PreTime = System.DateTime.Now;

		gameObject.AddComponent<OnClickHandler>();
	}

	public void OnEnable() {
		OnChangeMotion("Taiki");
		// A started coroutine runs up to its first yield at once, so ChangeMotion has already set
		// MotionAnimator to "Taiki" by this point.
		foreach (SpriteRenderer renderer in MotionAnimator.GetComponentsInChildren<SpriteRenderer>(true)) {
			StartCoroutine(AppUtil.FadeIn(renderer, 0.5f));
		}
	}

	public void OnChangeMotion(string motionName) {
		// Without this, an earlier "Oyatsu" wait could switch back to "Taiki" over a newer motion.
		if (PreMotion != null) {
			StopCoroutine(PreMotion);
		}
		PreMotion = ChangeMotion(motionName);
		StartCoroutine(PreMotion);
	}

	public IEnumerator ChangeMotion(string motionName) {
		SetActive(false);
		if (transform.Find(motionName) == null) {
			// A missing start motion falls back to the plain one, e.g. "StartMofuMofu2" becomes
			// "MofuMofu2"; if neither exists, every motion stays hidden.
			motionName = motionName.Replace("StartMofuMofu", "MofuMofu");
			if (transform.Find(motionName) == null) {
				yield break;
			}
		}
		transform.Find(motionName).gameObject.SetActive(true);
		MotionAnimator = transform.Find(motionName).GetComponent<Animator>();
		// Prefabを割り当てられていない場合はNullのまま
		if (MotionAnimator.runtimeAnimatorController == null) {
			// Leaves MotionAnimator pointing at a motion without a controller.
			yield break;
		}

		// 位置をもとに戻す（逆スタートの場合に変更する可能性がある）
		transform.parent.localPosition = OrgPosition;
		switch (motionName) {
			case "Taiki":
				PlayMotion(true);
				yield break;
			case "Oyatsu":
				PlayMotion(true);
				// Plays once, waits one clip length, then returns to "Taiki".
				AnimationClip oyatsuClip = MotionAnimator.GetCurrentAnimatorClipInfo(0)[0].clip;
				yield return AppUtil.Wait(oyatsuClip.length);
				OnChangeMotion("Taiki");
				break;
			case "StartMofuMofu1":
			case "StartMofuMofu2":
			case "StartMofuMofu3":
				// 逆スタート用のため常に最初から再生する
				transform.parent.localPosition = Vector3.zero;
				PlayMotion(true);
				break;
			case "MofuMofu1":
			case "MofuMofu2":
			case "MofuMofu3":
				// 逆スタート用のため常に最初から再生する
				transform.parent.localPosition = Vector3.zero;
				// A plain MofuMofu motion starts paused; a drag starts it through
				// SetMofuMofuAnimation.
				PlayMotion(false);
				break;
		}

		PreMotion = null;
	}

	public void SetShadowColor(Color shadowColor) {
		transform.Find("Oyatsu/Shadow").GetComponent<SpriteRenderer>().color = shadowColor;
		transform.Find("Taiki/Shadow").GetComponent<SpriteRenderer>().color = shadowColor;
	}

	public void OnStartMofuMofu(string name) {
		MofumofuTime = 0;
		MofumofuEmoticon = 0;
		if (name.Contains(gameObject.name)) {
			// もふもふモードで上にタッチ系
			OnChangeMotion("StartMofuMofu" + name.Replace(gameObject.name, string.Empty));
		} else {
			// Shows a motion only if a child named "NONE" exists; otherwise ChangeMotion leaves
			// all motions hidden while another character is petted.
			OnChangeMotion("NONE");
		}
	}

	public void OnEndMofuMofu() {
		OnChangeMotion("Taiki");

		// Ends the session, so OnMouseUpScreen stops accumulating time and GoAway may proceed.
		MofumofuTime = -1;

		// At maximum level it logs an event, shows the level-max dialog and advances the status.
		if (App.OsiriStatus.IsMax(OsiriName)) {
			AnalyticsManager.SendEvent("レベルMAX", OsiriName, string.Empty);
			DialogManager.ShowDialog("LevelMaxScreen", OsiriName, FaceImage);
			App.OsiriStatus.Next(OsiriName);
		}
	}

	public void OnMouseDownScreen() {
		MouseDownPosition = Input.mousePosition;
		MofumofuStartTime = Time.time;
	}

	public void OnMouseDragScreen() {
		if (MotionAnimator == null) {
			return;
		}
		if (!MotionAnimator.name.Contains("MofuMofu")) {
			return;
		}
		// StopMouseAction turns the collider off while a non-stop motion plays, so drags are
		// ignored until it finishes.
		if (!MotionAnimator.GetComponent<Collider2D>().enabled) {
			return;
		}

		// A move of more than 100 pixels counts as a flick. For example, press at x = 200 and drag
		// to x = 350: the distance is 150, and the larger x gives "右フリック".
		bool isFlicking = ((MouseDownPosition - Input.mousePosition).magnitude > 100);
		string motionName = "None";
		if (isFlicking) {
			bool isRightFlicking = (Input.mousePosition.x > MouseDownPosition.x);
			if (isRightFlicking) {
				motionName = "右フリック";
			} else {
				motionName = "左フリック";
			}
		}

		// A matching flick animation ends handling; otherwise the screen quadrant picks a tap
		// name, e.g. on a 1080×1920 screen the point (800, 1500) gives "右上タップ".
		bool isTouch = SetMofuMofuAnimation(motionName);
		if (isTouch) {
			return;
		}

		string motionName2 = string.Empty;
		bool isUp = Input.mousePosition.y > Screen.height / 2f;
		bool isRight = Input.mousePosition.x > Screen.width / 2f;
		if (isUp && isRight) {
			motionName2 = "右上タップ";
		} else if (isUp && !isRight) {
			motionName2 = "左上タップ";
		} else if (!isUp && isRight) {
			motionName2 = "右下タップ";
		} else {
			motionName2 = "左下タップ";
		}

		SetMofuMofuAnimation(motionName2);
	}

	private bool SetMofuMofuAnimation(string motionName) {
		Debug.Log("SetMofuMofuAnimation motion=" + motionName);

		// （プリン専用処理）起き上がり中はタップのみ反応する
		if (gameObject.name == "プリン") {
			// While a start motion shows, this character returns false for anything but the two
			// left taps, before any time is accumulated.
			MofuMofuParameter parameter = MotionAnimator.GetComponent<MofuMofuParameter>();
			if (parameter.StartAnimation && (motionName != "左上タップ" && motionName != "左下タップ")) {
				return false;
			}
		}

		// The current animator's last name character is its level, e.g. "StartMofuMofu3" gives 3.
		// int.Parse throws if it is not a digit.
		int level = int.Parse(MotionAnimator.name[MotionAnimator.name.Length-1].ToString());
		GameObject targetObject = MotionAnimator.gameObject;
		bool findAnimation = false;
		// Searches every parameter of that level, start and plain alike, for the first active
		// entry with this motion name, and makes it the current animator.
		foreach (MofuMofuParameter parameter in gameObject.GetComponentsInChildren<MofuMofuParameter>(true)) {
			if (level != parameter.Level) {
				continue;
			}

			foreach (MofuMofuParameter.AnimationInfo info in parameter.AnimationList) {
				if (info.name == motionName && info.isActive) {
					findAnimation = true;
					targetObject = parameter.gameObject;
					targetObject.SetActive(true);
					MotionAnimator = parameter.GetComponent<Animator>();

					Vector3 currentScale = parameter.transform.localScale;
					switch (info.type) {
						case MofuMofuParameter.Type.通常:
							// 反転中はもとに戻す
							if (currentScale.x < 0) {
								currentScale.x *= -1;
								parameter.transform.localScale = currentScale;
							}
							// Bounds.Contains is 3D, so the mouse point takes the character's z.
							// The motion plays only while the pointer is over its collider and
							// pauses otherwise.
							Vector3 mousePosition = AppUtil.GetMousePosition();
							mousePosition.z = transform.position.z;
							Collider2D collider = parameter.GetComponent<Collider2D>();
	                        PlayMotion(collider.bounds.Contains(mousePosition));
							break;
						case MofuMofuParameter.Type.反転:
							// Mirrors the motion by making the x scale negative, then plays it
							// forward.
							if (currentScale.x > 0) {
								currentScale.x *= -1;
								parameter.transform.localScale = currentScale;
							}
	                        PlayMotion(true);
							break;
						case MofuMofuParameter.Type.逆再生:
							if (currentScale.x < 0) {
								currentScale.x *= -1;
								parameter.transform.localScale = currentScale;
							}
							// Unflipped, then played backwards at speed -1.
							SetSpeed(-1f);
	                        break;
					}

					// A non-stop motion plays once through without further input.
					if (parameter.NonStopAnimation) {
						StartCoroutine(StopMouseAction());
					}

					break;
				}
				if (findAnimation) {
					break;
				}
			}

			if (findAnimation) {
				break;
			}
		}

		if (findAnimation) {
			// 同じ階層のアニメーションだけ表示にする
			foreach (MofuMofuParameter parameter in gameObject.GetComponentsInChildren<MofuMofuParameter>(true)) {
				// Only the matched object stays visible; every other MofuMofu object, of any
				// level, is hidden.
				parameter.gameObject.SetActive(ReferenceEquals(parameter.gameObject, targetObject));
			}
		}

		// Each 5 s of accumulated time shows one particle. For example, calls at 2 s, 4 s and 6 s
		// after the press reach 6 > 5, so ShowParticle runs and the count resets to 0.
		MofumofuTime += Time.time - MofumofuStartTime;
		MofumofuStartTime = Time.time;
		if (MofumofuTime > 5) {
			MofumofuTime = 0;

			// 発生パーティクル変更処理
			GetComponentInParent<World>().ShowParticle(MofumofuEmoticon);
			// After 2 the index wraps back to 0.
			MofumofuEmoticon = (MofumofuEmoticon + 1);
			if (MofumofuEmoticon > 2) {
				MofumofuEmoticon = 0;
			}
		}
		return findAnimation;
	}

	private IEnumerator StopMouseAction() {
		Animator animator = MotionAnimator;
		Collider2D collider = MotionAnimator.GetComponent<Collider2D>();
		collider.enabled = false;
		// 半分で停止させるため２回待つ必要がある
		AnimatorStateInfo info = MotionAnimator.GetCurrentAnimatorStateInfo(0);
		// Restarts the current state from its start and plays it for one clip length.
		MotionAnimator.Play(info.fullPathHash, 0, 0);
		PlayMotion(true);

		yield return AppUtil.Wait(MotionAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.length);

		// If petting ended during the wait, the motion now shown is left running.
		if (MotionAnimator == animator) {
			// A different animator means the motion changed during the wait.
			PlayMotion(false);
		}
		collider.enabled = true;
	}

	public void OnMouseUpScreen() {
		if (MotionAnimator == null) {
			return;
		}
		if (!MotionAnimator.name.Contains("MofuMofu")) {
			return;
		}

		MofuMofuParameter parameter = MotionAnimator.GetComponent<MofuMofuParameter>();
		// Release pauses a plain motion; non-stop and start motions keep running.
		if (!parameter.NonStopAnimation && !parameter.StartAnimation) {
			PlayMotion(false);
		}

		if (MofumofuTime < 0) {
			// OnMouseUpが先に呼ばれることがある
			return;
		}
		// Adds the time since the press or since the last drag accumulation.
		MofumofuTime += Time.time - MofumofuStartTime;
	}

	private void PlayMotion(bool play) {
		SetSpeed(play ? 1 : 0);
	}

	private void SetSpeed(float speed) {
		AnimatorStateInfo info = MotionAnimator.GetCurrentAnimatorStateInfo(0);
		if (!info.loop) {
			// Normalized time reaches 1 at the clip's end, whatever its length.
			if (info.normalizedTime > 1) {
				// Non-looping clips are clamped back into 0..1, so a reverse or resumed play
				// starts from the visible end frame instead of the overrun time.
				MotionAnimator.Play(info.fullPathHash, 0, 1);
			}
			if (info.normalizedTime < 0) {
				MotionAnimator.Play(info.fullPathHash, 0, 0);
			}
		}

		// If the controller has a "Speed" parameter, the speed goes there and Animator.speed stays
		// at 1; otherwise Animator.speed takes it. Both are scaled by GAME_SPEED.
		foreach (AnimatorControllerParameter parameter in MotionAnimator.parameters) {
			if (parameter.name == "Speed") {
				MotionAnimator.SetFloat("Speed", speed * App.Settings.GAME_SPEED);
				MotionAnimator.speed = 1.0f;
				return;
			}
		}

		MotionAnimator.speed = speed * App.Settings.GAME_SPEED;
	}

	private void SetActive(bool active) {
		string[] motionNames = {"Taiki", "Oyatsu", "MofuMofu"};
		foreach (string motionName in motionNames) {
			if (transform.Find(motionName) != null) {
				transform.Find(motionName).gameObject.SetActive(active);
			}
		}
		// もふもふは表示状態が自動で決まるため例外処理
		foreach (MofuMofuParameter parameter in gameObject.GetComponentsInChildren<MofuMofuParameter>(true)) {
			// Runs regardless of the argument, so SetActive(true) still leaves every MofuMofu
			// object hidden.
			parameter.gameObject.SetActive(false);
		}
	}

	private void FixedUpdate() {
		// The stay timer runs only for this country. PreTime does not advance meanwhile, so the
		// first step afterwards subtracts the whole gap.
		if (App.PlayerStatus.CountryName != "日本") {
			return;
		}
		// Once the creature has begun to leave, its animator is off. Until then a stay that ran out
		// while it ate or was petted is checked again, so it leaves when it is next idle.
		if (RestStayTime <= 0 && !MotionAnimator.enabled) {
			return;
		}
		// Uses wall-clock time, not Unity time: for example, 30 s real with TIME_SPEED 2 subtracts
		// 1.0.
		RestStayTime -= (float)(System.DateTime.Now-PreTime).TotalMinutes * App.Settings.TIME_SPEED;
		PreTime = System.DateTime.Now;
		if (RestStayTime <= 0) {
			// The character leaves only from "Taiki". If GoAway stops early, the next tick
			// retries.
			if (transform.Find("Taiki").gameObject.activeSelf) {
				StartCoroutine(GoAway());
			}
		}
	}

	private IEnumerator GoAway() {
		if (MotionAnimator == null) {
			// まだアニメーションが準備できていない
			yield break;
		}
		if (MofumofuTime >= 0) {
			// もふもふ中
			yield break;
		}

		// The disabled animator is the marker that stops FixedUpdate from starting GoAway again.
		MotionAnimator.enabled = false;
		// Removing the body and the bubble set ends further interaction before the 0.5 s fade.
		Destroy(GetComponent<Rigidbody2D>());
		Destroy(GetComponentInChildren<FukidasiSet>(true).gameObject);

		foreach (SpriteRenderer renderer in MotionAnimator.GetComponentsInChildren<SpriteRenderer>()) {
			StartCoroutine(AppUtil.FadeOut(renderer, 0.5f));
		}

		yield return AppUtil.Wait(0.5f);
		// Destroys the whole placed object, parent included.
		Destroy(transform.parent.gameObject);
	}

	public void OnClick(GameObject clickObject) {
		Debug.Log("WorldOsiri:OnClick " + clickObject.name);
		bool getAppoint = false;
		if (clickObject.name == gameObject.name) {
			// 押したときにまだ（おやつか吹き出し執筆中に）寝転がっていないようにしないといけない
			if (transform.Find("Taiki").gameObject.activeSelf) {
				// Opening is deferred through DelayAction with 0, and only under a World.
				if (GetComponentInParent<World>() != null) {
					StartCoroutine(AppUtil.DelayAction(0, () => {
						GetComponentInChildren<FukidasiSet>(true).SetActive(true);
					}));
				}
			}
		}

		switch (clickObject.name) {
			// Feeding closes the bubbles, and an active "kirakira" marker also advances this
			// character's status.
			case "OyatsuFukidasi":
				StartCoroutine(OyatsuAgeru());
				getAppoint = true;
				if (clickObject.transform.Find("kirakira").gameObject.activeSelf) {
					App.OsiriStatus.Next(OsiriName);
				}
				break;
			// Sends this character's name plus the digit, e.g. "Mofumofu2" adds "2", the form
			// OnStartMofuMofu reads to pick a level.
			case "Mofumofu1":
			case "Mofumofu2":
			case "Mofumofu3":
				MofumofuTime = 0;
				// いろいろデータ管理
				GetComponentInParent<World>().StartMofuMofu(gameObject.name + clickObject.name.Replace("Mofumofu", string.Empty));
				getAppoint = true;
				if (clickObject.transform.Find("kirakira").gameObject.activeSelf) {
					App.OsiriStatus.Next(OsiriName);
				}
				break;
		}

		if (getAppoint) {
			clickObject.GetComponentInParent<FukidasiSet>().SetActive(false);
		}
	}

	private IEnumerator OyatsuAgeru() {
		// The snack sprite comes from the current country's folder. It shows for 0.75 s with a
		// sound, then "Oyatsu" plays and returns to "Taiki".
		GameObject oyatsu = Instantiate(Resources.Load<GameObject>("Oyatsu"), transform);
		oyatsu.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Countries/" + App.PlayerStatus.CountryName + "/Oyatsu");

		AudioManager.PlaySound("Oyatsu");

		yield return AppUtil.Wait(0.75f);
		Destroy(oyatsu);
		OnChangeMotion("Oyatsu");
	}
}
