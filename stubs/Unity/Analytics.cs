// Stand-ins for TapjoyUnity (analytics) and TnkAd (ads): each call is logged with Debug.Log.
using UnityEngine;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static void SetUserID (string userId)
		{
			Debug.Log ("Tapjoy.SetUserID " + userId);
		}

		public static void SetUserLevel (int level)
		{
			Debug.Log ("Tapjoy.SetUserLevel " + level);
		}

		public static void TrackEvent (string category, string name, long value)
		{
			Debug.Log ("Tapjoy.TrackEvent " + category + " " + name + " " + value);
		}

		public static void TrackEvent (string category, string name, string parameter1, string parameter2, long value)
		{
			Debug.Log ("Tapjoy.TrackEvent " + category + " " + name + " " + parameter1 + " " + parameter2 + " " + value);
		}
	}
}

namespace TnkAd
{
	public class Plugin
	{
		public static Plugin Instance { get; } = new Plugin ();

		public void applicationStarted ()
		{
			Debug.Log ("TnkAd.applicationStarted");
		}
	}
}
