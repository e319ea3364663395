/*
 * Runs one play session: Awake wires the touch and player callbacks, then Start marks the best
 * score and friends' scores on the field and starts music and the player after half a second. When
 * the player reports game over, the score goes to the server if a UID is registered, and both
 * paths meet in GameOverOrContinue. That method either offers a continue or runs the game-over
 * sequence, which saves the best score, shows the result panels and resets the running score. Each
 * popup panel lives in a field that also serves as its "open" flag for Escape handling and point
 * refreshes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;
using TapjoyUnity;

public class Game : MonoBehaviour {
	public GameObject ui;
	public GameObject field;
	public TouchScreen touchScreen;
	public Player player;
	public Text scoreText;
	public float continueRate = 0.5f;

	private Transform uiTr;
	private Transform fieldTr;
	private GameObject overlay;
	private SelectCharacter selectCharacter;
	private GetCharacter getCharacter;
	private GameOver gameOver;
	private Continue continueUI;
	private TotalPoint totalPoint;
	private BuyPoint buyPoint;
	/// <summary>
	/// Latches on the first game-over report so GameOver runs once and SetScore ignores any later
	/// score reports.
	/// </summary>
	private bool isGameOver;
	/// <summary>
	/// Kept only when the server reply says BEST; CoroutineNewRecord shows the new-record panel
	/// just when this is set.
	/// </summary>
	private JsonData newRecordItem;
	/// <summary>
	/// Taken before SetBestScore overwrites BestScore, so it still tells whether this run beat the
	/// old record; MakeAds skips the ad when it did.
	/// </summary>
	private bool isBestScore;
	private int maxShowfriendScore = 3;
	/// <summary>
	/// Per score value, how many friend markers have been placed so far; it caps markers at
	/// maxShowfriendScore per score and spaces them sideways, then is cleared.
	/// </summary>
	private Dictionary<int, int> friendScoreCount = new Dictionary<int, int>();

	void Awake() {
		uiTr = ui.transform;
		fieldTr = field.transform;

		// Hooked up in Awake so the callbacks exist before LoadScene calls player.Play.
		touchScreen.resultDelegate = new TouchScreen.ResultDelegate(OnClickTouchScreen);
		player.resultDelegateGameOver = new Player.ResultDelegate(GameOver);
		player.resultDelegateScore = new Player.ResultDelegateInt(SetScore);
	}

	void Start () {
		SceneControl.EnterScene(gameObject, uiTr);

		StartCoroutine(LoadScene());
	}

	IEnumerator LoadScene() {
		SetBestLine();
		SetFriendScore();
		// Shows the score already held in DataControl; GameOverCoroutine resets it to 0, so it is
		// nonzero only when a run carries on.
		SetScore(DataControl.Score);
			
		yield return new WaitForSeconds(0.5f);

		BgmControl.SetPitch();
		BgmControl.Play("game");
		
		player.Play();
		DataControl.PlayCount++;

		Tapjoy.TrackEvent("Game", "GameStart", 1);
	}

	void SetBestLine() {
		int score = DataControl.BestScore;
		if(score > 0) {
			GameObject line = PrefabControl.MakeBestLine(fieldTr);
			// Field height matches score one to one (Map also raises the start planet by Score),
			// so the line sits at y = best score.
			line.transform.position = new Vector3(0, score, 0);
		}
	}

	void SetFriendScore() {
		JsonData data = DataControl.GetFriendData();
		if(data == null) {
			return;
		}

		string myId = FacebookControl.GetUserId();

		for(int i=0; i<data.Count; i++) {
			string fbId = data[i]["FB_ID"].ToString();
			int score = System.Convert.ToInt32(data[i]["SCORE"].ToString());

			// The player's own entry is skipped, so only friends get markers.
			if(!fbId.Equals(myId)) {
				if(friendScoreCount.ContainsKey(score)) {
					friendScoreCount[score]++;
				}
				else {
					friendScoreCount[score] = 1;
				}

				// Example: four friends with score 50 get counts 1, 2, 3, 4; only the first three
				// make markers.
				if(friendScoreCount[score] <= maxShowfriendScore) {
					MakeFriendScore(fbId, score);
				}
			}
		}

		// Clearing here is fine because SetPicture reads the count before its first yield, while
		// still inside StartCoroutine.
		friendScoreCount.Clear();
	}

	void MakeFriendScore(string fbId, int score) {
		StartCoroutine(SetPicture(fbId, score));
	}

	IEnumerator SetPicture(string fbId, int score) {
		GameObject obj = PrefabControl.MakeFriendScore(fieldTr);
		Transform objTr = obj.transform;
		// x = -1.8 + (count - 1) * 0.6, so markers sharing a score sit at -1.8, -1.2 and -0.6.
		objTr.position = new Vector3(-1.8f + (friendScoreCount[score] - 1) * 0.6f, score, 0);

		// An id of "0" skips loading, and the marker keeps the prefab's default picture.
		if(!fbId.Equals("0")) {
			Sprite picture = null;
			// Polls every 0.2 seconds with no limit until the picture is available.
			while((picture = FacebookControl.GetPiture(fbId)) == null) {
				yield return new WaitForSeconds(0.2f);
			}

			SpriteRenderer[] spr = obj.GetComponentsInChildren<SpriteRenderer>();
			for(int i=0; i<spr.Length; i++) {
				if(spr[i].name.Equals("Picture")) {
					spr[i].sprite = picture;
					break;
				}
			}
		}
	}

	void OnClickTouchScreen() {
		player.Shoot();
	}

	void Update() {
		// Escape does nothing while the draw panel is open. Otherwise it closes the buy panel
		// first, then character select, and from the result panel it goes to the main scene.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(getCharacter != null) {
				return;
			}

			if(buyPoint != null) {
				buyPoint.OnClickClose();
				return;
			}

			if(selectCharacter != null) {
				selectCharacter.OnClickClose();
				return;
			}

			if(gameOver != null) {
				gameOver.OnClickMain();
				return;
			}
		}
	}

	void SetScore(int _score) {
		// The score only rises. With 40 shown, a report of 35 is ignored, and after game over
		// every report is ignored.
		if(DataControl.Score > _score || isGameOver) {
			return;
		}

		DataControl.Score = _score;
		scoreText.text = _score.ToString();
	}

	void GameOver() {
		if(isGameOver == false) {
			isGameOver = true;
			
			BgmControl.Stop();
			isBestScore = DataControl.BestScore < DataControl.Score;

			// Without a registered UID there is no server call and no overlay.
			if(DataControl.IsRegistUID()) {
				SendScore();
			}
			else {
				GameOverOrContinue();
			}
		}
	}

	void SendScore() {
		// The transparent overlay stays up until either callback runs GameOverOrContinue, which
		// removes it.
		MakeOverlay();
		NetworkControl.SendScore(DataControl.UID, DataControl.Score, DataControl.SelectCharacter, DataControl.PlayCount, isBestScore, DataControl.BonusPoint, DataControl.IsContinue, CallbackScore, CallbackScoreError);
	}

	void CallbackScore(JsonData item) {
		if((bool)item["BEST"]) {
			newRecordItem = item;
		}
		GameOverOrContinue();
	}

	/// <summary>
	/// The error code is ignored; the flow goes on as on success, just without a new-record panel.
	/// </summary>
	void CallbackScoreError(int iErrorCode) {
		GameOverOrContinue();
	}

	void GameOverOrContinue() {
		RemoveOverlay();

		int bestScore = DataControl.BestScore;
		// A continue is offered once per run, and only if a best score exists, which also keeps
		// the division from using zero. Example: best 100, score 50 gives a rate of 0.5, which
		// meets 0.5, so a continue is offered; score 49 goes to game over.
		if(DataControl.IsContinue == false && bestScore != 0) {
			float rate = (float)DataControl.Score / bestScore;
			if(rate >= continueRate) {
				StartCoroutine(ContinueCoroutine());
			}
			else {
				StartGameOver();
			}
		}
		else {
			StartGameOver();
		}
	}

	void StartGameOver() {
		StartCoroutine(GameOverCoroutine());
	}

	IEnumerator ContinueCoroutine() {
		yield return null;
		MakeContinue();
	}

	/// <summary>
	/// SetBestScore runs before MakeGameOver so the panel shows the updated best. The score is
	/// reset only after MakeAds has captured it.
	/// </summary>
	IEnumerator GameOverCoroutine() {
		yield return new WaitForSeconds(0.5f);
		
		SetBestScore();

		SendTapjoyGameOverScore(DataControl.Score);
		
		MakeGameOver();
		MakeAds();
		MakeNewRecord();
		
		DataControl.Score = 0;
		DataControl.IsContinue = false;
	}

	void SendTapjoyGameOverScore(int score) {
		int scoreUnit = 20;
		// Integer division rounds down to a multiple of 20, so 57 is sent as 40.
		int convertScore = (score / scoreUnit) * scoreUnit;
		Debug.Log("SendTapjoyGameOverScore :" + convertScore);
		Tapjoy.TrackEvent("Game", "GameOverScore", convertScore.ToString(), null, 1);
	}

	void SetBestScore() {
		if(DataControl.BestScore < DataControl.Score) {
			DataControl.BestScore = DataControl.Score;
			DataControl.UpdateFriendDataByBestScore();
			Tapjoy.SetUserLevel(DataControl.Score);
		}
	}

	void MakeAds() {
		if(isBestScore == false) {
			StartCoroutine(CoroutineAds(DataControl.Score));
		}
	}

	IEnumerator CoroutineAds(int score) {
		yield return new WaitForSeconds(0.2f);
		if(AdsManager.instance != null) {
			AdsManager.instance.ShowAdsGameOver(score);
		}
	}

	void MakeGameOver() {
		GameObject obj = PrefabControl.MakeGameOver(uiTr);
		gameOver = obj.GetComponent<GameOver>();
		// The qualifier is needed because inside this class the name GameOver means the GameOver
		// method.
		gameOver.resultDelegateSelectCharacter = new global::GameOver.ResultDelegate(MakeSelectCharacter);
		gameOver.resultDelegateGetCharacter = new global::GameOver.ResultDelegate(MakeGetCharacter);
		gameOver.scoreText.text = DataControl.Score.ToString();
		gameOver.bestScoreText.text = DataControl.BestScore.ToString();

		// Integer Random.Range excludes the maximum, so this picks gameover_1 or gameover_2.
		SfxControl.Play("gameover_" + Random.Range(1, 3));
		MakeTotalPoint();
	}

	void MakeNewRecord() {
		StartCoroutine(CoroutineNewRecord());
	}

	IEnumerator CoroutineNewRecord() {
		yield return new WaitForSeconds(0.1f);

		if(newRecordItem != null) {
			GameObject obj = PrefabControl.MakeNewRecord(uiTr);
			NewRecord record = obj.GetComponent<NewRecord>();
			record.SetBestInfo(newRecordItem);
		}
	}

	void MakeGetCharacter() {
		int bonusPoint = DataControl.BonusPoint;
		int getCharacterCost = DataControl.GetCharacterCost;
		// When points are short, the draw is refused and the total-point panel plays its
		// not-enough cue.
		if(bonusPoint < getCharacterCost) {
			PlayNotEnoughPointByTotalPoint();
			return;
		}

		int characterIndex = GetCharacterIndexByBonus();
		if(characterIndex < 0) {
			return;
		}

		if(getCharacter != null) {
            return;
        }

		// The draw count rises only after every refusal check has passed.
		DataControl.GachaCount++;
		if(DataControl.IsRegistUID())
			NetworkControl.SendSetGachaCount(DataControl.UID, DataControl.GachaCount);

		bool isNewCharacter = false;
		if(DataControl.GetUsableCharacter(characterIndex) == false) {
			isNewCharacter = true;
			DataControl.SetUsableCharacter(characterIndex);
		}

		// Example: 120 points at a cost of 100 leaves 20. The character is unlocked before the
		// deduction.
		DataControl.BonusPoint = bonusPoint - getCharacterCost;

		GameObject obj = PrefabControl.MakeGetCharacter(uiTr);
		getCharacter = obj.GetComponent<GetCharacter>();
		getCharacter.resultDelegateClose = new GetCharacter.ResultDelegate(RemoveGetCharacter);
		getCharacter.SetInfo(characterIndex, isNewCharacter);

		// Refreshes the gauge and point text on every open panel.
		UpdatePointInfo();
	}
	
	int GetCharacterIndexByBonus() {
		List<int> usableList = new List<int>();
		// Candidates are indices 1 to MaxCharacter-1 minus the three special characters; index 0
		// is never drawn.
		for(int i=1, count=DataControl.MaxCharacter; i<count; i++) {
			// 특수 캐릭터는 포함하지 않는다.
			if(i == (int)DataControl.SpecialCharacter.fblogin || i == (int)DataControl.SpecialCharacter.rate || i == (int)DataControl.SpecialCharacter.fblike) {
				continue;
			}

			usableList.Add(i);
		}

		if(usableList.Count == 0) {
			return -1;
		}

		// Integer Random.Range excludes the maximum, so any list entry can be picked.
		return usableList[Random.Range(0, usableList.Count)];
	}

	void RemoveGetCharacter() {
		if(getCharacter != null) {
			PrefabControl.RemoveObject(getCharacter.gameObject);
			getCharacter = null;
		}
	}

	void MakeSelectCharacter() {
		if(selectCharacter == null) {
			GameObject obj = PrefabControl.MakeSelectCharacter(uiTr);
			selectCharacter = obj.GetComponent<SelectCharacter>();
			selectCharacter.resultDelegateClose = new SelectCharacter.ResultDelegate(RemoveSelectCharacter);
		}
	}
	
	void RemoveSelectCharacter() {
		if(selectCharacter != null) {
			PrefabControl.RemoveObject(selectCharacter.gameObject);
			selectCharacter = null;
		}
	}

	void MakeOverlay() {
		if(overlay == null) {
			overlay = PrefabControl.MakeOverlay(uiTr);
			Image image = overlay.GetComponent<Image>();
			image.color = new Color(0, 0, 0, 0);
		}
	}
	
	void RemoveOverlay() {
		if(overlay != null) {
			PrefabControl.RemoveObject(overlay);
			overlay = null;
		}
	}

	void MakeContinue() {
		if(continueUI == null) {
			GameObject obj = PrefabControl.MakeContinue(uiTr);
			continueUI = obj.GetComponent<Continue>();

			continueUI.resultDelegatePlayNotEnoughPoint = new Continue.ResultDelegate(PlayNotEnoughPointByTotalPoint);
			continueUI.resultDelegate = new Continue.ResultDelegate(CallbackContinue);

			// The total-point panel is shown alongside so the continue cost can be checked against
			// points.
			MakeTotalPoint();
		}
	}

	/// <summary>
	/// The continue panel's result leads to the normal game-over sequence; MakeGameOver then shows
	/// a total-point panel again.
	/// </summary>
	void CallbackContinue() {
		RemoveTotalPoint();
		RemoveContinue();
		StartGameOver();
	}

	void RemoveContinue() {
		if(continueUI != null) {
			PrefabControl.RemoveObject(continueUI.gameObject);
			continueUI = null;
		}
	}

	void MakeTotalPoint() {
		if(totalPoint == null) {
			GameObject obj = PrefabControl.MakeTotalPoint(uiTr);
			totalPoint = obj.GetComponent<TotalPoint>();

			totalPoint.resultDelegateBuyPoint = new TotalPoint.ResultDelegate(MakeBuyPoint);
		}
	}

	void PlayNotEnoughPointByTotalPoint() {
		if(totalPoint != null) {
			totalPoint.PlayNotEnoughPoint();
		}
	}

	void RemoveTotalPoint() {
		if(totalPoint != null) {
			PrefabControl.RemoveObject(totalPoint.gameObject);
			totalPoint = null;
		}
	}

	void MakeBuyPoint() {
		if(buyPoint == null) {
			GameObject obj = PrefabControl.MakeBuyPoint(uiTr);
			buyPoint = obj.GetComponent<BuyPoint>();
			buyPoint.resultDelegate = new BuyPoint.ResultDelegate(CallbackBuyPoint);
		}
	}

	/// <summary>
	/// Points may have changed after a purchase, so open panels are refreshed.
	/// </summary>
	void CallbackBuyPoint() {
		RemoveBuyPoint();
		UpdatePointInfo();
	}

	void RemoveBuyPoint() {
		if(buyPoint != null) {
			PrefabControl.RemoveObject(buyPoint.gameObject);
			buyPoint = null;
		}
	}

	void UpdatePointInfo() {
		if(totalPoint != null) {
			totalPoint.SetInfo();
		}

		if(continueUI != null) {
			continueUI.SetInfo();
		}

		if(gameOver != null) {
			gameOver.SetInfo();
		}
	}
}
