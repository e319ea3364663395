// Stand-in for UnityEngine's AndroidJavaClass/AndroidJavaObject: there is no Java VM. The AdWords
// plugin's GetAdsId and GetTrackingEnabled answer through SendMessage to the "PluginsControl" object,
// as the real plugin's UnitySendMessage does.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected readonly string className;

		public AndroidJavaObject (string className)
		{
			this.className = className;
		}

		public T GetStatic<T> (string fieldName)
		{
			return (T)Activator.CreateInstance (typeof(T), className + "." + fieldName);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		static readonly string adsId = Guid.NewGuid ().ToString ();

		public AndroidJavaClass (string className) : base (className)
		{
		}

		public void CallStatic (string methodName, params object[] args)
		{
			GameObject receiver = Host.Find ("PluginsControl");
			switch (methodName) {
			case "GetAdsId":
				receiver.SendMessage ("ReturnGetId", adsId);
				break;
			case "GetTrackingEnabled":
				receiver.SendMessage ("ReturnGetTrackingEnabled", "true");
				break;
			}
		}
	}
}
