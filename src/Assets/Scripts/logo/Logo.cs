/*
 * Boot scene: it registers with SceneControl, initialises data, purchases, the ads manager and
 * FacebookControl, then waits for the login checks. If already logged in, user info and then
 * friend data load first; a failed info load logs out instead. Each callback branch leads to
 * StartLoadScene, which waits 0.5 s, plays the logo sound, waits another second and moves to the
 * main scene.
 */
using UnityEngine;
using System.Collections;

public class Logo : MonoBehaviour 
{
	public GameObject ui;
	public GameObject field;
	
	Transform uiTr;

	void Awake()
	{
		uiTr = ui.transform;
	}

	void Start()
	{
		SceneControl.EnterScene(gameObject, uiTr);
		DataControl.Init();
		IapControl.Init();
		PrefabControl.MakeAdsManager(null);
		FacebookControl.Init(CallbackFacebookInit);
        TnkAd.Plugin.Instance.applicationStarted();
    }

	void CallbackFacebookInit(bool result)
	{
		if(result)
		{
			if(FacebookControl.IsLoggedIn())
			{
				FacebookControl.LoadUserInfo(CallbackFacebookLoadUserInfo);
			}
			else
			{
				StartLoadScene();
			}
		}
		else
		{
			StartLoadScene();
		}
	}

	void CallbackFacebookLoadUserInfo(bool result)
	{
		if(result)
		{
			DataControl.LoadFriendData(StartLoadScene);
		}
		else
		{
			FacebookControl.LogOut();
			StartLoadScene();
		}
	}

	void StartLoadScene()
	{
		StartCoroutine(LoadScene());
	}

	IEnumerator LoadScene()
	{
		yield return new WaitForSeconds(0.5F);
		SfxControl.Play("logo");
		yield return new WaitForSeconds(1F);

		SceneControl.MoveMainScene(uiTr);
	}
}
