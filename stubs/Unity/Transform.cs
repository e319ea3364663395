// Stand-in for UnityEngine.Transform: position = parent's position + localPosition, localScale,
// eulerAngles, SetParent, RotateAround about the z axis and InverseTransformPoint.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform> ();

		public Transform parent { get; private set; }
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = new Vector3 (1f, 1f, 1f);
		public Vector3 eulerAngles { get; set; }

		public override Transform transform {
			get { return this; }
		}

		public Vector3 position {
			// Unlike Unity, which also applies the parent's rotation and scale, this stub adds
			// only the parent's position.
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public void SetParent (Transform newParent)
		{
			Vector3 world = position;
			parent?.children.Remove (this);
			parent = newParent;
			parent?.children.Add (this);
			position = world;
		}

		public void RotateAround (Vector3 point, Vector3 axis, float angle)
		{
			// Unlike Unity, this stub turns only about the z axis and ignores the axis's x and y.
			float degrees = axis.z < 0 ? -angle : angle;
			float radians = degrees * Mathf.Deg2Rad;
			Vector3 offset = position - point;
			float cos = MathF.Cos (radians);
			float sin = MathF.Sin (radians);
			position = point + new Vector3 (offset.x * cos - offset.y * sin, offset.x * sin + offset.y * cos, offset.z);
			eulerAngles = new Vector3 (eulerAngles.x, eulerAngles.y, eulerAngles.z + degrees);
		}

		public Vector3 InverseTransformPoint (Vector3 point)
		{
			return point - position;
		}
	}

	public class RectTransform : Component
	{
		public Vector2 sizeDelta { get; set; }
	}
}
