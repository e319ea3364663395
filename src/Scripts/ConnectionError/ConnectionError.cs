using UnityEngine;

public class ConnectionError : MonoBehaviour {

	[HideInInspector]
	public GameObject overlay;
}
