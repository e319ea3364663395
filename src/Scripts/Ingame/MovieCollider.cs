/*
 * Counts the planets and traps overlapping this area, so IsEnter tells whether any touch it. In
 * debug mode the sprite is shown green when clear and red when overlapped.
 */
using UnityEngine;

public class MovieCollider : MonoBehaviour {
	public bool isDebug;

	private int enterCount;

	public bool IsEnter {
		get {
			return enterCount > 0;
		}
	}

	void Awake() {
		GetComponent<SpriteRenderer>().enabled = isDebug;
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		CheckEnter(col, true);
	}

	void OnTriggerExit2D(Collider2D col)
	{
	    CheckEnter(col, false);
	}

	/// <summary>
	/// Only these exact object names count. Enter and exit must pair up for the count to return to
	/// zero.
	/// </summary>
	void CheckEnter(Collider2D col, bool isEnter) {
		switch(col.gameObject.name) {
			case "StartPlanet":
			case "Planet":
			case "Planet_Die":
			case "Trap":
				if(isEnter) {
					enterCount++;
				}
				else {
					enterCount--;
				}

				if(isDebug) {
					if(enterCount == 0) {
						GetComponent<SpriteRenderer>().color = Color.green;
					}
					else {
						GetComponent<SpriteRenderer>().color = Color.red;
					}
				}
				break;
		}
	}
}
