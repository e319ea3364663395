using UnityEngine;
using LitJson;

public class NetworkControl : MonoBehaviour
{
    private static NetworkControl inst = null;
    private static Object lockObj = new Object();

    private string mainPath = "http://ranking.example/002_spacedog/";
    
    private NetworkLib networkLib;
    private bool isInit = false;
    
    private static NetworkControl Inst{
        get{
            if(inst==null){
                lock( lockObj )
                {
                    if(inst==null){
                        inst = Factory.MakeNetworkControlDontDestroy();
                        Inst.InitData();
                    }
                }
            }
            
            return inst;
        }
    }

    static public void SendRegist(NetworkLib.ResultDelegate resultDelegate = null, NetworkLib.ErrorDelegate errorDelegate = null)
    {
        JsonData sendData = new JsonData();
        sendData["OS"] = Inst.GetOS();
        Inst.Send("regist.php", sendData, resultDelegate, errorDelegate);
    }

    static public void SendScore(string uid, int score, int dogIndex, int playCount, bool isBest, int point, bool isContinue, NetworkLib.ResultDelegate resultDelegate = null, NetworkLib.ErrorDelegate errorDelegate = null)
    {
        JsonData sendData = new JsonData();
        sendData["UID"] = uid;
        sendData["SCORE"] = score;
        sendData["DOG_INDEX"] = dogIndex;
        sendData["COUNT"] = playCount;
        sendData["BEST"] = isBest;
        sendData["POINT"] = point;
        sendData["CONTINUE"] = isContinue;

        Inst.Send("score.php", sendData, resultDelegate, errorDelegate);
    }

    static public void SendGetRanking(string uid, NetworkLib.ResultDelegate resultDelegate = null, NetworkLib.ErrorDelegate errorDelegate = null)
    {
        JsonData sendData = new JsonData();
        sendData["UID"] = uid;

        Inst.Send("get_ranking.php", sendData, resultDelegate, errorDelegate);
    }

    static public void SendHighScore(string uid, int score, NetworkLib.ResultDelegate resultDelegate = null, NetworkLib.ErrorDelegate errorDelegate = null)
    {
        JsonData sendData = new JsonData();
        sendData["UID"] = uid;
        sendData["SCORE"] = score;

        Inst.Send("highscore_fix.php", sendData, resultDelegate, errorDelegate);
    }


    static public void SendFacebook(string uid, string fbId, string fbName, NetworkLib.ResultDelegate resultDelegate = null, NetworkLib.ErrorDelegate errorDelegate = null)
    {
        JsonData sendData = new JsonData();
        sendData["UID"] = uid;
        sendData["FB_ID"] = fbId;
        sendData["FB_NAME"] = fbName;

        Inst.Send("facebook_set.php", sendData, resultDelegate, errorDelegate);
    }

    static public void SendFacebookDelete(string uid, NetworkLib.ResultDelegate resultDelegate = null, NetworkLib.ErrorDelegate errorDelegate = null)
    {
        JsonData sendData = new JsonData();
        sendData["UID"] = uid;

        Inst.Send("facebook_delete.php", sendData, resultDelegate, errorDelegate);
    }

    static public void SendFacebookInfo(string fbId, string myFbId, NetworkLib.ResultDelegate resultDelegate = null, NetworkLib.ErrorDelegate errorDelegate = null)
    {
        JsonData sendData = new JsonData();
        sendData["FB_ID"] = fbId;
        sendData["MY_FB_ID"] = myFbId;
        Inst.Send("facebook_info.php", sendData, resultDelegate, errorDelegate);
    }

    static public void SendBuyDog(string uid, string store, string productId, string orderId, string signedData, string signature, NetworkLib.ResultDelegate resultDelegate = null, NetworkLib.ErrorDelegate errorDelegate = null)
    {
        JsonData sendData = new JsonData();
        sendData["UID"] = uid;
        sendData["STORE"] = store;
        sendData["PRODUCTID"] = productId;
        sendData["ORDERID"] = orderId;
        sendData["SIGNEDDATA"] = signedData;
        sendData["SIGNATURE"] = signature;

        Inst.Send("buydog.php", sendData, resultDelegate, errorDelegate);
    }

    static public void SendBuyDogIos(string uid, string store, string payload, NetworkLib.ResultDelegate resultDelegate = null, NetworkLib.ErrorDelegate errorDelegate = null)
    {
        JsonData sendData = new JsonData();
        sendData["UID"] = uid;
        sendData["STORE"] = store;
        sendData["PAYLOAD"] = payload;

        Inst.Send("buydogios.php", sendData, resultDelegate, errorDelegate);
    }

    static public void SendRestoreDogIos(string uid, string store, string payload, NetworkLib.ResultDelegate resultDelegate = null, NetworkLib.ErrorDelegate errorDelegate = null)
    {
        JsonData sendData = new JsonData();
        sendData["UID"] = uid;
        sendData["STORE"] = store;
        sendData["PAYLOAD"] = payload;

        Inst.Send("restoredogios.php", sendData, resultDelegate, errorDelegate);
    }

    static public void SendSetCharCount(string uid, int count, NetworkLib.ResultDelegate resultDelegate = null, NetworkLib.ErrorDelegate errorDelegate = null)
    {
        JsonData sendData = new JsonData();
        sendData["UID"] = uid;
        sendData["DATA"] = count;

        Inst.Send("set_char_count.php", sendData, resultDelegate, errorDelegate);
    }
    
    static public void SendSetFriendCount(string uid, int count, NetworkLib.ResultDelegate resultDelegate = null, NetworkLib.ErrorDelegate errorDelegate = null)
    {
        JsonData sendData = new JsonData();
        sendData["UID"] = uid;
        sendData["DATA"] = count;
        
        Inst.Send("set_friend_count.php", sendData, resultDelegate, errorDelegate);
    }

    static public void SendSetGachaCount(string uid, int count, NetworkLib.ResultDelegate resultDelegate = null, NetworkLib.ErrorDelegate errorDelegate = null)
    {
        JsonData sendData = new JsonData();
        sendData["UID"] = uid;
        sendData["DATA"] = count;

        Inst.Send("set_gacha_count.php", sendData, resultDelegate, errorDelegate);
    }

    private void InitData ()
    {
        if (isInit == false) {
            isInit = true;
            networkLib = new NetworkLib (mainPath);
        }
    }

    private void Send(string path, LitJson.JsonData data, NetworkLib.ResultDelegate resultDelegate = null, NetworkLib.ErrorDelegate errorDelegate = null)
    {
        if(networkLib != null)
        {
            networkLib.send(this, path, data, resultDelegate, errorDelegate);
        }
        else{
            Debug.Log("networkLib==null");
        }
    }

    private int GetOS()
    {
        int os = 0;

        #if UNITY_ANDROID && !UNITY_EDITOR
        os = 0;
        #elif UNITY_IOS
        os = 1;
        #endif

        return os;
    }
}
