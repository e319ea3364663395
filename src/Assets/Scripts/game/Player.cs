/*
 * Drives the player body through a planet-hopping climb. While the player is attached to a planet
 * (planetTr set), FixedUpdate orbits it around the planet's cached centre. Shoot launches it
 * outward, and collisions either attach it to a new planet or crash it. In flight, the side
 * near-miss colliders switch on a slowed "focus" mode, which zooms the camera in and lowers the
 * music pitch. The camera only rises while unfocused, so falling too far below it, or leaving the
 * horizontal limits, ends the game. Score and game over reach listeners only through the two
 * delegates, and Play must be called before launching, scoring or game over can happen.
 */
using UnityEngine;

public class Player : MonoBehaviour 
{
	public delegate void ResultDelegate();
	public delegate void ResultDelegateInt(int num);
	public ResultDelegate resultDelegateGameOver;
	/// <summary>
	/// Receives integer heights: the player's y while not orbiting, and a planet's y on landing.
	/// </summary>
	public ResultDelegateInt resultDelegateScore;
	public float shootVelocity = 500F;
	public float slowShootVelocity = 30F;
	public float smoothCameraTime = 0.2F;
	public float moveCameraY = 1F;
	public float planetRotateValue = 100F;
	public bool isRotate = true;
	public int minCameraSize = 3;
	public int maxCameraSize = 4;
	/// <summary>
	/// Thresholds on height gained between landings; see SetActionText.
	/// </summary>
	public float goodScore = 5F;
	public float excellentScore = 10F;
	public MovieCollider movieColliderL;
	public MovieCollider movieCollider;
	public MovieCollider movieColliderR;
	public GameObject embarrass;
	public GameObject fire;
	public GameObject pointLine;
	public GameObject shakeField;
	public Transform uiTr;

	private Transform thisTr;
	private Transform cameraTr;
	private Rigidbody2D playerRigidbody2D;
	/// <summary>
	/// SmoothDamp keeps its per-axis velocity here between frames, so it must persist across calls.
	/// </summary>
	private Vector2 cameraVelocity = new Vector2(0F, 0F);
	private Camera cameraMain;
	/// <summary>
	/// Non-null only while the player is attached to a planet; Shoot clears it.
	/// </summary>
	private Transform planetTr;
	private Vector3 planetPos;
	private bool isPlay;
	/// <summary>
	/// Unit launch direction from the last ShootPlayer; reused whenever the speed is switched
	/// between slow and full.
	/// </summary>
	private Vector2 shootDir;
	private bool isPlayerFocus;
	private float pitch = 1F;
	private float minPitch = 0.6F;
	private float maxPitch = 1F;
	private float limitX = 3.2F;
	private float limitY = 4.8F;
	private bool isLeft;
	/// <summary>
	/// Y of the last planet landed on (initially the score-offset start height), used to measure
	/// each jump's climb.
	/// </summary>
	float prePosY;

	public void Play()
	{
		isPlay = true;
	}

	public void Stop()
	{
		isPlay = false;
		StopPlayerSlow();
	}

	void StopPlayerSlow()
	{
		isPlayerFocus = false;
		// Restores full speed along the last launch direction, so a game that stops during slow
		// focus is not left crawling.
		SetPlayerVelocity(shootDir * shootVelocity);
		embarrass.SetActive(false);
		pointLine.SetActive(false);
	}

	public void Shoot()
	{
		if(!isPlay) return;
		// Launches only when attached; clearing planetTr afterwards stops the orbit and lets
		// CheckFocusCamera act in flight.
		if(planetTr != null) ShootPlayer(shootVelocity);
		planetTr = null;
	}

	void Awake()
	{
		thisTr = transform;
		cameraMain = Camera.main;
		cameraTr = cameraMain.transform;
		playerRigidbody2D = GetComponent<Rigidbody2D>();

		SetPlayerSprite();
		SetPlayerScore();
	}

