/*
 * Raises the particle renderer's sorting order to 7 at start.
 */
using UnityEngine;

public class EffectLanding : MonoBehaviour {

	// 이펙트 설정
	private void Start () {
		gameObject.GetComponent <ParticleSystem> ().GetComponent <Renderer> ().sortingOrder = 7;
	}
}
