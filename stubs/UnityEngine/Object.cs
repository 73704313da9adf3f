// Stand-in for Unity's object model: Object (with Unity's null test for destroyed objects), GameObject, Component,
// Behaviour, MonoBehaviour, Transform and RectTransform. The life cycle itself runs in Player.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string object_name = "";

		public string name
		{
			get { Component c = this as Component; return c != null ? c.gameObject.object_name : object_name; }
			set { Component c = this as Component; if (c != null) c.gameObject.object_name = value; else object_name = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool a_null = ReferenceEquals(a, null) || a.destroyed;
			bool b_null = ReferenceEquals(b, null) || b.destroyed;
			if (a_null || b_null) return a_null && b_null;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		/// <summary>
		/// Plain reference equality here, while Unity's Equals counts a destroyed object as equal
		/// to null, as its == does.
		/// </summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name; }

		// Destroyed at the end of the frame.
		public static void Destroy(Object obj)
		{
			if (!ReferenceEquals(obj, null)) Player.destroy_queue.Add(obj);
		}

		// A deep copy of the hierarchy; references inside the copy point at the copy.
		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Cloning.CloneObject(source, null, map);
			copy.name = source.name + "(Clone)";
			Cloning.CopyFields(map);
			Player.UpdateActivation(copy);
			return (T)map[original];
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active_self = true;
		internal bool is_asset;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Transform t = new Transform();
			t.game_object = this;
			this.components.Add(t);
			Player.Register(this);
			foreach (Type type in components) AddComponent(type);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active_self; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!active_self || destroyed) return false;
				Transform parent = transform.parent;
				return ReferenceEquals(parent, null) ? !is_asset : parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (active_self == value) return;
			active_self = value;
			Player.UpdateActivation(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				if (transform is RectTransform) return transform;
				RectTransform rt = new RectTransform();
				rt.TakeOver(transform);
				components[0] = rt;
				return rt;
			}
			Component c = (Component)Activator.CreateInstance(type);
			c.game_object = this;
			components.Add(c);
			if (c is MonoBehaviour) Player.UpdateActivation(this);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed) return (T)(object)c;
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed) found.Add((T)(object)c);
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] found = GetComponentsInChildren<T>(includeInactive);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			found.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, found);
		}

		// Calls the method on every MonoBehaviour of this object that has it.
		public void SendMessage(string methodName)
		{
			bool received = false;
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
			{
				MethodInfo m = mb.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (m == null) continue;
				received = true;
				Player.Invoke(mb, m);
			}
			// Logged as an ordinary message here, while Unity reports a message without a receiver
			// as an error.
			if (!received) Debug.Log("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		internal GameObject game_object;

		public GameObject gameObject { get { return game_object; } }
		public Transform transform { get { return game_object.transform; } }

		public T GetComponent<T>() { return game_object.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return game_object.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return game_object.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName) { game_object.SendMessage(methodName); }
	}

	public class Behaviour : Component
	{
		internal bool is_enabled = true;

		public bool enabled
		{
			get { return is_enabled; }
			set
			{
				if (is_enabled == value) return;
				is_enabled = value;
				Player.UpdateActivation(game_object);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, on_enabled, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine); }
		public void StopAllCoroutines() { Player.StopCoroutines(this); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parent_transform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal void TakeOver(Transform old)
		{
			game_object = old.game_object;
			localPosition = old.localPosition;
			localRotation = old.localRotation;
			localScale = old.localScale;
			children = old.children;
			foreach (Transform child in children) child.parent_transform = this;
			parent_transform = old.parent_transform;
			if (!ReferenceEquals(parent_transform, null)) parent_transform.children[parent_transform.children.IndexOf(old)] = this;
		}

		public Transform parent
		{
			get { return parent_transform; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			Vector3 world_position = position;
			Quaternion world_rotation = rotation;
			Vector3 world_scale = lossyScale;
			if (!ReferenceEquals(parent_transform, null)) parent_transform.children.Remove(this);
			parent_transform = newParent;
			if (!ReferenceEquals(newParent, null)) newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = world_position;
				rotation = world_rotation;
				Vector3 parent_scale = ReferenceEquals(newParent, null) ? Vector3.one : newParent.lossyScale;
				localScale = new Vector3(world_scale.x / parent_scale.x, world_scale.y / parent_scale.y, world_scale.z / parent_scale.z);
			}
			Player.UpdateActivation(game_object);
		}

		public int childCount { get { return children.Count; } }
		/// <summary>
		/// Iterates a snapshot taken when the loop starts, while Unity's enumerator reads children
		/// live by index, so reparenting during a loop behaves differently.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Vector3 lossyScale
		{
			get { return ReferenceEquals(parent_transform, null) ? localScale : Vector3.Scale(parent_transform.lossyScale, localScale); }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
			return ReferenceEquals(parent_transform, null) ? p : parent_transform.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = ReferenceEquals(parent_transform, null) ? point : parent_transform.InverseTransformPoint(point);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
		}

		public Vector3 position
		{
			get { return ReferenceEquals(parent_transform, null) ? localPosition : parent_transform.TransformPoint(localPosition); }
			set { localPosition = ReferenceEquals(parent_transform, null) ? value : parent_transform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return ReferenceEquals(parent_transform, null) ? localRotation : parent_transform.rotation * localRotation; }
			set { localRotation = ReferenceEquals(parent_transform, null) ? value : Quaternion.Inverse(parent_transform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } }
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// Four independent fields here, while in Unity these are linked properties, so setting one
		/// also changes the others and the rect.
		/// </summary>
		public Vector2 anchoredPosition = Vector2.zero;
		public Vector2 sizeDelta = Vector2.zero;
		public Vector2 offsetMin = Vector2.zero;
		public Vector2 offsetMax = Vector2.zero;
	}

	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : Attribute
	{
		/// <summary>
		/// The text is dropped, unlike Unity's attribute, which keeps it in its tooltip field.
		/// </summary>
		public TooltipAttribute(string tooltip) { }
	}

	// Instantiate's copy: objects and components anew, then the fields, with references into the original remapped.
	static class Cloning
	{
		internal static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.active_self = source.active_self;
			if (source.transform is RectTransform) copy.AddComponent<RectTransform>();
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.parent_transform = parent;
			if (!ReferenceEquals(parent, null)) parent.children.Add(copy.transform);
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType());
				cc.game_object = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children) CloneObject(child.gameObject, copy.transform, map);
			return copy;
		}

		internal static void CopyFields(Dictionary<Object, Object> map)
		{
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is GameObject) continue;
				if (pair.Key is Behaviour) ((Behaviour)pair.Value).is_enabled = ((Behaviour)pair.Key).is_enabled;
				for (Type type = pair.Key.GetType(); type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour); type = type.BaseType)
				{
					bool engine_type = type.Assembly == typeof(Object).Assembly;
					// Unlike Unity, every public script field is copied, including interface-typed
					// and [NonSerialized] ones, while private [SerializeField] fields are not.
					foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// Scripts keep their public (serialized) fields; the engine's own components keep their state.
						if (!(engine_type || f.IsPublic) || f.Name == "children" || f.Name == "parent_transform") continue;
						// UnityEvent fields are not copied at all, so the copy keeps whatever its
						// constructor gives, while Unity copies their persistent listeners.
						if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
						f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
					}
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (!ReferenceEquals(o, null)) return map.ContainsKey(o) ? map[o] : o;
			Array array = value as Array;
			// Lists and arrays of non-Object elements are returned as they are, so the copy and
			// the original share one instance, while Unity gives the copy its own.
			if (array == null || !typeof(Object).IsAssignableFrom(array.GetType().GetElementType())) return value;
			Array copy = (Array)array.Clone();
			for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
			return copy;
		}
	}
}