	void SetPlayerSprite()
	{
		var sb = new System.Text.StringBuilder();
		sb.AppendFormat("dog{0}_front_suit", DataControl.SelectCharacter);
		GetComponent<SpriteRenderer>().sprite = Factory.CreateSprite("Game/" + sb.ToString());
	}

	void SetPlayerScore()
	{
		// Shifts the player and camera up by the saved score, e.g. Score 20 with the player at y
		// -2 gives y 18; prePosY matches, so the first climb is measured from there.
		prePosY = DataControl.Score + thisTr.position.y;
		thisTr.position = new Vector3(thisTr.position.x, DataControl.Score + thisTr.position.y, thisTr.position.z);

		cameraTr.position = new Vector3(cameraTr.position.x, DataControl.Score + cameraTr.position.y, cameraTr.position.z);
	}

	void FixedUpdate()
	{
		if(isPlay)
		{
			PlayerRotate();
			MoveCamera();
			CheckFocusCamera();
			CheckGameOver();
		}
		else
		{
			// SetCameraPosition returns early when not playing, so here only zoom and pitch keep
			// easing back.
			MoveCamera();
		}
	}

	void CheckGameOver()
	{
		// With the defaults, the game ends past x ±3.2 or when the player is more than 4.8 below
		// the camera centre.
		if(thisTr.position.x < -limitX || thisTr.position.x > limitX || cameraTr.position.y - thisTr.position.y > limitY)
		{
			SfxControl.Play("scream_" + Random.Range(1, 2));
			GameOver();
		}
	}

	void PlayerRotate()
	{
		// Spins at planetRotateValue degrees per second about the landing-time centre, in the
		// direction chosen by SetRotateDir.
		if(planetTr != null && isRotate)
		{
			if(isLeft)
				transform.RotateAround(planetPos, Vector3.forward, planetRotateValue * Time.deltaTime);
			else
				transform.RotateAround(planetPos, Vector3.back, planetRotateValue * Time.deltaTime);
		}
		else
		{
			// Truncates toward zero, e.g. 7.9 reports 7; reported every physics step while in
			// flight.
			SetScore( (int)thisTr.position.y );
		}
	}

	void MoveCamera()
	{
		if(!isPlayerFocus)
		{
			float cameraPosY = thisTr.position.y + moveCameraY;
			// Moves only when the player is above camera minus moveCameraY, so the camera never
			// drifts down while unfocused.
			if(cameraTr.position.y < cameraPosY) SetCameraPosition(-cameraTr.position.x, cameraPosY);
			ZoomOutCamera();
			PitchOut();
		}
		else
		{
			SetCameraPosition(thisTr.position.x, thisTr.position.y);
			ZoomInCamera();
			PitchIn();
		}
	}

	void SetCameraPosition(float changePosX, float changePosY)
	{
		if(!isPlay) return;
		float x = Mathf.SmoothDamp(cameraTr.position.x, changePosX, ref cameraVelocity.x, smoothCameraTime);
		float y = Mathf.SmoothDamp(cameraTr.position.y, changePosY, ref cameraVelocity.y, smoothCameraTime);
		cameraTr.localPosition = new Vector3(x, y, -1F);
	}

	void ZoomInCamera()
	{
		if(cameraMain.orthographicSize > minCameraSize)
		{
			// At 2 units per second, size 4 reaches 3 in 0.5 s.
			cameraMain.orthographicSize -= 2F * Time.deltaTime;
			if(cameraMain.orthographicSize < minCameraSize) cameraMain.orthographicSize = minCameraSize;
		}
	}

	void ZoomOutCamera()
	{
		if(cameraMain.orthographicSize < maxCameraSize)
		{
			cameraMain.orthographicSize += 2F * Time.deltaTime;
			if(cameraMain.orthographicSize > maxCameraSize) cameraMain.orthographicSize = maxCameraSize;
		}
	}

