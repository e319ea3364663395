/*
 * Result panel shown after a run. It fills a gauge toward the draw cost, shows the retry, main and
 * select buttons after 0.7 seconds, and hands select and get clicks to the delegates Game sets.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Text;
using TapjoyUnity;

public class GameOver : MonoBehaviour {
	public delegate void ResultDelegate();
	public ResultDelegate resultDelegateSelectCharacter;
	public ResultDelegate resultDelegateGetCharacter;
	[HideInInspector]
	public GameObject overlay;
	public Text scoreText;
	public Text bestScoreText;
	public Image guage;
	public Text guageText;
	public Button getButton;
	public GameObject retryButton;
	public GameObject mainButton;
	public GameObject selectButton;

	void Start () {
		SetInfo();
		StartCoroutine(ActiveButton());
	}

	IEnumerator ActiveButton() {
		yield return new WaitForSeconds(0.7f);

		retryButton.SetActive(true);
		mainButton.SetActive(true);
		selectButton.SetActive(true);
	}

	/// <summary>
	/// Called at Start and again by Game when points change. Example: 30 of 100 fills 0.3 with the
	/// locked button sprite; at or above the cost the fill is held at 1.
	/// </summary>
	public void SetInfo() {
		int bonusPoint = DataControl.BonusPoint;
		int getCharacterCost = DataControl.GetCharacterCost;
		if(bonusPoint >= getCharacterCost) {
			guage.fillAmount = 1;
			getButton.image.sprite = Factory.CreateSprite("Game/bt_get");
		}
		else {
			guage.fillAmount = (float)bonusPoint / getCharacterCost;
			getButton.image.sprite = Factory.CreateSprite("Game/bt_get_lock");
		}

		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("{0} / {1}", bonusPoint, getCharacterCost);

		guageText.text = sb.ToString();
	}

	/// <summary>
	/// Does nothing until Game assigns the delegate.
	/// </summary>
	public void OnClickSelectCharacter() {
		if(resultDelegateSelectCharacter != null) {
			resultDelegateSelectCharacter();
		}
	}

	public void OnClickRetry() {
		Tapjoy.TrackEvent("Game", "GameRetry", 1);
		SceneControl.MoveGameScene(transform.parent);
	}

	public void OnClickMain() {
		SceneControl.MoveMainScene(transform.parent);
	}

	public void OnClickGet() {
		if(resultDelegateGetCharacter != null) {
			resultDelegateGetCharacter();
		}
	}
}
