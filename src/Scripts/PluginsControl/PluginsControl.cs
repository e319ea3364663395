/*
 * Sends app conversion pings to googleadservices.com using data from an Android Java plugin. Init
 * stores the bundle id, tracking id and conversion label once, hands the current activity to the
 * plugin class, and asks it for the advertising id and the tracking flag. Those answers arrive
 * through ReturnGetId and ReturnGetTrackingEnabled. Neither the default ping in SendAdwordsDefault
 * nor the purchase ping in AdwordsPurchase is sent until both answers have arrived.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;

public class PluginsControl : MonoBehaviour
{
    public delegate void ResultDelegate (bool result);

    private static PluginsControl inst = null;
    private static UnityEngine.Object lockObj = new UnityEngine.Object ();

    private bool isInit = false;
    private bool isSendAdWords = false;

    private bool isTrackingEnabled = false;

    private string trakingId = string.Empty;
    private string bundleId = string.Empty;
    private string adsId = string.Empty;
    private string conversionLabel = string.Empty;

    private AndroidJavaClass adwordsPlugins = null;
    
    private bool isReturnGetId = false;
    private bool isReturnGetTrackingEnabled = false;

    private static PluginsControl Inst
    {
        get
        {
            if (inst == null)
            {
                lock (lockObj)
                {
                    if (inst == null)
                    {
                        inst = Factory.MakePluginsControlDontDestroy();
                    }
                }
            }

            return inst;
        }
    }

    public static void Init(string _bundleId, string _trakingId, string _conversionLabel)
    {
        Inst.InitData(_bundleId, _trakingId, _conversionLabel);
    }

    public static void SendAdwordsPurchase()
    {
        Inst.AdwordsPurchase();
    }

    private void InitData(string _bundleId, string _trakingId, string _conversionLabel)
    {
        // Later Init calls are ignored, so the ids from the first call stay in use.
        if (isInit == false)
        {
            isInit = true;
            bundleId = _bundleId;
            trakingId = _trakingId;
            conversionLabel = _conversionLabel;
            
            InitDataAdwords();
        }
    }

    private void InitDataAdwords()
    {
        SetAdwordsPlugins();
        SetAdwordsInfo();
    }

    private void SetAdwordsPlugins()
    {
        if (adwordsPlugins == null)
        {
            AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            adwordsPlugins = new AndroidJavaClass("com.jalteren.adwordsplugins.AdwordsPlugins");
            // This runs before SetAdwordsInfo, which calls into adwordsPlugins right after.
            adwordsPlugins.CallStatic("SetActivity", new object[] { obj_Activity });
        }
    }

    private void SetAdwordsInfo()
    {
        Inst.adwordsPlugins.CallStatic("GetAdsId", new object[] { string.Empty });
        Inst.adwordsPlugins.CallStatic("GetTrackingEnabled", new object[] { string.Empty });
    }

    protected void ReturnGetId(string id)
    {
        // An empty id is ignored and leaves isReturnGetId false, so no ping can be sent yet.
        if (id.Length == 0)
        {
            return;
        }
        isReturnGetId = true;
        adsId = id;
        SendAdwordsDefault();
    }

    protected void ReturnGetTrackingEnabled(string result)
    {
        if (result.Length == 0)
        {
            return;
        }

        isReturnGetTrackingEnabled = true;
        // Only the exact string "true" enables tracking, and any other non-empty answer disables
        // it.
        if (result.Equals("true"))
        {
            isTrackingEnabled = true;
        }
        else
        {
            isTrackingEnabled = false;
        }
        // Whichever answer arrives second triggers the send. The call made after the first answer
        // sends nothing, because IsSetAdwordsInfo is still false then.
        SendAdwordsDefault();
    }

    private void SendAdwordsDefault()
    {
        // A saved 1 means an earlier default ping succeeded, so it is not sent again. A failed
        // ping leaves the flag unset, and the next call tries again.
        isSendAdWords = (PlayerPrefs.GetInt("SendAdwordsDefault") == 1);

        if (isSendAdWords == false && IsSetAdwordsInfo())
        {
            StringBuilder info = new StringBuilder();
            // lat gets 1 when tracking was reported enabled and 0 otherwise.
            info.AppendFormat("https://www.googleadservices.com/pagead/conversion/{0}/?bundleid={1}&rdid={2}&idtype=advertisingid&lat={3}&remarketing_only=1", trakingId, bundleId, adsId, isTrackingEnabled ? 1 : 0);
            StartCoroutine(SendApi(info.ToString(), CallbackSendAdwordsDefault));
        }
    }

    private void CallbackSendAdwordsDefault(bool result)
    {
        if (result == true)
        {
            isSendAdWords = true;
            PlayerPrefs.SetInt("SendAdwordsDefault", isSendAdWords ? 1 : 0);
        }
    }

    private bool IsSetAdwordsInfo()
    {
        return isReturnGetId && isReturnGetTrackingEnabled;
    }

    private void AdwordsPurchase()
    {
        // If both plugin answers have not yet arrived, the purchase ping is skipped and not queued
        // for later.
        if (IsSetAdwordsInfo())
        {
            StringBuilder info = new StringBuilder();
            info.AppendFormat("https://www.googleadservices.com/pagead/conversion/{0}/?bundleid={1}&rdid={2}&idtype=advertisingid&lat={3}&remarketing_only=1&data.action_name=purchase", trakingId, bundleId, adsId, isTrackingEnabled ? 1 : 0);
            StartCoroutine(SendApi(info.ToString()));
        }
    }

    IEnumerator SendApi(string path, ResultDelegate _resultDelegate=null)
    {
        Debug.Log(path);
        WWW www = new WWW(path);
        // This loop has no timeout, so it waits until the request completes.
        while (!www.isDone)
        {
            yield return new WaitForSeconds(Time.deltaTime);
        }
        bool result = false;
        // Any finished request without an error counts as success, whatever the response body
        // holds.
        if (www.isDone && www.error == null)
        {
            result = true;
        }

        if (_resultDelegate != null)
        {
            _resultDelegate(result);
        }
        
        www.Dispose();
    }
}
