// Stand-in for Unity's 2D physics, kept plain: bodies, box and circle colliders, joints, queries and contact
// messages; no gravity and no collision response (see DESIGN.md).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity, centerOfMass;
		public float angularVelocity, mass = 1;
		public bool fixedAngle;
		bool kinematic, moveSet, turnSet;
		Vector2 force, moveTo;
		float torque, turnTo;

		public Rigidbody2D() { Physics2D.Hook(); }

		/// <summary>A body made kinematic stops: its velocities are cleared and only moves put it elsewhere.</summary>
		public bool isKinematic
		{
			get => kinematic;
			set { kinematic = value; if (value) { velocity = Vector2.zero; angularVelocity = 0; } }
		}
		public Vector2 position { get => transform.position; set => Place(value); }
		public float rotation { get => transform.eulerAngles.z; set => transform.rotation = Quaternion.Euler(0, 0, value); }

		/// <summary>Force acts over the next step (velocity += f / mass * dt), Impulse at once; none on kinematic bodies.</summary>
		public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
		{
			if (kinematic) return;
			if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
		}
		/// <summary>As AddForce, on angularVelocity (degrees a second), with the inertia taken as the mass.</summary>
		public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force)
		{
			if (kinematic) return;
			if (mode == ForceMode2D.Impulse) angularVelocity += t / mass; else torque += t;
		}
		public void MovePosition(Vector2 p) { moveTo = p; moveSet = true; }
		public void MoveRotation(float angle) { turnTo = angle; turnSet = true; }

		void Place(Vector2 p) { transform.position = new Vector3(p.x, p.y, transform.position.z); }

		internal void Step(float dt)
		{
			if (!kinematic) { velocity += force / mass * dt; angularVelocity += torque / mass * dt; }
			force = Vector2.zero;
			torque = 0;
			if (moveSet) Place(moveTo);
			else if (!kinematic && velocity != Vector2.zero) Place(position + velocity * dt);
			if (turnSet) rotation = turnTo;
			else if (!kinematic && !fixedAngle && angularVelocity != 0) rotation += angularVelocity * dt;
			moveSet = turnSet = false;
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		public Collider2D() { Physics2D.Hook(); }

		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
		public bool OverlapPoint(Vector2 p) => this && enabled && gameObject.activeInHierarchy && Distance(p) <= 0;
		internal Vector2 center => transform.TransformPoint(offset);
		/// <summary>How far p lies outside the shape, in world units; 0 or less inside.</summary>
		internal virtual float Distance(Vector2 p) => float.PositiveInfinity;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		/// <summary>The box's corners in world space, so that rotation and scale count.</summary>
		internal Vector2[] Corners()
		{
			Vector2 h = size / 2;
			return new[] { P(-h.x, -h.y), P(h.x, -h.y), P(h.x, h.y), P(-h.x, h.y) };
		}
		Vector2 P(float x, float y) => transform.TransformPoint(new Vector2(offset.x + x, offset.y + y));
		internal override float Distance(Vector2 p) => Physics2D.PolyDistance(Corners(), p);
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float worldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
		internal override float Distance(Vector2 p) => (p - center).magnitude - worldRadius;
	}

	/// <summary>Joints hold their settings; only SpringJoint2D acts. A joint's own body is the Rigidbody2D on its object.</summary>
	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
		public bool collideConnected;
		public Vector2 anchor, connectedAnchor;

		public Joint2D() { Physics2D.Hook(); }

		public virtual Vector2 GetReactionForce(float timeStep) => Vector2.zero;
	}

	public class HingeJoint2D : Joint2D { }

	public class SpringJoint2D : Joint2D
	{
		public float distance, frequency, dampingRatio;

		/// <summary>This joint's anchor minus the connected body's anchor, in world space.</summary>
		Vector2 Gap => (Vector2)transform.TransformPoint(anchor) - (Vector2)connectedBody.transform.TransformPoint(connectedAnchor);

		/// <summary>
		/// Each step moves a dynamic connected body by the part 2*pi*frequency*dt (all, when frequency is 0 or
		/// high) of the gap between the anchors. The stretch left (all of it on a kinematic body) is the reaction
		/// force: stretch * mass * timeStep^2, timeStep being the inverse step as in Unity, i.e. the force that would
		/// close it in one step.
		/// </summary>
		internal void Pull(float dt)
		{
			if (!connectedBody || connectedBody.isKinematic || !connectedBody.gameObject.activeInHierarchy) return;
			connectedBody.position += Gap * (frequency > 0 ? Mathf.Clamp01(2 * Mathf.PI * frequency * dt) : 1);
		}
		public override Vector2 GetReactionForce(float timeStep) =>
			connectedBody ? Gap * (connectedBody.mass * timeStep * timeStep) : Vector2.zero;
	}

	public class SliderJoint2D : Joint2D
	{
		/// <summary>The slide axis in world degrees.</summary>
		public float angle;
		public bool useLimits, useMotor;
		public JointTranslationLimits2D limits;
		public JointMotor2D motor;

		/// <summary>How far this joint's anchor lies from the connected anchor along the axis.</summary>
		public float jointTranslation
		{
			get
			{
				Vector2 to = connectedBody ? (Vector2)connectedBody.transform.TransformPoint(connectedAnchor) : connectedAnchor;
				float a = angle * Mathf.Deg2Rad;
				return Vector2.Dot((Vector2)transform.TransformPoint(anchor) - to, new Vector2(Mathf.Cos(a), Mathf.Sin(a)));
			}
		}
	}

	public struct JointTranslationLimits2D { public float min, max; }
	public struct JointMotor2D { public float motorSpeed, maxMotorTorque; }

	public struct ContactPoint2D { public Vector2 point; }

	public class Collision2D
	{
		public Collider2D collider { get; }
		public Rigidbody2D rigidbody { get; }
		public GameObject gameObject { get; }
		public Vector2 relativeVelocity { get; }
		public ContactPoint2D[] contacts { get; }

		/// <summary>What `me` meets: the other collider; one contact midway between the two centres.</summary>
		internal Collision2D(Collider2D me, Collider2D other)
		{
			collider = other;
			rigidbody = other.attachedRigidbody;
			gameObject = other.gameObject;
			Rigidbody2D mine = me.attachedRigidbody;
			relativeVelocity = (mine ? mine.velocity : Vector2.zero) - (rigidbody ? rigidbody.velocity : Vector2.zero);
			contacts = new[] { new ContactPoint2D { point = (me.center + other.center) / 2 } };
		}
	}

	public struct RaycastHit2D
	{
		public Vector2 point;
		public Collider2D collider;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider;
	}

	public static class Physics2D
	{
		class Contact { public Collider2D a, b; public bool trigger; }

		static bool hooked;
		static List<Contact> contacts = new List<Contact>();
		static readonly List<(Collider2D, Collider2D)> ignored = new List<(Collider2D, Collider2D)>();

		internal static void Hook()
		{
			if (hooked) return;
			hooked = true;
			World.PhysicsStep += Step;
			World.Reset += () => { contacts.Clear(); ignored.Clear(); };
		}

		static List<Collider2D> Live() => World.Active<Collider2D>().Where(c => c.enabled).ToList();

		public static Collider2D[] OverlapPointAll(Vector2 point) => Live().Where(c => c.Distance(point) <= 0).ToArray();
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => Live().Where(c => c.Distance(point) <= radius).ToArray();

		/// <summary>
		/// The ray meets each collider in the plane z of its transform; of those holding that point, the nearest in
		/// front of the origin wins. Nothing hit gives the default hit (point (0,0), no collider), as in Unity.
		/// </summary>
		public static RaycastHit2D GetRayIntersection(Ray ray)
		{
			RaycastHit2D hit = default(RaycastHit2D);
			if (Mathf.Abs(ray.direction.z) < 1e-6f) return hit;
			float best = float.PositiveInfinity;
			foreach (Collider2D c in Live())
			{
				float t = (c.transform.position.z - ray.origin.z) / ray.direction.z;
				Vector2 p = ray.GetPoint(t);
				if (t >= 0 && t < best && c.Distance(p) <= 0) { best = t; hit = new RaycastHit2D { point = p, collider = c }; }
			}
			return hit;
		}

		/// <summary>An ignored pair sends no contact messages.</summary>
		public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
		{
			ignored.RemoveAll(p => Same(p, a, b));
			if (ignore) ignored.Add((a, b));
		}

		static bool Same<T>((T, T) p, T a, T b) where T : class =>
			ReferenceEquals(p.Item1, a) && ReferenceEquals(p.Item2, b) || ReferenceEquals(p.Item1, b) && ReferenceEquals(p.Item2, a);

		internal static float PolyDistance(Vector2[] c, Vector2 p)
		{
			bool pos = true, neg = true;
			float d = float.PositiveInfinity;
			for (int i = 0; i < c.Length; i++)
			{
				Vector2 a = c[i], e = c[(i + 1) % c.Length] - a, w = p - a;
				float cross = e.x * w.y - e.y * w.x;
				pos &= cross >= 0;
				neg &= cross <= 0;
				float t = e.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(w, e) / e.sqrMagnitude) : 0;
				d = Mathf.Min(d, (w - e * t).magnitude);
			}
			return pos || neg ? 0 : d;
		}

		/// <summary>True when an edge normal of a separates the two convex polygons.</summary>
		static bool Apart(Vector2[] a, Vector2[] b)
		{
			for (int i = 0; i < a.Length; i++)
			{
				Vector2 e = a[(i + 1) % a.Length] - a[i], n = new Vector2(-e.y, e.x);
				float a0 = a.Min(v => Vector2.Dot(v, n)), a1 = a.Max(v => Vector2.Dot(v, n));
				float b0 = b.Min(v => Vector2.Dot(v, n)), b1 = b.Max(v => Vector2.Dot(v, n));
				if (a1 < b0 || b1 < a0) return true;
			}
			return false;
		}

		/// <summary>Shapes as polygon corners (boxes) or null (circles), with centre and bounding radius.</summary>
		static bool Touch(Vector2[] pa, Vector2 ca, float ra, Vector2[] pb, Vector2 cb, float rb)
		{
			if ((ca - cb).magnitude > ra + rb) return false;
			if (pa == null) return pb == null || PolyDistance(pb, ca) <= ra;
			if (pb == null) return PolyDistance(pa, cb) <= rb;
			return !Apart(pa, pb) && !Apart(pb, pa);
		}

		/// <summary>Moves bodies, pulls springs, then sends the contact messages that changed.</summary>
		static void Step(float dt)
		{
			foreach (Rigidbody2D rb in World.Active<Rigidbody2D>().ToList()) rb.Step(dt);
			foreach (SpringJoint2D j in World.Active<SpringJoint2D>().ToList()) if (j.enabled) j.Pull(dt);
			UpdateContacts();
		}

		/// <summary>
		/// Pairs count as in Unity: not on one body, not both static, a collision needs a dynamic body (a trigger any
		/// body), not ignored, not two bodies joined without collideConnected; then their shapes must overlap.
		/// Exits go to pairs that stopped, unless a collider was destroyed.
		/// </summary>
		static void UpdateContacts()
		{
			ignored.RemoveAll(p => !p.Item1 || !p.Item2);
			List<Collider2D> cols = Live();
			var joined = World.Active<Joint2D>().Where(j => j.enabled && !j.collideConnected && j.connectedBody)
				.Select(j => (j.GetComponent<Rigidbody2D>(), j.connectedBody)).ToList();
			Rigidbody2D[] bodies = cols.Select(c => c.attachedRigidbody).ToArray();
			Vector2[][] polys = cols.Select(c => (c as BoxCollider2D)?.Corners()).ToArray();
			Vector2[] centers = cols.Select(c => c.center).ToArray();
			float[] radii = cols.Select((c, i) => c is CircleCollider2D cc ? cc.worldRadius
				: polys[i] == null ? float.NegativeInfinity : polys[i].Max(v => (v - centers[i]).magnitude)).ToArray();
			var now = new List<Contact>();
			for (int i = 0; i < cols.Count; i++)
				for (int k = i + 1; k < cols.Count; k++)
				{
					Collider2D a = cols[i], b = cols[k];
					Rigidbody2D ra = bodies[i], rb = bodies[k];
					bool trigger = a.isTrigger || b.isTrigger;
					if (ra == rb || !trigger && (!ra || ra.isKinematic) && (!rb || rb.isKinematic)) continue;
					if (!Touch(polys[i], centers[i], radii[i], polys[k], centers[k], radii[k])) continue;
					if (ignored.Any(p => Same(p, a, b)) || joined.Any(p => Same(p, ra, rb))) continue;
					now.Add(contacts.FirstOrDefault(c => Same((c.a, c.b), a, b)) ?? new Contact { a = a, b = b, trigger = trigger });
				}
			List<Contact> old = contacts;
			contacts = now;
			foreach (Contact c in old) if (!now.Contains(c) && c.a && c.b) Send(c, "Exit2D");
			foreach (Contact c in now) if (!old.Contains(c)) Send(c, "Enter2D");
		}

		static void Send(Contact c, string kind)
		{
			Tell(c.a, c.b, c.trigger, kind);
			Tell(c.b, c.a, c.trigger, kind);
		}

		/// <summary>To the collider's object, and to its body's object when that is another; a trigger gets the other collider.</summary>
		static void Tell(Collider2D me, Collider2D other, bool trigger, string kind)
		{
			object arg = trigger ? other : (object)new Collision2D(me, other);
			string message = (trigger ? "OnTrigger" : "OnCollision") + kind;
			World.Send(me.gameObject, message, arg);
			Rigidbody2D rb = me.attachedRigidbody;
			if (rb && rb.gameObject != me.gameObject) World.Send(rb.gameObject, message, arg);
		}
	}
}
