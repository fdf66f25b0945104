// Stand-in for the Unity engine: GameObject with its components, active state, tags and lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		bool m_active = true;
		bool asset;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			all.Add(this);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf => m_active;
		public bool activeInHierarchy => activeInTree && !transform.root.gameObject.asset;
		// Active as a prefab's part, too (GetComponentsInChildren on a prefab sees its active parts).
		bool activeInTree => m_active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInTree);
		/// <summary>
		/// Any string is accepted here, whereas Unity throws when a tag that is not defined in the
		/// project is set.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public void SetActive(bool value)
		{
			if (m_active == value) return;
			var tree = transform.Tree();
			var before = tree.Select(g => g.activeInHierarchy).ToArray();
			m_active = value;
			ActivationChanged(tree, before);
		}

		// Turns a root object into a prefab asset: active itself, yet outside the scene (no messages, not found,
		// kept over scene loads) until Instantiate copies it into the scene.
		internal void MakeAsset()
		{
			var tree = transform.Tree();
			var before = tree.Select(g => g.activeInHierarchy).ToArray();
			transform.Attach(null, true);
			asset = keepOnLoad = true;
			m_active = true;
			ActivationChanged(tree, before);
		}

		internal static void ActivationChanged(List<GameObject> tree, bool[] before)
		{
			var now = tree.Select(g => g.activeInHierarchy).ToArray();
			for (int i = 0; i < tree.Count; i++)
				if (now[i] && !before[i]) tree[i].BecameActive();
			for (int i = tree.Count - 1; i >= 0; i--)
				if (!now[i] && before[i]) tree[i].BecameInactive();
		}

		internal static void Activate(List<GameObject> tree)
		{
			foreach (var go in tree)
				if (go.activeInHierarchy) go.BecameActive();
		}

		void BecameActive()
		{
			// An animator starts its state afresh when its object comes alive, as in Unity.
			foreach (var a in components.OfType<Animator>()) a.Restart();
			foreach (var b in components.OfType<MonoBehaviour>().ToArray())
			{
				if (!Alive(b) || !activeInHierarchy) continue;
				b.Wake();
				if (Alive(b) && b.enabled && activeInHierarchy) Host.Send(b, "OnEnable");
			}
		}

		void BecameInactive()
		{
			foreach (var b in components.OfType<MonoBehaviour>().ToArray())
			{
				if (b.awoken && b.enabled) Host.Send(b, "OnDisable");
				b.StopAllCoroutines();
			}
		}

		// Components

		void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public T AddComponent<T>() => (T)(object)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
				return type == typeof(RectTransform) ? UseRectTransform() : transform;
			if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(type) || typeof(Canvas).IsAssignableFrom(type)) UseRectTransform();
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour b && activeInHierarchy)
			{
				b.Wake();
				if (Alive(b) && b.enabled && activeInHierarchy) Host.Send(b, "OnEnable");
			}
			return c;
		}

		// A UI object gets a RectTransform in place of its Transform, keeping its place in the tree.
		internal RectTransform UseRectTransform()
		{
			var old = transform;
			if (old is RectTransform r) return r;
			r = new RectTransform { go = this };
			r.CopyFrom(old);
			r.parentField = old.parentField;
			if (old.parentField != null) old.parentField.children[old.parentField.children.IndexOf(old)] = r;
			r.children.AddRange(old.children);
			foreach (var ch in r.children) ch.parentField = r;
			old.children.Clear();
			old.destroyed = true;
			components[0] = r;
			return r;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type)
		{
			if (type == typeof(RectTransform)) return transform as RectTransform;
			return components.FirstOrDefault(c => type.IsInstanceOfType(c) && Alive(c));
		}
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			foreach (var go in transform.Tree())
				if (includeInactive || go.activeInTree) list.AddRange(go.components.Where(c => Alive(c)).OfType<T>());
			return list.ToArray();
		}
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			for (var t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInTree) list.AddRange(t.gameObject.components.Where(c => Alive(c)).OfType<T>());
			return list.ToArray();
		}

		// Lookups over live, active objects

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				var path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (var go in all.ToArray())
					if (go.transform.parent == null && go.name == first && go.activeInHierarchy)
					{
						var t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			return all.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		}
		/// <summary>
		/// Any tag string is accepted here, and an unmatched one gives null, whereas Unity throws
		/// for a tag that is not defined in the project.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => all.FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

		// Destruction

		internal void DestroyTree()
		{
			if (destroyed) return;
			bool wasActive = activeInHierarchy;
			foreach (var child in transform.children.ToArray()) child.gameObject.DestroyTree();
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour b)
				{
					if (wasActive && b.awoken && b.enabled) Host.Send(b, "OnDisable");
					b.StopAllCoroutines();
				}
			foreach (var c in components.ToArray())
			{
				if (c is MonoBehaviour b && b.awoken) Host.Send(b, "OnDestroy");
				c.destroyed = true;
				if (c is MonoBehaviour mb) Host.Unregister(mb);
			}
			transform.Detach();
			destroyed = true;
			all.Remove(this);
		}

		internal void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour b)
			{
				if (b.awoken && b.enabled && activeInHierarchy) Host.Send(b, "OnDisable");
				b.StopAllCoroutines();
				if (b.awoken) Host.Send(b, "OnDestroy");
				Host.Unregister(b);
			}
			c.destroyed = true;
			components.Remove(c);
		}

		// Copy for Instantiate: the same tree with new objects; map holds original -> copy for every object.
		internal GameObject CopyTree(Dictionary<object, object> map)
		{
			var copy = new GameObject(name) { tag = tag, m_active = m_active };
			map[this] = copy;
			if (transform is RectTransform) copy.UseRectTransform();
			copy.transform.CopyFrom(transform);
			map[transform] = copy.transform;
			foreach (var c in components.Skip(1))
			{
				if (!Alive(c)) continue;
				var cc = (Component)c.CloneObject();
				cc.ResetForCopy();
				copy.Attach(cc);
				map[c] = cc;
			}
			foreach (var child in transform.children)
			{
				var cg = child.gameObject.CopyTree(map);
				cg.transform.parentField = copy.transform;
				copy.transform.children.Add(cg.transform);
			}
			return copy;
		}
	}
}
