/*
 * Shows one slot per character in a horizontal scroll and selects whichever slot sits at the
 * centre. The select button starts the game for usable characters, runs an unlock action (login,
 * rate or like) for special indices, and otherwise shows a lock with a buy button. Buying and
 * restoring go through IapControl and then the server via NetworkControl, with an overlay blocking
 * input until they finish. Restore completion is tracked by counting server requests still
 * outstanding and polling in Update. Closing destroys the external overlay and then either
 * destroys this object or hands off to resultDelegateClose.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text;
using System.Collections.Generic;

public class SelectCharacter : MonoBehaviour
{
	public delegate void ResultDelegate();
	public ResultDelegate resultDelegateClose;
	public ScrollRect scrollRect;
	public GameObject slots;
	public Text nameText;

	public Button selectButton;
	public Button buyButton;
	public GameObject restoreButton;
	[HideInInspector]
	public GameObject overlay; // external reference

	List<GameObject> slotList = new List<GameObject>();

	Transform thisTr;
	Transform slotsTr;
	
	/// <summary>
	/// -1 means nothing is selected yet, so the first SetSelectCharacter skips the deselect step.
	/// </summary>
	int selectCharacter = -1;
	/// <summary>
	/// Spacing between slot centres; cushionSize pads both ends of the content.
	/// </summary>
	float slotSize = 180F;
	float cushionSize = 150F;
	Image selectButtonImage;
	float checkSlotsX; // 체크 중복 검사 변수

	/// <summary>
	/// Restore server requests still awaiting a success or error reply.
	/// </summary>
	int restoreSendCount;
	bool isEndRestore;

	/// <summary>
	/// At most one exists at a time, through MakeExternOverlay and RemoveExternOverlay.
	/// </summary>
	GameObject externOverlay;

	void Awake()
	{
		thisTr = transform;
		slotsTr = slots.transform;
		selectButtonImage = selectButton.GetComponent<Image>();
		restoreButton.SetActive(false);
	}

	void Start()
	{
		// Slots must exist before selecting, because SetSelectCharacter indexes slotList.
		MakeSlots();
		SetSelectCharacter(DataControl.SelectCharacter);
		SetForcePositionSlots(DataControl.SelectCharacter);
	}

	void MakeSlots()
	{
		int maximum = DataControl.MaxCharacter;

		// Integer halving: for 4 slots, posX starts at -(360-90) = -270, giving -270, -90, 90,
		// 270.
		float posX = -(slotSize * (maximum / 2) - slotSize / 2F);
		for(int i=0; i<maximum; i++)
		{
			var slot = PrefabControl.MakeCharacterSlot(slotsTr);
			var tr = slot.transform;
			var img = slot.GetComponentInChildren<Image>();

			tr.localPosition = new Vector3(posX, 0, 0);
			img.sprite = GetCharacterSprite(i);
			if(DataControl.GetUsableCharacter(i))
				img.color = Color.white;
			else
				img.color = Color.black;

			slotList.Add(slot);
			posX += slotSize;
		}

		var rectTr = slots.GetComponent<RectTransform>();
		// For 4 slots: 720 + 300 = 1020 wide.
		rectTr.sizeDelta = new Vector2(slotSize * maximum + cushionSize * 2F, 150F);
		scrollRect.horizontalNormalizedPosition = 0F; // 0F : left
		checkSlotsX = slotsTr.localPosition.x;
	}

	Sprite GetCharacterSprite(int index)
	{
		var name = new StringBuilder();
		name.AppendFormat("dog{0}_front_suit", index);
		return Factory.CreateSprite("Game/" + name.ToString());
	}

	void SetForcePositionSlots(int index)
	{
		// Negating the slot's offset puts it at the centre, e.g. a slot at 90 moves the content to
		// -90.
		slotsTr.localPosition = - slotList[index].transform.localPosition;
	}

	public void OnValueChange()
	{
		// Re-checks only after more than 5 units of movement since the last check.
		if(Mathf.Abs(checkSlotsX - slotsTr.localPosition.x) > 5F)
		{
			checkSlotsX = slotsTr.localPosition.x;

			for(int i=0, max=slotList.Count; i<max; i++)
			{
				var slotTr = slotList[i].transform;
				var pos = slotsTr.localPosition + slotTr.localPosition;
				// The window is half a slot wide on each side and the slots are 180 apart, so at
				// most one slot qualifies.
				if(-90F < pos.x && pos.x < 90F && i != selectCharacter)
				{
					SetSelectCharacter(i);
				}
			}
		}
	}

	void SetSelectCharacter(int index)
	{
		// deselect
		if(selectCharacter > -1)
		{
			slotList[selectCharacter].transform.localScale = new Vector3(0.8F, 0.8F, 0.8F);
			slotList[selectCharacter].GetComponentInChildren<Animator>().SetTrigger("deselect");
		}

		// select
		selectCharacter = index;
		nameText.text = DataControl.GetCharacterName(selectCharacter);
		slotList[selectCharacter].transform.localScale = new Vector3(1F, 1F, 1F);
		slotList[selectCharacter].GetComponentInChildren<Animator>().SetTrigger("select");

		if(DataControl.GetUsableCharacter(selectCharacter))
		{
			selectButton.interactable = true;
			buyButton.gameObject.SetActive(false);
			selectButtonImage.sprite = Factory.CreateSprite("Game/bt_play");
		}
		else
		{
			selectButton.interactable = true;
			buyButton.gameObject.SetActive(false);

			// The index is cast to SpecialCharacter; non-special locked indices get the lock
			// sprite and the buy button.
			switch((DataControl.SpecialCharacter)selectCharacter)
			{
				case DataControl.SpecialCharacter.fblogin :
					selectButtonImage.sprite = Factory.CreateSprite("Game/bt_fblogin");
					break;
				case DataControl.SpecialCharacter.rate :
					selectButtonImage.sprite = Factory.CreateSprite("Game/bt_rate");
					break;
				case DataControl.SpecialCharacter.fblike :
					selectButtonImage.sprite = Factory.CreateSprite("Game/bt_fblike");
					break;
				default :
					selectButton.interactable = true;
					selectButtonImage.sprite = Factory.CreateSprite("Game/bt_lock");
					buyButton.gameObject.SetActive(true);
					break;
			}
		}
	}

	public void OnClickSelect()
	{
		// Locked non-special characters do nothing here; buying goes through OnClickBuy.
		if(DataControl.GetUsableCharacter(selectCharacter))
		{
			scrollRect.velocity = Vector2.zero;
			DataControl.SelectCharacter = selectCharacter;
			SceneControl.MoveGameScene(transform.parent);
		}
		else
		{
			switch((DataControl.SpecialCharacter)selectCharacter)
			{
				case DataControl.SpecialCharacter.fblogin :
					OpenFacebookLogin();
					break;
				case DataControl.SpecialCharacter.rate :
					OpenRate();
					break;
				case DataControl.SpecialCharacter.fblike :
					OpenFbLike();
					break;
			}
		}
	}

	public void OnClickClose()
	{
		if(overlay != null) Destroy(overlay);

		if(resultDelegateClose == null)
		{
			Destroy(gameObject);
		}
		else
		{
			resultDelegateClose();
		}
	}

	public void OnClickRestore()
	{
		// Requires a registered UID; the overlay stays until Update sees the store end and every
		// server reply back.
		if(!DataControl.IsRegistUID()) return;
		MakeExternOverlay();
		IapControl.Restore(CallbackIapRestoreDog, CallbackIapRestoreDogEnd);
	}

	void CallbackIapRestoreDog(bool result, UnityEngine.Purchasing.PurchaseEventArgs args)
	{
		Debug.Log("CallbackIapRestoreDog");
		// Counted before sending, so Update cannot remove the overlay while this request is
		// pending.
		restoreSendCount ++;
		var ldata = LitJson.JsonMapper.ToObject(args.purchasedProduct.receipt);
		NetworkControl.SendRestoreDogIos(DataControl.UID, ldata["Store"].ToString(), ldata["Payload"].ToString(), CallbackRestoreDog, CallbackRestoreDogError);
	}

	void CallbackRestoreDog(LitJson.JsonData item)
	{
		Debug.Log("CallbackRestoreDog");
		var data = item["DATA"];
		for(int i=0; i<data.Count; i++)
		{
			var index = DataControl.GetCharacterIndex(data[i].ToString());
			// Identifiers the client does not know map below zero and are skipped.
			if(index < 0) continue;

			if (selectCharacter == index)
			{
				// The selected slot also needs its buttons updated; other slots are only
				// recoloured and flagged.
				SetUsableCharacter(index);
			}
			else
			{
				slotList[index].GetComponentInChildren<Image>().color = Color.white;
				DataControl.SetUsableCharacter(index);
			}
		}
		restoreSendCount --;
	}

	void CallbackRestoreDogError(int iErrorCode)
	{
		Debug.Log("CallbackRestoreDogError");
		restoreSendCount --;
	}

	void CallbackIapRestoreDogEnd()
	{
		Debug.Log("CallbackIapRestoreDogEnd");
		isEndRestore = true;
	}

	void Update()
	{
		// waitting for send compelete
		if(isEndRestore && restoreSendCount == 0)
		{
			isEndRestore = false;
			RemoveExternOverlay();
		}
	}

	public void OnClickBuy()
	{
		if(DataControl.GetUsableCharacter(selectCharacter)) return;
		if(!DataControl.IsRegistUID()) return;

		scrollRect.velocity = Vector2.zero;
		MakeExternOverlay();
		IapControl.BuyDog(selectCharacter, CallbackIapBuyDog);
	}

	void CallbackIapBuyDog(bool result, UnityEngine.Purchasing.PurchaseEventArgs args)
	{
		// Result is 'false' if the user caneled.
		Debug.Log("CallbackIapBuyDog : " + result);
		// On success the overlay stays until the server answers; the nested Payload JSON supplies
		// the signed data and signature.
		if(result)
		{
			var ldata = LitJson.JsonMapper.ToObject(args.purchasedProduct.receipt);
			var inapp_signed_data = LitJson.JsonMapper.ToObject(ldata["Payload"].ToString());
			NetworkControl.SendBuyDog(
				DataControl.UID,
				ldata["Store"].ToString(),
				args.purchasedProduct.definition.id,
				args.purchasedProduct.transactionID,
				inapp_signed_data["json"].ToString(),
				inapp_signed_data["signature"].ToString(),
				CallbackBuydog,
				CallbackBuydogError);
		}
		else
		{
			RemoveExternOverlay();
		}
	}

	public void CallbackBuydog(LitJson.JsonData item)
	{
		Debug.Log("CallbackBuydog : " + item.ToJson());
		RemoveExternOverlay();
		buyButton.gameObject.SetActive(false);
		// Unlocks whatever slot is selected when the reply arrives.
		SetUsableCharacter(selectCharacter);
		PluginsControl.SendAdwordsPurchase();
	}

	public void CallbackBuydogError(int iErrorCode)
	{
		RemoveExternOverlay();
	}

	void OpenFacebookLogin()
	{
		// Already logged in: nothing happens, and the character is not unlocked here.
		if(!FacebookControl.IsLoggedIn()) // 로그인이 안되어 있을 경우에만
		{
			MakeExternOverlay();
			FacebookControl.Login(CallbackFacebookLogin);
		}
	}

	void CallbackFacebookLogin(bool result)
	{
		if(result)
		{
			FacebookControl.LoadUserInfo(CallbackLoadUserInfo);
		}
		else
		{
			RemoveExternOverlay();
		}
	}

	void CallbackLoadUserInfo(bool result)
	{
		if(result)
		{
			// Unlocks after the user info loads; the overlay is removed only once friend data has
			// reloaded.
			SetUsableCharacter((int)DataControl.SpecialCharacter.fblogin);
			DataControl.ClearFriendData();
			DataControl.LoadFriendData(CallbackLoadFriendData);
		}
		else
		{
			RemoveExternOverlay();
		}
	}

	void CallbackLoadFriendData()
	{
		RemoveExternOverlay();
		DataControl.UpdateRankDataByLogin(FacebookControl.GetUserId());
		NetworkControl.SendFacebook(DataControl.UID, 
						FacebookControl.GetUserId(), FacebookControl.GetName(FacebookControl.GetUserId()),
						null, null);
	}

	void OpenRate()
	{
		var sb = new StringBuilder();
		sb.AppendFormat("market://details?id={0}", DataControl.AndroidRecommend);
		Application.OpenURL(sb.ToString());
		// Unlocks right after opening the store page, with no confirmation.
		SetUsableCharacter((int)DataControl.SpecialCharacter.rate);
	}

	void OpenFbLike()
	{
		Application.OpenURL("https://www.facebook.com/profile.php?id=100000000000000");
		// Unlocks immediately after opening the page.
		SetUsableCharacter((int)DataControl.SpecialCharacter.fblike);
	}

	void SetUsableCharacter(int index)
	{
		buyButton.gameObject.SetActive(false);
		DataControl.SetUsableCharacter(index);
		selectButtonImage.sprite = Factory.CreateSprite("Game/bt_play");
		slotList[index].GetComponentInChildren<Image>().color = Color.white;
	}

	void MakeExternOverlay()
	{
		// Prevents stacking overlays when flows overlap.
		if(externOverlay == null)
		{
			externOverlay = PrefabControl.MakeOverlay(thisTr.parent);
		}
	}

	void RemoveExternOverlay()
	{
		if(externOverlay != null)
		{
			PrefabControl.RemoveObject(externOverlay);
			externOverlay = null;
		}
	}
}
