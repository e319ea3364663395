/*
 * Spawns level segments one above another. Awake raises the start planet by the carried score,
 * Start makes the first segment, and each segment's trigger calls MakeLevel to make the next. The
 * tier rises every repeatLevelCount segments up to maxLevel. The variant within a tier is random
 * but differs from the previous one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class Map : MonoBehaviour {
	public Player player;
	public SpriteRenderer mainBg;
	public float addPlayerRotateValue = 50;
	public float createLevelIntervalY = 10;
	public int maxLevel = 5;
	public int repeatLevelCount = 5;
	public List<int> levelCount = new List<int>();
	public GameObject startPlanet;
	public bool isDevelop;

	private Transform thisTr;
	private int createLevelCount;
	private int makeCount;
	private int startScore;
	private int prevLevelIndex = -1;

	void Awake() {
		thisTr = transform;

		startScore = DataControl.Score;
		SetStartPlanet();
	}
	
	void SetStartPlanet() {
		// Example: score 35 at an interval of 10 counts 3 segments as already made, so the tier
		// continues where the run left off.
		createLevelCount = DataControl.Score / (int)createLevelIntervalY;

		Transform startPlanetTr = startPlanet.transform;
		startPlanetTr.position = new Vector3(startPlanetTr.position.x, startPlanetTr.position.y + DataControl.Score, startPlanetTr.position.z);
	}

	void Start () {
		if(isDevelop == false) {
			MakeLevel();
		}

		SetMainBg();
	}

	void SetMainBg() {
		StringBuilder sb = new StringBuilder();
		// Integer range gives map_1 to map_5.
		sb.AppendFormat("Game/map_{0}", Random.Range(1, 6));

		mainBg.sprite = Factory.CreateSprite(sb.ToString());
	}

	void MakeLevel() {
		StringBuilder sb = new StringBuilder();
		int levelIndex = GetCreateLevel();
		sb.AppendFormat("Level{0}_{1}", levelIndex, GetCreateLevelIndex(levelIndex));
		Debug.Log(sb.ToString());

		GameObject levelObj = PrefabControl.MakeLevel(thisTr, sb.ToString());
		Transform levelTr = levelObj.transform;
		Level level = levelObj.GetComponent<Level>();
		level.resultDelegateEnterPlayer = new Level.ResultDelegate(MakeLevel);
		// Height is interval * makeCount + startScore. makeCount counts only this scene's
		// segments, while createLevelCount also includes carried ones.
		levelTr.position = new Vector3(levelTr.position.x, levelTr.position.y + (createLevelIntervalY * makeCount) + startScore, levelTr.position.z);
		makeCount++;
		createLevelCount++;
	}

	int GetCreateLevel() {
		// Example: createLevelCount 12 with repeat 5 gives 12 / 5 + 1 = 3, held at maxLevel at
		// most.
		int createLevel = (createLevelCount / repeatLevelCount) + 1;
		if(createLevel > maxLevel) {
			return maxLevel;
		}
		return createLevel;
	}

	int GetCreateLevelIndex(int createLevel) {
		List<int> usableList = new List<int>();
		// Variants run from 1 to levelCount[tier-1]; the previous pick is left out so it is not
		// repeated.
		for(int i=1, count=levelCount[createLevel - 1] + 1; i<count; i++) {
			if(prevLevelIndex != i) {
				usableList.Add(i);
			}
		}

		prevLevelIndex = usableList[Random.Range(0, usableList.Count)];
		return prevLevelIndex;
	}
}
