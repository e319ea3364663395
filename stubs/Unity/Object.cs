// Stand-in for UnityEngine's object model: Object (null once destroyed), GameObject, Component,
// Behaviour, MonoBehaviour with coroutines, WaitForSeconds and HideInInspector.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		public static implicit operator bool (Object obj)
		{
			return !ReferenceEquals (obj, null) && !obj.destroyed;
		}

		public static bool operator == (Object a, Object b)
		{
			if (!a || !b) {
				return !a && !b;
			}
			return ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals (object other)
		{
			return other is Object obj ? this == obj : base.Equals (other);
		}

		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}

		public static void Destroy (Object obj, float t = 0f)
		{
			Host.Destroy (obj, t);
		}

		public static void DontDestroyOnLoad (Object target)
		{
			GameObject obj = target as GameObject ?? (target as Component)?.gameObject;
			obj.keep = true;
		}

		public static T Instantiate<T> (T original) where T : Object
		{
			// A GameObject is rebuilt by Host from its name rather than copied with its components
			// and children as in Unity. Any other Object gets a shallow field copy, so a cloned
			// Component shares its original's GameObject and is never added to it.
			return (T)original.Clone ();
		}

		internal virtual Object Clone ()
		{
			Object copy = (Object)MemberwiseClone ();
			copy.destroyed = false;
			return copy;
		}

		internal virtual void DestroyNow ()
		{
			destroyed = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		internal bool keep;
		internal bool placeholder;
		internal bool asset;

		public Transform transform { get; }
		public bool activeSelf { get; internal set; } = true;

		public GameObject (string name = "New Game Object")
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			Host.objects.Add (this);
		}

		internal GameObject (string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			transform = new Transform { gameObject = this };
		}

		public bool activeInHierarchy {
			get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T> () where T : Component
		{
			return (T)AddComponent (typeof(T));
		}

		public Component AddComponent (Type type)
		{
			Component component = (Component)Activator.CreateInstance (type);
			component.gameObject = this;
			components.Add (component);
			if (activeInHierarchy && component is MonoBehaviour behaviour) {
				behaviour.Enable (false);
			}
			return component;
		}

		public T GetComponent<T> () where T : Component
		{
			T found = components.OfType<T> ().FirstOrDefault ();
			// A placeholder object adds and returns a missing component, where Unity's
			// GetComponent returns null.
			if (found == null && placeholder) {
				found = AddComponent<T> ();
			}
			return found;
		}

		/// <summary>
		/// Inactive children are searched too, here and in GetComponentsInChildren, where Unity
		/// skips inactive objects by default.
		/// </summary>
		public T GetComponentInChildren<T> () where T : Component
		{
			T found = FindInChildren<T> ();
			return found != null || !placeholder ? found : AddComponent<T> ();
		}

		T FindInChildren<T> () where T : Component
		{
			T found = components.OfType<T> ().FirstOrDefault ();
			for (int i = 0; found == null && i < transform.children.Count; ++i) {
				found = transform.children [i].gameObject.FindInChildren<T> ();
			}
			return found;
		}

		public T[] GetComponentsInChildren<T> () where T : Component
		{
			return Hierarchy ().SelectMany (obj => obj.components.OfType<T> ()).ToArray ();
		}

		internal IEnumerable<GameObject> Hierarchy ()
		{
			return new[] { this }.Concat (transform.children.ToList ().SelectMany (child => child.gameObject.Hierarchy ()));
		}

		public void SetActive (bool value)
		{
			SetActive (value, true);
		}

		// start: run Start at once where it has not run (the host's own activations leave it to the frame)
		internal void SetActive (bool value, bool start)
		{
			if (activeSelf == value) {
				return;
			}
			activeSelf = value;
			// Deactivating calls no OnDisable here, unlike Unity; it only drops the hierarchy's
			// coroutines.
			if (!activeInHierarchy) {
				Host.routines.RemoveAll (routine => Hierarchy ().Contains (routine.owner.gameObject));
				return;
			}
			foreach (GameObject obj in Hierarchy ().Where (obj => obj.activeInHierarchy).ToList ()) {
				foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour> ().ToList ()) {
					behaviour.Enable (start);
				}
			}
		}

		public void SendMessage (string methodName, object value = null)
		{
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour> ().ToList ()) {
				Host.Call (behaviour, methodName, value);
			}
		}

		internal override Object Clone ()
		{
			return Host.InstantiatePrefab (name);
		}

		internal override void DestroyNow ()
		{
			foreach (GameObject obj in Hierarchy ().ToList ()) {
				obj.destroyed = true;
				Host.objects.Remove (obj);
				foreach (Component component in obj.components) {
					component.destroyed = true;
				}
			}
			transform.SetParent (null);
			Host.routines.RemoveAll (routine => routine.owner.destroyed);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public virtual Transform transform {
			get { return gameObject.transform; }
		}

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T> () where T : Component
		{
			return gameObject.GetComponent<T> ();
		}

		public T GetComponentInChildren<T> () where T : Component
		{
			return gameObject.GetComponentInChildren<T> ();
		}

		public T[] GetComponentsInChildren<T> () where T : Component
		{
			return gameObject.GetComponentsInChildren<T> ();
		}

		internal override void DestroyNow ()
		{
			destroyed = true;
			gameObject.components.Remove (this);
			Host.routines.RemoveAll (routine => routine.owner == this);
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain flag: setting it calls no OnEnable or OnDisable, unlike Unity.
		/// </summary>
		public bool enabled { get; set; } = true;
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float resumeAt;
		internal int frame;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		internal void Enable (bool start)
		{
			if (!awoken) {
				awoken = true;
				Host.Call (this, "Awake");
			}
			Host.Call (this, "OnEnable");
			// Unity runs Start just before the first Update, not during activation.
			if (start && !started) {
				started = true;
				Host.Call (this, "Start");
			}
		}

		public Coroutine StartCoroutine (IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine { owner = this, routine = routine };
			Host.routines.Add (coroutine);
			Host.Step (coroutine);
			return coroutine;
		}

		public Coroutine StartCoroutine (string methodName)
		{
			MethodInfo method = Host.FindMethod (GetType (), methodName);
			return StartCoroutine ((IEnumerator)method.Invoke (this, null));
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}

	[AttributeUsage (AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}
}
