// Stand-in for the Unity engine (not Unity): Transform and RectTransform (hierarchy, sibling order,
// positions through the parents' position, rotation and scale, plain rect geometry; no layout).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		[SerializeField] internal Vector3 m_localPosition;
		[SerializeField] internal Quaternion m_localRotation = Quaternion.identity;
		[SerializeField] internal Vector3 m_localScale = Vector3.one;
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public int childCount { get { return m_children.Count; } }

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, position);
			return m_parent == null ? p : m_parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = m_parent == null ? position : m_parent.InverseTransformPoint(position);
			p = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
			return new Vector3(Divide(p.x, m_localScale.x), Divide(p.y, m_localScale.y), Divide(p.z, m_localScale.z));
		}

		private static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_parent)
			{
				return;
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = m_gameObject.activeInHierarchy;
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = parent;
			if (parent != null)
			{
				parent.m_children.Add(this);
				if (parent.m_gameObject.m_template)
				{
					Engine.MarkTemplate(m_gameObject);
				}
			}
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
				m_localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
			Engine.OnHierarchyActiveChanged(m_gameObject, wasActive);
		}

		/// <summary>
		/// A root transform always reports sibling index 0 in this stub, and SetSiblingIndex leaves
		/// a root in place. Unity, by contrast, keeps and changes the order of root objects within
		/// their scene.
		/// </summary>
		public int GetSiblingIndex() { return m_parent == null ? 0 : m_parent.m_children.IndexOf(this); }
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void SetSiblingIndex(int index)
		{
			if (m_parent == null)
			{
				return;
			}
			List<Transform> siblings = m_parent.m_children;
			siblings.Remove(this);
			siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
		}

		public Transform Find(string n)
		{
			string[] path = n.Split(new[] { '/' }, 2);
			foreach (Transform child in m_children)
			{
				if (child.name == path[0])
				{
					Transform found = path.Length > 1 ? child.Find(path[1]) : child;
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}

		// Unity turns a Transform into a RectTransform when a UI component is added.
		internal RectTransform ReplaceWithRect()
		{
			RectTransform rect = new RectTransform();
			rect.m_localPosition = m_localPosition;
			rect.m_localRotation = m_localRotation;
			rect.m_localScale = m_localScale;
			rect.m_parent = m_parent;
			rect.m_children.AddRange(m_children);
			foreach (Transform child in m_children)
			{
				child.m_parent = rect;
			}
			if (m_parent != null)
			{
				m_parent.m_children[m_parent.m_children.IndexOf(this)] = rect;
			}
			GameObject go = m_gameObject;
			rect.m_gameObject = go;
			go.m_components[go.m_components.IndexOf(this)] = rect;
			go.m_transform = rect;
			m_destroyed = true;
			return rect;
		}
	}

	public sealed class RectTransform : Transform
	{
		[SerializeField] internal Vector2 m_sizeDelta = new Vector2(100f, 100f);
		[SerializeField] internal Vector2 m_pivot = new Vector2(0.5f, 0.5f);

		public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
		public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }

		public Rect rect
		{
			get { return new Rect(-m_pivot.x * m_sizeDelta.x, -m_pivot.y * m_sizeDelta.y, m_sizeDelta.x, m_sizeDelta.y); }
		}

		// Bottom-left, top-left, top-right, bottom-right, in world space.
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}
	}
}
