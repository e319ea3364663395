// Stand-in for UnityEngine.UI, UnityEngine.EventSystems and UnityEngine.SceneManagement: the UI
// components' state, pointer events the host calls, and scene loading through the host's builders.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public float fillAmount { get; set; } = 1f;
	}

	public class Text : Behaviour
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}

	public class Button : Behaviour
	{
		public bool interactable { get; set; } = true;

		public Image image {
			get { return GetComponent<Image> (); }
		}

		public virtual void OnPointerClick (PointerEventData eventData)
		{
		}
	}

	public class ScrollRect : Behaviour
	{
		public float horizontalNormalizedPosition { get; set; }
		public Vector2 velocity { get; set; }
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown (PointerEventData eventData);
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// loads at the end of this frame: what DontDestroyOnLoad kept stays, then the scene's builder runs
		public static void LoadScene (string sceneName)
		{
			Host.LoadScene (sceneName);
		}
	}
}
