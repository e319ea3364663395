/*
 * Forwards each pointer-down on this object to resultDelegate, if one is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchScreen : MonoBehaviour, IPointerDownHandler 
{
	public delegate void ResultDelegate();
	public ResultDelegate resultDelegate;

	public void OnPointerDown(PointerEventData eventData)
	{
		if(resultDelegate != null) resultDelegate();
	}
}
