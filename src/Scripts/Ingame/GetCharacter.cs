/*
 * Draw result panel: shows the drawn character and tells the animation whether it is new. From
 * here the player can restart the game as that character or close the panel through the delegate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class GetCharacter : MonoBehaviour {
	public delegate void ResultDelegate();
	public ResultDelegate resultDelegateClose;
	public Image characterImage;
	public GetCharacterAnimation anim;

	private int characterIndex;
	
	public void SetInfo(int _characterIndex, bool _isNewCharacter) {
		characterIndex = _characterIndex;

		anim.SetInfo(_isNewCharacter);

		StringBuilder sb = new StringBuilder();
		// Example: index 3 loads "Game/dog3_front_suit".
		sb.AppendFormat("dog{0}_front_suit", characterIndex);
		characterImage.sprite = Factory.CreateSprite("Game/" + sb.ToString());
	}

	public void OnClickSelect() {
		// The switch happens only for an unlocked character; Game unlocks the character before
		// calling SetInfo.
		if(DataControl.GetUsableCharacter(characterIndex)) {
			DataControl.SelectCharacter = characterIndex;
			SceneControl.MoveGameScene(transform.parent);
		}
	}

	public void OnClickClose() {
		if(resultDelegateClose != null) {
			resultDelegateClose();
		}
	}
}
