/*
 * Posts JSON to paths under a base URL, running on a coroutine of the caller's MonoBehaviour.
 * Encode turns the JSON into the request body, and SendData waits for the reply with a timeout.
 * The caller hears back through resultDelegate with the parsed reply on success, or through
 * errorDelegate with code 2 on any failure.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using LitJson;

public class NetworkLib
{
    public delegate void ResultDelegate(JsonData item);
    public delegate void ErrorDelegate(int iErrorCode);
    
    private string mainPath = "http://ranking.example/";
    private Encoding encoding = Encoding.UTF8;
    private byte[] contTag = { 99, 111, 110, 116, 61 };
    
    public NetworkLib(string _mainPath)
    {
        mainPath = _mainPath;
    }
    

	public void send (MonoBehaviour mono, string path, LitJson.JsonData data, ResultDelegate resultDelegate = null, ErrorDelegate errorDelegate = null)
	{
		mono.StartCoroutine(SendData(path, data.ToJson (), resultDelegate, errorDelegate));
	}
	
	
	private IEnumerator SendData (string path, string data = "{\"data\":0}", ResultDelegate resultDelegate = null, ErrorDelegate errorDelegate = null)
	{
        byte[] postData = Encode(data.ToCharArray());
        WWW www = new WWW(mainPath + path, postData);
		
		// timer adds up deltaTime on each pass, so a request still unfinished after about five
		// seconds of game time is disposed and treated as failed.
		float timeOut = 5f;
		float timer = 0;
		
		bool isTimeOut = false;
		bool bError = true;
		
		while(www.isDone == false)
		{
			if(timer>timeOut)
			{
				www.Dispose();
                isTimeOut = true;
				break;
			}
			
		    timer += Time.deltaTime;
		    yield return new WaitForSeconds(Time.deltaTime);
		}
		
		
		if(isTimeOut == false && www.isDone && www.error == null)
		{
            Debug.Log("RECV[" + path + "]:" + www.text);
			JsonData jsonData = null;
			string result = null;
			try {
				jsonData = JsonMapper.ToObject(www.text);
				result = jsonData["RESULT"].ToString();
			} catch(Exception) {
			}
            
			// Success requires a JSON reply whose RESULT field is SUCCESS. A parse error or a
			// missing field leaves result null and falls through to the error path.
			if(result == "SUCCESS")
			{
				bError = false;
				
                if(resultDelegate != null)
                {
                    resultDelegate(jsonData);
                }
			}
		}

		if(bError)
		{
            if(errorDelegate != null)
            {
                // A timeout, an HTTP error and an unsuccessful reply all report the same code 2.
                errorDelegate(2);
            }
		}
		
		www.Dispose();
	}

    public byte[] Encode(char[] text)
    {
        byte[] textEncode = encoding.GetBytes(text); // char to byte
        // The checksum is appended before scrambling. For the text {} the bytes 123 and 125 sum to
        // 248, which gives "&sum=248".
        byte[] checksumEncode = encoding.GetBytes(String.Format("&sum={0}", GetCheckSum(textEncode))); // checksum to byte
        byte[] baseConnect = new byte[textEncode.Length + checksumEncode.Length]; // data + checksum 
        Buffer.BlockCopy(textEncode, 0, baseConnect, 0, textEncode.Length); // copy
        Buffer.BlockCopy(checksumEncode, 0, baseConnect, textEncode.Length, checksumEncode.Length); // copy
        byte EncKey = 21;
        for (int i = 0; i < baseConnect.Length; i++)
        {
            baseConnect[i] = (byte)(baseConnect[i] ^ EncKey); // encrypt
        }
        byte[] base64Encode = encoding.GetBytes(Convert.ToBase64String(baseConnect)); // base64
        // Three bytes per input byte is enough, since each Base64 character becomes at most the
        // three-byte escape below, and the result is trimmed to cnt afterwards.
        byte[] tmpData = new byte[base64Encode.Length * 3]; // for loop
        Buffer.BlockCopy(contTag, 0, tmpData, 0, contTag.Length);
        int cnt = contTag.Length;
        for (int i = 0; i < base64Encode.Length; i++)
        {
            // '+' is percent-escaped so that form decoding on the server does not read it as a
            // space.
            if (base64Encode[i].Equals((byte)'+'))
            {
                tmpData[cnt++] = (byte)'%';
                tmpData[cnt++] = (byte)'2';
                tmpData[cnt++] = (byte)'B';
            }
            else
            {
                tmpData[cnt++] = base64Encode[i];
            }
        }
        byte[] PostData = new byte[cnt];
        Buffer.BlockCopy(tmpData, 0, PostData, 0, cnt);
        return PostData;
    }
    
    private int GetCheckSum(byte[] data)
    {
        int sum = 0;
        for(int i=0; i<data.Length; i++)
        {
            sum += data[i];
        }
        
        // Taking the sum modulo 1000 keeps the checksum between 0 and 999.
        return (sum % 1000);
    }
}
