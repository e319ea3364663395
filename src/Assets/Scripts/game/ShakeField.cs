/*
 * On each enable, jitters the body's local position randomly within ±range every 0.04 s for
 * playTime seconds, then restores it and deactivates itself, so every SetActive(true) replays the
 * shake.
 */
using UnityEngine;
using System.Collections;

public class ShakeField : MonoBehaviour
{
	public float playTime = 0.5F;
	public float rangeShakeX = 0.1F;
	public float rangeShakeY = 0.1F;
	public GameObject shakeFieldBody;
	Vector3 originPos;
	float shakeTime;
	Transform shakeFieldBodyTr;

	void Awake()
	{
		shakeFieldBodyTr = shakeFieldBody.transform;
		// Captured once, so the rest position is the one at first wake.
		originPos = new Vector3(shakeFieldBodyTr.localPosition.x, shakeFieldBodyTr.localPosition.y, shakeFieldBodyTr.localPosition.z);
	}

	public void OnEnable()
	{
		shakeTime = Time.time + playTime;
		StartCoroutine("PlayShake");
	}

	IEnumerator PlayShake()
	{
		while(shakeTime > Time.time)
		{
			yield return new WaitForSeconds(0.04F);
			shakeFieldBodyTr.localPosition = 
				new Vector3(originPos.x + Random.Range(-rangeShakeX, rangeShakeX), originPos.y + Random.Range(-rangeShakeY, rangeShakeY), originPos.z);
		}

		shakeFieldBodyTr.localPosition = originPos;
		gameObject.SetActive(false);
	}
}
