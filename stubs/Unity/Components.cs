// Stand-in for UnityEngine's built-in components and assets: Camera, renderers, Animator, audio,
// 2D physics (AddForce changes velocity; the host moves bodies and delivers collisions), sprites,
// textures and ICanvasRaycastFilter.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 4f;

		// the scene's camera
		public static Camera main {
			get { return Host.Find<Camera> (); }
		}
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class ParticleSystem : Component
	{
	}

	public class Animator : Behaviour
	{
		internal readonly List<string> triggers = new List<string> ();

		public void SetTrigger (string name)
		{
			triggers.Add (name);
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float pitch { get; set; } = 1f;
		public bool isPlaying { get; private set; }

		public void Play ()
		{
			isPlaying = clip != null;
			if (isPlaying) {
				Host.Sounds.Add (clip.name);
			}
		}

		public void Stop ()
		{
			isPlaying = false;
		}

		public void PlayOneShot (AudioClip clip)
		{
			Host.Sounds.Add (clip.name);
		}
	}

	public class Rigidbody2D : Component
	{
		// the fixed step over which AddForce acts on a body of mass 1
		const float fixedDeltaTime = 0.02f;

		public Vector2 velocity { get; set; }

		public void AddForce (Vector2 force)
		{
			// Velocity changes at once and mass is ignored, where Unity applies the force at the
			// next physics step divided by the body's mass.
			velocity = velocity + force * fixedDeltaTime;
		}
	}

	public class Collider2D : Behaviour
	{
	}

	public class BoxCollider2D : Collider2D
	{
	}

	public class Collision2D
	{
		public Collision2D (GameObject other)
		{
			gameObject = other;
		}

		public GameObject gameObject { get; }

		public Transform transform {
			get { return gameObject.transform; }
		}
	}

	public class Texture2D : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class Sprite : Object
	{
		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot)
		{
			// Rect and pivot are ignored; only the texture's name is kept.
			return new Sprite { name = texture.name };
		}
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid (Vector2 screenPoint, Camera eventCamera);
	}
}
