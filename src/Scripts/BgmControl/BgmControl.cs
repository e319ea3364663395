/*
 * Plays looping background music through one lazily made object that survives scene loads. The
 * first Play, Stop or SetPitch call makes it through Factory and gives it a looping AudioSource,
 * and later calls reuse it. Clips load from Resources under Sound/Bgm/.
 */
using UnityEngine;

public class BgmControl : MonoBehaviour {

	private AudioSource audioSource;

	private bool isInit;

	// 디폴트 경로
	private string defaultPath = "Sound/Bgm/";

	private static BgmControl inst = null;
	private static System.Object lockObj = new System.Object();

	private static BgmControl Inst {
		get {
			if (inst == null) {
				// The second null check inside the lock keeps two threads from both making the
				// object.
				lock (BgmControl.lockObj) {
					if (inst == null) {
						inst = Factory.MakeBgmControlDontDestroy ();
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
			audioSource = gameObject.AddComponent <AudioSource> ();
			audioSource.loop = true;
		}
	}

	// 플레이
	public static void Play (string fileName) {
		Inst.audioSource.clip = Resources.Load<AudioClip> (Inst.defaultPath + fileName);
		Inst.audioSource.Play ();
	}

	// 정지
	public static void Stop () {
		Inst.audioSource.Stop ();
	}

	// 피치 설정하기
	public static void SetPitch (float pitch = 1f) {
		Inst.audioSource.pitch = pitch;
	}
}
