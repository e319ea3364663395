/*
 * Keeps one int in memory as two differently scrambled copies, optionally saved to PlayerPrefs,
 * and checks on each read that both copies still decode to the same value. Set scrambles with two
 * chains of XOR, add and subtract steps keyed by GetKey1 and GetKey2, and Get runs them backwards.
 * A mismatch resets the value to the default. When saving is on, Set writes both copies and the
 * constructor loads them.
 */
using UnityEngine;

public class IntEncrypt
{
	private int m_iEncrypt1;
	private int m_iEncrypt2;
	
	private int m_iDefault;
	
	private int m_iEnc_Key;
	private string m_szKey = string.Empty;
	private bool m_bSave_Load;
	
	public IntEncrypt(int iDefault, string szKey, bool bSave_Load)
	{
		m_iDefault = iDefault;
		m_szKey = szKey;
		m_bSave_Load = bSave_Load;
		
		// The base key is the sum of the key's char codes, so "ab" gives 97 + 98 = 195 and an
		// empty key leaves it 0. It must be built before LoadData, because LoadData's fallback Set
		// uses it.
		for(int i = 0 ; i < m_szKey.Length ; i++)
		{
			m_iEnc_Key += m_szKey[i];
		}
		
		if(m_bSave_Load)
		{
			LoadData();
		}
	}
	
	public void Set(int iData)
	{
		// Because + binds tighter than ^, the last step is (x + key5) ^ key6, and Get undoes each
		// step in reverse order with the same keys.
		m_iEncrypt1 = (((((iData ^ GetKey1(0)) + GetKey1(1)) ^ GetKey1(2)) - GetKey1(3)) ^ GetKey1(4) ) + GetKey1(5) ^ GetKey1(6);
		m_iEncrypt2 = (((((iData ^ GetKey2(0)) + GetKey2(1)) ^ GetKey2(2)) - GetKey2(3)) ^ GetKey2(4) ) + GetKey2(5) ^ GetKey2(6);
		
		if(m_bSave_Load)
		{
			SaveData();
		}
	}
	
	public int Get()
	{
		int result1 = (((((m_iEncrypt1 ^ GetKey1(6)) - GetKey1(5)) ^ GetKey1(4)) + GetKey1(3)) ^ GetKey1(2) ) - GetKey1(1) ^ GetKey1(0);
		int result2 = (((((m_iEncrypt2 ^ GetKey2(6)) - GetKey2(5)) ^ GetKey2(4)) + GetKey2(3)) ^ GetKey2(2) ) - GetKey2(1) ^ GetKey2(0);
		
		// Differing copies mean a stored field no longer matches what Set wrote, so the value is
		// replaced by the default, which Set also saves when saving is on.
		if( result1 == result2 )
		{
			return result1;
		}
		else{
			Set (m_iDefault);
			return m_iDefault;
		}
	}
	
	public void Set_Bool(bool bData)
	{
		if(bData)
			Set(1);
		else
			Set(0);
	}
	
	public bool Get_Bool()
	{
		int result = Get();
		
		// Only 1 reads as true, and every other value reads as false.
		if(result == 1)
			return true;
		else
			return false;   
	}
	
	public void InitData()
	{
		Set(m_iDefault);
	}
	
	private int GetKey1(int iKeyPos)
	{
		switch (iKeyPos)
		{
		case 1:
			return (m_iEnc_Key)+ 10203;
		case 2:
			return (m_iEnc_Key)+ 15223;
		case 3:
			return (m_iEnc_Key)+ 53189;
		case 4:
			return (m_iEnc_Key)+ 75223;
		case 5:
			return (m_iEnc_Key)+ 65409;
		case 6:
			return (m_iEnc_Key)+ 68802;
		default:
			return (m_iEnc_Key)+ 14404;
		}          
	}
	
	private int GetKey2(int iKeyPos)
	{
		switch (iKeyPos)
		{
		case 1:
			return (m_iEnc_Key)+ 77472;
		case 2:
			return (m_iEnc_Key)+ 64354;
		case 3:
			return (m_iEnc_Key)+ 11761;
		case 4:
			return (m_iEnc_Key)+ 87932;
		case 5:
			return (m_iEnc_Key)+ 51288;
		case 6:
			return (m_iEnc_Key)+ 17278;
		default:
			return (m_iEnc_Key)+ 78742;
		}  
	}
	
	private void SaveData()
	{
		PlayerPrefs.SetInt(m_szKey + "_1", m_iEncrypt1);
		PlayerPrefs.SetInt(m_szKey + "_2", m_iEncrypt2);
	}
	
	private void LoadData()
	{
		// If either copy is missing, both are rebuilt from the default so they stay a matched
		// pair.
		if(PlayerPrefs.HasKey(m_szKey + "_1") == false ||
			PlayerPrefs.HasKey(m_szKey + "_2") == false)
		{       
			Set(m_iDefault);
			return;
		}
		

		m_iEncrypt1 = PlayerPrefs.GetInt(m_szKey + "_1");
		m_iEncrypt2 = PlayerPrefs.GetInt(m_szKey + "_2");
    }
}