	void PitchIn()
	{
		if(pitch > minPitch)
		{
			// Drops 0.5 per second (1 to 0.6 takes 0.8 s) but PitchOut recovers at 2 per second;
			// BgmControl is only called while the pitch is changing.
			pitch -= (1F / 2F) * Time.deltaTime;
			if(pitch < minPitch) pitch = minPitch;
			BgmControl.SetPitch(pitch);
		}
	}

	void PitchOut()
	{
		if(pitch < maxPitch)
		{
			pitch += 2F * Time.deltaTime;
			if(pitch > maxPitch) pitch = maxPitch;
			BgmControl.SetPitch(pitch);
		}
	}

	void CheckFocusCamera()
	{
		var oldFocus = isPlayerFocus;

		// Focus is on only in flight, when a side collider reports entry and the centre one does
		// not; entering the centre or leaving both sides restores full speed.
		if(planetTr != null)
		{
			isPlayerFocus = false;
		}
		else if(!movieCollider.IsEnter)
		{
			if(movieColliderL.IsEnter || movieColliderR.IsEnter)
			{
				if(!isPlayerFocus)
				{
					isPlayerFocus = true;
					SetPlayerVelocity(shootDir * slowShootVelocity);
				}
			}
			else
			{
				if(isPlayerFocus)
				{
					isPlayerFocus = false;
					SetPlayerVelocity(shootDir * shootVelocity);
				}
			}
		}
		else
		{
			if(isPlayerFocus)
			{
				isPlayerFocus = false;
				SetPlayerVelocity(shootDir * shootVelocity);
			}
		}

		// Effects are toggled only on a change of state, not every step.
		if(oldFocus != isPlayerFocus)
		{
			embarrass.SetActive(isPlayerFocus);
			pointLine.SetActive(isPlayerFocus);
		}
	}

	void SetPlayerVelocity(Vector2 force)
	{
		// Velocity is zeroed first so the force alone sets the new motion; AddForce uses
		// ForceMode2D.Force, so the resulting speed depends on mass and step length.
		playerRigidbody2D.velocity = Vector2.zero;
		playerRigidbody2D.AddForce(force);
	}

	void OnCollisionEnter2D(Collision2D col)
	{
		// The start planet attaches even before Play, without scoring or effects.
		if(col.gameObject.name.Equals("StartPlanet"))
		{
			SetArrivePlanet(col);
			return;
		}

		if(isPlay)
		{
			switch(col.gameObject.name)
			{
				case "Planet" :
					// SetArrivePlanet renames the planet to "Planet_Die", so touching a visited
					// planet again falls to default and crashes.
					SetArrivePlanet(col);
					SetRotateDir();

					var pos = col.transform.position;
					SetScore( (int)pos.y );
					SetEffectLanding();
					break;
				default :
					SetEffectCrash();
					fire.SetActive(false);
					SfxControl.Play("doghit_" + Random.Range(1, 3));
					GameOver();
					break;
			}
		}
		else
		{
			// Not playing: crash visuals only, no game over.
			SetEffectCrash();
		}

	}

	void SetArrivePlanet(Collision2D col)
	{
		planetTr = col.gameObject.transform;
		planetPos = planetTr.position;

		// The velocity is zeroed and the player is turned by GetAngle before the rename and the
		// climb measurement.
		playerRigidbody2D.velocity = Vector2.zero;
		thisTr.eulerAngles = new Vector3(0F, 0F, -GetAngle(ref planetTr, ref thisTr));
		fire.SetActive(false);

		col.gameObject.name = "Planet_Die";
		SetLightOff(col.gameObject);
		SetRotateValue(planetTr);
		// Climb is taken before prePosY is overwritten.
		SetActionText(planetTr.position.y - prePosY);
		prePosY = planetTr.position.y;

	}
	/// <summary>
	/// Smaller planets spin faster, e.g. scale 0.85 gives 250; below 0.5 falls back to 150. This
	/// overwrites the public planetRotateValue on every landing.
	/// </summary>
	void SetRotateValue(Transform planetTr)
	{
		if(planetTr.localScale.x >= 1F)
		{
			planetRotateValue = 150F;
		}
		else if(planetTr.localScale.x >= 0.9F)
		{
			planetRotateValue = 200F;
		}
		else if(planetTr.localScale.x >= 0.8F)
		{
			planetRotateValue = 250F;
		}
		else if(planetTr.localScale.x >= 0.6F)
		{
			planetRotateValue = 300F;
		}
		else if(planetTr.localScale.x >= 0.5F)
		{
			planetRotateValue = 350F;
		}
		else
		{
			planetRotateValue = 150F;
		}
	}

