/*
 * Stores whether the drawn character is new, so that SetNewCharacter shows the badge and plays the
 * sound only in that case.
 */
using UnityEngine;

public class GetCharacterAnimation : MonoBehaviour {
	public GameObject newCharacter;

	private bool isNewCharacter;

	public void SetInfo(bool _isNewCharacter) {
		isNewCharacter = _isNewCharacter;
	}

	public void SetNewCharacter() {
		if(isNewCharacter) {
			newCharacter.SetActive(true);
			SfxControl.Play("new");
		}
	}
}
