// Stand-in for the Unity engine: Object with Unity's "fake null", Destroy, Instantiate and Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string m_name;
		internal bool destroyed;

		public string name
		{
			get { return this is Component c ? c.gameObject?.m_name : m_name; }
			set { if (this is Component c) { if (c.gameObject != null) c.gameObject.m_name = value; } else m_name = value; }
		}

		internal object CloneObject() => MemberwiseClone();

		internal static bool Alive(Object o) => (object)o != null && !o.destroyed;

		public static implicit operator bool(Object exists) => Alive(exists);
		public static bool operator ==(Object a, Object b)
		{
			bool an = !Alive(a), bn = !Alive(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => Alive(this) ? $"{name} ({GetType().FullName})" : "null";

		// Destroy

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			Host.ScheduleDestroy(obj, Time.time + t);
		}
		public static void DestroyObject(Object obj) => Destroy(obj);
		public static void DestroyImmediate(Object obj) => DestroyNow(obj);

		internal static void DestroyNow(Object obj)
		{
			if (!Alive(obj)) return;
			if (obj is GameObject go) go.DestroyTree();
			else if (obj is Component c)
			{
				if (c is Transform) { Debug.LogError("Destroying the Transform component is not allowed."); return; }
				c.gameObject.DestroyComponent(c);
			}
			else obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// This stub marks the root of the object's hierarchy even when a child is passed,
			// while Unity warns that DontDestroyOnLoad only works on root objects.
			if (Alive(go)) go.transform.root.gameObject.keepOnLoad = true;
		}

		// Instantiate

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace);
		public static T Instantiate<T>(T original) => (T)(object)Clone((Object)(object)original, null, true);
		public static T Instantiate<T>(T original, Transform parent) => (T)(object)Clone((Object)(object)original, parent, false);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) => (T)(object)Clone((Object)(object)original, parent, worldPositionStays);

		static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				// An object outside a hierarchy gets only a shallow field copy here, whereas Unity
				// copies its serialized data.
				var copy = (Object)original.MemberwiseClone();
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = srcGo.CopyTree(map);
			root.m_name = srcGo.m_name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Value is Component c && !(c is Transform)) CopyFields(pair.Key, c, map);
			var from = srcGo.transform;
			if (from.parent != null && (parent == null || worldPositionStays))
			{
				root.transform.localPosition = from.position;
				root.transform.localRotation = from.rotation;
			}
			if (parent != null) root.transform.Attach(parent, worldPositionStays);
			GameObject.Activate(root.transform.Tree());
			return original is GameObject ? root : (Object)map[original];
		}

		// Copies the fields of a component as Unity's serializer would: references into the copied hierarchy are
		// remapped, arrays, lists and [Serializable] objects are copied, events start without runtime listeners.
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			// Every instance field is copied, public or private, whether or not it is marked
			// [SerializeField] or [NonSerialized]; Unity's clone carries only serialized fields.
			for (var t = to.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum)
						f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (map.TryGetValue(v, out var done)) return done;
			var type = v.GetType();
			if (v is Events.UnityEventBase) return map[v] = Activator.CreateInstance(type);
			if (v is Array a)
			{
				var copy = (Array)a.Clone();
				map[v] = copy;
				if (!type.GetElementType().IsPrimitive)
					for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				map[v] = list;
				foreach (var e in (IList)v) list.Add(CopyValue(e, map));
				return list;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && !(v is IEnumerable))
			{
				var copy = memberwiseClone.Invoke(v, null);
				map[v] = copy;
				CopyFields(v, copy, map);
				return copy;
			}
			return v;
		}

		// Find

		public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
		public static Object FindObjectOfType(Type type) => Live(type).FirstOrDefault() as Object;
		public static T[] FindObjectsOfType<T>() => Live(typeof(T)).Cast<T>().ToArray();

		static IEnumerable<object> Live(Type type)
		{
			foreach (var go in GameObject.all.ToArray())
				if (go.activeInHierarchy)
				{
					if (type.IsInstanceOfType(go)) yield return go;
					foreach (var c in go.components.ToArray())
						if (type.IsInstanceOfType(c)) yield return c;
				}
		}
	}
}
