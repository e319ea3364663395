/*
 * Keeps a string together with an IntEncrypt checksum of it, optionally stored in PlayerPrefs
 * under key, and key plus "CS". Loading, Set and SaveData keep the two in step. Get, or a load
 * that finds an empty or mismatching stored value, falls back to the default string.
 */
using UnityEngine;
using System;
using System.Text;

public class StringEncrypt  {

	// 저장할 값
	private string originData;

	// 디폴트 값
	private string defaultString = string.Empty;

	// 키값
	private string key = string.Empty;

	// 저장, 로드 여부
	private bool isSaveLoad;

	// 데이터 확인을 위한
	private IntEncrypt checkData;

	public StringEncrypt (string _defaultString, string _key, bool _isSaveLoad) {
		this.defaultString = _defaultString;
		this.key = _key;
		this.isSaveLoad = _isSaveLoad;

		LoadData ();
	}

	// 데이터 불러오기
	private void LoadData () {
		checkData = new IntEncrypt (0, key + "CS", isSaveLoad);

		if (isSaveLoad) {
			originData = PlayerPrefs.GetString (key);
			if(originData.Length.Equals(0)){
				SetDefaultData();
			}else{
				if (checkData.Get() != CreateEncryptKey(originData)) {
					SetDefaultData();
				}
			}
			SaveData ();
		} else {
			SetDefaultData ();
		}
	}

	// 디폴트 데이터 설정
	private void SetDefaultData () {
		Set (defaultString);
	}

	// 데이터 설정
	public void Set (string _string) {
		originData = _string;
		SaveData ();
	}

	// 데이터 저장
	public void SaveData () {
		if (isSaveLoad) {
			PlayerPrefs.SetString (key, originData);
		}
		checkData.Set (CreateEncryptKey(originData));
	}

	// 데이터 읽기
	public string Get () {
		if (checkData.Get() != CreateEncryptKey(originData)) {
			SetDefaultData();
		}

		return originData;
	}

	// 암호화 키 생성
	private int CreateEncryptKey (string data) {
		// Even positions add byte*1983+29 and shift left by i%4 (0 or 2); odd positions add
		// byte*1984+72 and shift right by 1. "A" alone gives 65*1983+29 = 128924.
		byte[] arrayData = Encoding.UTF8.GetBytes(data.ToCharArray());

		int key = 0;
		for(int i=0; i<data.Length; i++){
			if(i%2==0){
				key = (key + ((arrayData[i]*1983)+29))<<(i%4);
			}else{
				key = (key + ((arrayData[i]*1984)+72))>>(i%2);
			}
		}

		return key;
	}
}