	void SetRotateDir()
	{
		isLeft = true;
		// A planet at the same x as the player counts as left.
		if(planetPos.x > thisTr.position.x) isLeft = false;
	}

	void SetEffectLanding()
	{
		var eff = PrefabControl.MakeEffectLanding(thisTr.parent);
		var tr = eff.transform;
		tr.position = thisTr.position;
		tr.eulerAngles = thisTr.eulerAngles;
		SfxControl.Play("arrive");
	}

	void SetEffectShoot()
	{
		var eff = PrefabControl.MakeEffectShoot(thisTr.parent);
		var tr = eff.transform;
		tr.position = thisTr.position;
		tr.eulerAngles = thisTr.eulerAngles;
		SfxControl.Play("shoot");
	}

	void SetEffectCrash()
	{
		var eff = PrefabControl.MakeEffectCrash(thisTr.parent);
		var tr = eff.transform;
		tr.position = thisTr.position;
		tr.eulerAngles = thisTr.eulerAngles;
		SfxControl.Play("damage");

		shakeField.SetActive(true);
	}

	void SetActionText(float distance)
	{
		// With defaults 5 and 10: a climb of 3 shows nothing, 7 shows "good", 12 shows
		// "excellent".
		if(distance < goodScore) return;

		var text = PrefabControl.MakeActionText(uiTr);
		var tr = text.transform;
		var image = text.GetComponent<UnityEngine.UI.Image>();
		tr.localPosition = new Vector3(0, 200F, 0);

		if(distance < excellentScore)
			image.sprite = Factory.CreateSprite("Game/good");
		else
			image.sprite = Factory.CreateSprite("Game/excellent");
	}

	void SetLightOff(GameObject planet)
	{
		// Includes the root; every renderer named "Light" is deactivated.
		var objs = planet.GetComponentsInChildren<SpriteRenderer>();
		for(int i=0, max=objs.Length; i<max; i++)
		{
			if(objs[i].name.Equals("Light")) objs[i].gameObject.SetActive(false);
		}
	}

	float GetAngle(ref Transform tr1, ref Transform tr2)
	{
		// Angle of tr2 in tr1's local space, measured from local up toward local +x; a point
		// straight to the right gives 90.
		var forwardLocalPoint = tr1.InverseTransformPoint(tr2.position);
		return Mathf.Atan2(forwardLocalPoint.x, forwardLocalPoint.y) * Mathf.Rad2Deg;
	}

	void ShootPlayer(float velocity)
	{
		if(planetTr != null)
		{
			planetTr.GetComponent<SpriteRenderer>().color = new Color(0.78F, 0.78F, 0.78F);
			// Direction from the planet centre to the player, normalised, e.g. (1,1) becomes about
			// (0.707,0.707).
			var direction = new Vector2(thisTr.position.x - planetPos.x, thisTr.position.y - planetPos.y);
			var dir = direction / direction.magnitude;
			shootDir = dir;
			playerRigidbody2D.AddForce(dir * velocity);
			fire.SetActive(true);
			SetEffectShoot();
		}
	}

	void SetScore(int score)
	{
		if(resultDelegateScore != null) resultDelegateScore(score);
	}

	void GameOver()
	{
		// Stop runs first, so listeners see the player already stopped.
		Stop();
		if(resultDelegateGameOver != null) resultDelegateGameOver();
	}
}
