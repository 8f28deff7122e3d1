// Unity engine stand-in: UnityEngine.Transform (hierarchy; local and world position, rotation and scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class Transform : Component, IEnumerable {
		// Serialized under Unity's names, so a scene line can set them.
		[SerializeField]
		internal Vector3 m_LocalPosition = Vector3.zero;
		[SerializeField]
		internal Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField]
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		// --- Hierarchy ---

		public Transform parent {
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public Transform root {
			get {
				Transform t = this;
				while (t.m_Parent != null)
					t = t.m_Parent;
				return t;
			}
		}

		public int childCount { get { return m_Children.Count; } }

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException in this stub, unlike
		/// Unity, which throws a UnityException for a child index out of bounds.
		/// </summary>
		public Transform GetChild(int index) {
			return m_Children[index];
		}

		public IEnumerator GetEnumerator() {
			return m_Children.ToArray().GetEnumerator();
		}

		public void SetParent(Transform parent, bool worldPositionStays) {
			if (parent == m_Parent)
				return;
			for (Transform t = parent; t != null; t = t.m_Parent)
				if (t == this) {
					Debug.LogError("Cannot make " + name + " a child of itself.");
					return;
				}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			GameObject go = m_GameObject;
			bool was = go.activeInHierarchy;
			Detach();
			if (parent != null)
				Attach(parent);
			if (worldPositionStays) {
				position = worldPosition;
				rotation = worldRotation;
				m_LocalScale = parent == null ? worldScale : Divide(worldScale, parent.lossyScale);
			}
			if (go.m_Dormant)
				return;
			bool now = go.activeInHierarchy;
			if (!was && now)
				Engine.Activate(go);
			else if (was && !now)
				Engine.Deactivate(go);
		}

		internal void Attach(Transform parent) {
			m_Parent = parent;
			parent.m_Children.Add(this);
		}

		internal void Detach() {
			if (m_Parent != null)
				m_Parent.m_Children.Remove(this);
			m_Parent = null;
		}

		// Puts another transform (a RectTransform) in this one's place in the GameObject and the hierarchy.
		internal void ReplaceWith(Transform t) {
			t.m_LocalPosition = m_LocalPosition;
			t.m_LocalRotation = m_LocalRotation;
			t.m_LocalScale = m_LocalScale;
			t.m_Parent = m_Parent;
			if (m_Parent != null)
				m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = t;
			t.m_Children.AddRange(m_Children);
			foreach (Transform child in m_Children)
				child.m_Parent = t;
			m_GameObject.m_Components[m_GameObject.m_Components.IndexOf(this)] = t;
			m_Destroyed = true;
		}

		// Finds a descendant by a '/' path of child names; ".." steps up to the parent.
		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				if (part == "..") {
					t = t.m_Parent;
					if (t == null)
						return null;
					continue;
				}
				Transform found = null;
				foreach (Transform child in t.m_Children)
					if (child.m_GameObject.m_Name == part) {
						found = child;
						break;
					}
				if (found == null)
					return null;
				t = found;
			}
			return t;
		}

		public Transform FindChild(string name) {
			return Find(name);
		}

		// --- Local values ---

		public Vector3 localPosition {
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation {
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale {
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles {
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		// --- World values ---

		public Vector3 position {
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// This stub multiplies the local scales axis by axis up the chain and ignores the parents'
		/// rotations. Unity derives lossyScale from the whole world matrix, so the two differ under
		/// a rotated parent with non-uniform scale.
		/// </summary>
		public Vector3 lossyScale {
			get { return m_Parent == null ? m_LocalScale : Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		/// <summary>
		/// Get-only in this stub, unlike Unity, where setting right turns the transform so that its
		/// x axis points along the given vector.
		/// </summary>
		public Vector3 right {
			get { return rotation * Vector3.right; }
		}

		/// <summary>
		/// Get-only in this stub, unlike Unity, where setting up turns the transform so that its y
		/// axis points along the given vector.
		/// </summary>
		public Vector3 up {
			get { return rotation * Vector3.up; }
		}

		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		public Vector3 TransformPoint(Vector3 point) {
			Vector3 p = m_LocalPosition + m_LocalRotation * Scale(m_LocalScale, point);
			return m_Parent == null ? p : m_Parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point) {
			Vector3 p = m_Parent == null ? point : m_Parent.InverseTransformPoint(point);
			return Divide(Inverse(m_LocalRotation) * (p - m_LocalPosition), m_LocalScale);
		}

		public Vector3 TransformDirection(Vector3 direction) {
			return rotation * direction;
		}

		public void LookAt(Vector3 worldPosition) {
			Vector3 direction = worldPosition - position;
			if (direction != Vector3.zero)
				rotation = Quaternion.LookRotation(direction, Vector3.up);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		static Quaternion Inverse(Quaternion q) {
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		static Vector3 Scale(Vector3 a, Vector3 b) {
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		static Vector3 Divide(Vector3 a, Vector3 b) {
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}
	}
}
