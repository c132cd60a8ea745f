// Stand-in for the Unity engine (not Unity's code): colliders as bounds, and Physics2D.LinecastAll,
// written from Unity's public documentation.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(transform.lossyScale, size);
				// These bounds ignore rotation and only scale the box about its centre, unlike
				// Unity, whose bounds are the world-axis box around the rotated collider.
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset = Vector2.zero;
		public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector3 c = transform.TransformPoint(offset);
				// Rotation is ignored here too, and LinecastAll tests these boxes, so a rotated
				// collider is hit where its unrotated box lies.
				return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(Mathf.Abs(s.x * size.x), Mathf.Abs(s.y * size.y), 0));
			}
		}
	}

	public struct RaycastHit2D
	{
		public Vector2 point { get; internal set; }
		public float distance { get; internal set; }
		public float fraction { get; internal set; }
		public Collider2D collider { get; internal set; }
	}

	public static class Physics2D
	{
		// the enabled colliders that the segment crosses, nearest first, each with the point where it enters
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector2 d = end - start;
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (!c.enabled) continue;
				Bounds b = c.bounds;
				float enter = 0, leave = 1;
				if (!Slab(start.x, d.x, b.min.x, b.max.x, ref enter, ref leave) || !Slab(start.y, d.y, b.min.y, b.max.y, ref enter, ref leave)) continue;
				hits.Add(new RaycastHit2D { point = start + d * enter, fraction = enter, distance = d.magnitude * enter, collider = c });
			}
			return hits.OrderBy(h => h.fraction).ToArray();
		}

		static bool Slab(float origin, float direction, float min, float max, ref float enter, ref float leave)
		{
			if (Mathf.Abs(direction) < 1e-9f) return origin >= min && origin <= max;
			float a = (min - origin) / direction, b = (max - origin) / direction;
			if (a > b) { float t = a; a = b; b = t; }
			enter = Mathf.Max(enter, a);
			leave = Mathf.Min(leave, b);
			return enter <= leave;
		}
	}
}
