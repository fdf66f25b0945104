// Stand-in for the Unity engine: Component, Behaviour and the Transform tree (positions are stored values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go?.transform;

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
		public T[] GetComponentsInParent<T>(bool includeInactive) => go.GetComponentsInParent<T>(includeInactive);

		internal virtual void ResetForCopy()
		{
			go = null;
			destroyed = false;
		}
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (this is MonoBehaviour b && b.awoken && Alive(this) && go.activeInHierarchy)
					Host.Send(b, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled => m_enabled && Alive(this) && go.activeInHierarchy;
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 position
		{
			// The getter adds the parent's position only, ignoring the parent's rotation and
			// scale, unlike Unity. For example, a child at local (1,0,0) under a parent scaled by
			// 2 reports 1 here, not Unity's 2. The setter undoes only that offset.
			get { return parentField == null ? localPosition : parentField.position + localPosition; }
			set { localPosition = parentField == null ? value : value - parentField.position; }
		}
		public Quaternion rotation
		{
			get { return parentField == null ? localRotation : parentField.rotation * localRotation; }
			set { localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
		}
		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
		}
		public Vector3 lossyScale
		{
			get
			{
				var s = localScale;
				if (parentField == null) return s;
				var p = parentField.lossyScale;
				return new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
			}
		}

		public Transform parent
		{
			get { return parentField; }
			set { SetParent(value); }
		}
		public Transform root => parentField == null ? this : parentField.root;
		public int childCount => children.Count;

		public void SetParent(Transform parent) => SetParent(parent, true);
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			var tree = Tree();
			var before = tree.Select(g => g.activeInHierarchy).ToArray();
			Attach(parent, worldPositionStays);
			GameObject.ActivationChanged(tree, before);
		}

		internal void Attach(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, parentField)) return;
			for (var p = parent; p != null; p = p.parentField)
				if (ReferenceEquals(p, this)) return;
			var pos = position;
			var rot = rotation;
			Detach();
			parentField = parent;
			parent?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
		}

		internal void Detach()
		{
			parentField?.children.Remove(this);
			parentField = null;
		}

		public Transform GetChild(int index) => children[index];
		public void SetAsFirstSibling() => MoveInParent(0);
		public void SetAsLastSibling() => MoveInParent(-1);
		void MoveInParent(int index)
		{
			if (parentField == null) return;
			var list = parentField.children;
			list.Remove(this);
			list.Insert(index < 0 ? list.Count : index, this);
		}

		// Finds a child (active or not) by name, or a descendant by a path "a/b".
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		// This object and all below it, parents before children.
		internal List<GameObject> Tree()
		{
			var list = new List<GameObject>();
			Collect(list);
			return list;
		}
		void Collect(List<GameObject> list)
		{
			list.Add(gameObject);
			foreach (var c in children) c.Collect(list);
		}

		internal virtual void CopyFrom(Transform t)
		{
			localPosition = t.localPosition;
			localRotation = t.localRotation;
			localScale = t.localScale;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
		/// <summary>
		/// The rect is always centred on the pivot, as if the pivot were (0.5, 0.5), and it ignores
		/// anchors. Unity computes rect from pivot, anchors and sizeDelta.
		/// </summary>
		public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

		internal override void CopyFrom(Transform t)
		{
			base.CopyFrom(t);
			if (t is RectTransform r) sizeDelta = r.sizeDelta;
		}
	}
}
