/*
 * New-record panel. It shows the old rank and score from the server reply, then after half a
 * second counts both toward the new values over one second in Update. OK appears when the count
 * ends. When logged in, the character image is replaced by the player's profile picture.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;
using System.Text;

public class NewRecord : MonoBehaviour {
	public Image character;
	public Text rankText;
	public Text scoreText;
	public GameObject rankArrow;
	public GameObject scoreArrow;
	public GameObject okButton;
	[HideInInspector]
	public GameObject overlay;

	private int prevRank;
	private int prevScore;
	private int afterRank;
	private int afterScore;
	private float playTime;
	private bool isRankAni = false;

	public void SetBestInfo(JsonData item) {
		SfxControl.Play("newrecord");

		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("dog{0}_front_suit", DataControl.SelectCharacter);
        character.sprite = Factory.CreateSprite("Game/" + sb.ToString());

		if(FacebookControl.IsLoggedIn()) {
			StartCoroutine(GetPicture());
		}

		// Each value is parsed from its string form, so a missing or non-numeric field throws.
		prevRank = System.Convert.ToInt32(item["BEFORE_RANK"].ToString());
		prevScore = System.Convert.ToInt32(item["BEFORE_SCORE"].ToString());
		afterRank = System.Convert.ToInt32(item["AFTER_RANK"].ToString());
		afterScore = System.Convert.ToInt32(item["AFTER_SCORE"].ToString());
		
		rankText.text = prevRank.ToString();
		scoreText.text = prevScore.ToString();

		// A lower rank number is better, so the arrow shows when it drops, as in 12 to 5.
		if(prevRank > afterRank) {
			rankArrow.SetActive(true);
		}
		else {
			rankArrow.SetActive(false);
		}
		scoreArrow.SetActive(true);

		StartCoroutine(StartAni());
	}

	IEnumerator StartAni() {
		yield return new WaitForSeconds(0.5f);

		isRankAni = true;

		if(prevRank != afterRank) {
			rankText.color = Color.green;
		}

		if(prevScore != afterScore) {
			scoreText.color = Color.green;
		}
	}

	IEnumerator GetPicture() {
		string fbId = FacebookControl.GetUserId();
		// Up to 100 tries 0.2 seconds apart, about 20 seconds, before the character sprite is
		// kept.
		for(int i=0; i<100; i++) {
			Sprite spr = FacebookControl.GetPiture(fbId);
			if(spr) {
				character.sprite = spr;
				break;
			}
			yield return new WaitForSeconds(0.2f);
		}
	}

	void Update() {
		if(isRankAni == false) {
			return;
		}

		playTime += Time.deltaTime;
		if(playTime <= 1.0f) {
			// Example: score 80 to 120 at playTime 0.5 gives 80 - (int)(-20) = 100; rank 12 to 5
			// gives 12 - (int)3.5 = 9.
			rankText.text = (prevRank - (int)((prevRank - afterRank) * playTime)).ToString();
			scoreText.text = (prevScore - (int)((prevScore - afterScore) * playTime)).ToString();
		}
		else {
			rankText.text = afterRank.ToString();
			scoreText.text = afterScore.ToString();

			isRankAni = false;
			okButton.SetActive(true);
		}
	}

	/// <summary>
	/// Removes the overlay, if one is set, along with the panel.
	/// </summary>
	public void OnClickOk() {
		if(overlay != null) {
			GameObject.Destroy(overlay);
		}
		GameObject.Destroy(gameObject);
	}
}
