/*
 * On 2D trigger entry, an object named "Bonus" is consumed: counted into DataControl.BonusPoint,
 * with a sound and an effect spawned under fieldTr at this object's position.
 */
using System.Collections.Generic;
using UnityEngine;

public class BonusCollider : MonoBehaviour {

	// 필드 트랜스폼
	public Transform fieldTr;

	// 트랜스폼
	private Transform thisTr;

	// 줄 y 값
	private static Dictionary<string, int> lineY = null;

	// 시작
	private void Awake () {
		thisTr = transform;
	}

	// 트리거 들어왔을시
	private void OnTriggerEnter2D (Collider2D col) {
		CheckEnter (col, true);
	}

	// 체크
	private void CheckEnter (Collider2D col, bool isEnter) {
        switch (col.gameObject.name)
        {
        case "Bonus":
            // Renaming stops a repeat trigger during the 0.01 s destroy delay from matching this
            // case again and counting the same pickup twice.
            col.gameObject.name = "Bonus_Die";
            Destroy (col.gameObject, 0.01f);
            DataControl.BonusPoint++;
            SfxControl.Play("bonus");
            SetEffectBonus ();
            break;
        }
	}

	// 보너스 이펙트
	private void SetEffectBonus () {
		GameObject bonus = PrefabControl.MakeEffectBonus (fieldTr);
		bonus.transform.position = thisTr.position;
	}
}
