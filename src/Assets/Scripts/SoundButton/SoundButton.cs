/*
 * Button that plays the click sound before normal click handling, only while interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SoundButton : Button {

	// 클릭 사운드 적용
	public override void OnPointerClick (PointerEventData eventData) {
		if (interactable) {
			SfxControl.Play ("click");
		}
		base.OnPointerClick (eventData);
	}
}
