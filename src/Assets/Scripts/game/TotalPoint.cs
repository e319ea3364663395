/*
 * Shows DataControl.BonusPoint at start or when SetInfo is called again, plays the "play" trigger
 * when points run short, and forwards buy clicks to its delegate.
 */
using UnityEngine;
using UnityEngine.UI;

public class TotalPoint : MonoBehaviour 
{
	public delegate void ResultDelegate();
	public ResultDelegate resultDelegateBuyPoint;
	public Text totalPointText;
	Animator animator;

	void Awake()
	{
		animator = GetComponent<Animator>();
	}

	public void SetInfo()
	{
		totalPointText.text = DataControl.BonusPoint.ToString();
	}

	public void PlayNotEnoughPoint()
	{
		if(animator != null) animator.SetTrigger("play");
	}

	void Start()
	{
		SetInfo();
	}

	public void OnClickBuyPoint()
	{
		if(resultDelegateBuyPoint != null) resultDelegateBuyPoint();
	}
}
