/*
 * Plays short sound effects through one lazily created instance. It holds a single AudioSource and
 * every clip under Resources Sound/Sfx, keyed by clip name. Each clip has its own cooldown, 0.05 s
 * by default, so rapid repeats are dropped. Unknown names play nothing, as does any call while
 * sound is off. The on/off flag persists in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;

public class SfxControl : MonoBehaviour {

	// 클립 데이터
	private class ClipData {
		public float nextPlayTime;
		public float idleTime;
		public AudioClip audioClip;

		public ClipData () {
			nextPlayTime = 0.0f;
			audioClip = new AudioClip ();
		}
	}

	private AudioSource audioSource;
	private bool isOn;

	private bool isInit;

	// 디폴트 경로
	private string defualtPath = "Sound/Sfx/";

	// 디폴트 쉬는 시간
	private float defaultIdleTime = 0.05f;

	// 오디오 클립
	private Dictionary<string, ClipData> audioClips = 
		new Dictionary<string, ClipData> ();

	private static SfxControl inst = null;
	private static System.Object lockObj = new System.Object();

	private static SfxControl Inst {
		get {
			if (inst == null) {
				lock (SfxControl.lockObj) {
					if (inst == null) {
						inst = Factory.MakeSfxControlDontDestroy ();    
						inst.InitData ();
					}
				}
			}
			return inst;
		}
	}

	// 데이터 초기화
	private void InitData () {
		if (isInit == false) {
			isInit = true;
			// 0 means on, so a missing key, which PlayerPrefs reads as 0, starts with sound on;
			// OnOff writes the same encoding.
			isOn = PlayerPrefs.GetInt ("SfxControl")==0?true:false;
			audioSource = gameObject.AddComponent <AudioSource> ();
			audioSource.loop = false;
			Object[] objs = Resources.LoadAll (defualtPath);
			for (int i = 0; i < objs.Length; i++) {
				ClipData clipData = new ClipData ();
				clipData.nextPlayTime = 0.0f;
				clipData.idleTime = defaultIdleTime;
				clipData.audioClip = objs [i] as AudioClip;
				// Clip names are dictionary keys, so two clips sharing one name make Add throw.
				audioClips.Add (clipData.audioClip.name, clipData);
			}
		}
	}

	// 소리 플레이
	private void PlaySfx (string fileName) {
		if (!audioClips.ContainsKey (fileName)) {
			return;
		}

		if (!isOn) {
			return;
		}

		// The next play must fall strictly after nextPlayTime: a play at 1.00 s sets 1.05 s, so a
		// call at 1.03 s is ignored. Real time keeps the cooldown running while Time.timeScale is
		// 0.
		if (audioClips [fileName].nextPlayTime < Time.realtimeSinceStartup) {
			audioSource.PlayOneShot (audioClips [fileName].audioClip);
			audioClips [fileName].nextPlayTime = Time.realtimeSinceStartup + audioClips [fileName].idleTime;
		}
	}

	// 쉬는 시간 설정하기
	private void SetSfxIdleTime (string fileName, float idleTime) {
		if (!audioClips.ContainsKey (fileName)) {
			return;
		}
		audioClips [fileName].idleTime = idleTime;
	}

	// 온오프
	private void OnOff () {
		isOn = !isOn;
		PlayerPrefs.SetInt ("SfxControl", isOn==true?0:1);
	}

	// 플레이
	public static void Play (string fileName) {
		Inst.PlaySfx (fileName);
	}

	// 쉬는시간 설정하기
	public static void SetIdleTime (string fileName, float idleTime) {
		Inst.SetSfxIdleTime (fileName, idleTime);
	}

	// 온오프 토글
	public static void ToggleOnOff () {
		Inst.OnOff ();
	}

	// 온 인지?
	public static bool IsOn () {
		return Inst.isOn;
	}
}
