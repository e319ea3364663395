using UnityEngine;

public class ConnectionError : MonoBehaviour {

	[HideInInspector]
	public GameObject overlay;

	// 닫기 버튼
	public void OnClickClose () {
		if (overlay != null) {
			Destroy (overlay);
		}
		Destroy (gameObject);
	}
}
