/*
 * Level segment trigger: the first Player contact disables the collider, so the delegate fires
 * once per segment.
 */
using UnityEngine;

public class Level : MonoBehaviour {
	public delegate void ResultDelegate();
	public ResultDelegate resultDelegateEnterPlayer;

	private BoxCollider2D boxCollider2D;

	void Awake() {
		boxCollider2D = GetComponent<BoxCollider2D>();
	}

	void OnTriggerEnter2D(Collider2D other) {
		if(other.gameObject.name.Equals("Player")) {
			boxCollider2D.enabled = false;
			if(resultDelegateEnterPlayer != null) {
				resultDelegateEnterPlayer();
			}
		}
	}
}
