// Stand-in for the Unity engine (UnityEngine): the hierarchy copy behind Object.Instantiate (serialization semantics).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Game components get Unity's serialization semantics: public (or [SerializeField]) non-static, non-[NonSerialized]
	// fields are copied; references into the cloned hierarchy are remapped; [Serializable] classes, arrays and List<T>
	// are deep-copied; anything else keeps the value of the new instance's initializer.
	// Engine components (declared in this assembly) copy their settings, remapping references; their readonly fields
	// hold run-time state that Unity does not serialize (an Animator's parameters, a Button's runtime listeners), so a
	// clone keeps its own new ones.
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly object Skip = new object();

		internal static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, false, src.transform is RectTransform, src.activeSelf);
			go.layer = src.layer;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.m_gameObject = go;
				go.components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.transform.children)
			{
				if (child.destroyed || child.m_gameObject.destroyed) continue;
				CloneHierarchy(child.m_gameObject, map).transform.SetParentInternal(go.transform);
			}
			return go;
		}

		internal static void CopyState(Dictionary<Object, Object> map)
		{
			foreach (var pair in map)
			{
				if (!(pair.Key is Component src)) continue;
				Component dst = (Component)pair.Value;
				dst.m_enabled = src.m_enabled;
				if (src is Transform st)
				{
					Transform dt = (Transform)dst;
					dt.m_localPosition = st.m_localPosition;
					dt.m_localRotation = st.m_localRotation;
					dt.m_localScale = st.m_localScale;
					if (st is RectTransform sr && dt is RectTransform dr)
					{
						dr.m_sizeDelta = sr.m_sizeDelta;
						dr.m_anchorMin = sr.m_anchorMin;
						dr.m_anchorMax = sr.m_anchorMax;
					}
					continue;
				}
				for (Type t = src.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(Fields))
					{
						if (f.IsLiteral) continue;
						object v = t.Assembly == engine ? EngineCopy(f, f.GetValue(src), map) : UserCopy(f, f.GetValue(src), map);
						if (v != Skip) f.SetValue(dst, v);
					}
				}
			}
		}

		static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static object UserCopy(FieldInfo f, object v, Dictionary<Object, Object> map)
		{
			return IsSerializedField(f) ? UserValue(v, f.FieldType, map) : Skip;
		}

		static object UserValue(object v, Type type, Dictionary<Object, Object> map)
		{
			if (typeof(Object).IsAssignableFrom(type)) return v is Object o && map.TryGetValue(o, out Object m) ? m : v;
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return v;
			if (type.IsValueType) return type.Assembly == engine || type.IsDefined(typeof(SerializableAttribute), false) ? v : Skip;
			if (v == null) return null;
			// Arrays of arrays and lists of lists are copied here through recursion, whereas
			// Unity's serializer does not serialize such nested collections, so a real clone does
			// not carry those fields over.
			if (type.IsArray && type.GetArrayRank() == 1)
			{
				Type et = type.GetElementType();
				Array a = (Array)v, r = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = UserValue(a.GetValue(i), et, map);
					if (e == Skip) return Skip;
					r.SetValue(e, i);
				}
				return r;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = type.GetGenericArguments()[0];
				IList r = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)v)
				{
					object e = UserValue(item, et, map);
					if (e == Skip) return Skip;
					r.Add(e);
				}
				return r;
			}
			if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly
				&& !typeof(Delegate).IsAssignableFrom(type))
			{
				// The copy is built as the value's runtime class, whereas Unity's serializer,
				// without [SerializeReference], rebuilds the field's declared class and drops a
				// subclass's extra fields.
				Type rt = v.GetType();
				object r = Activator.CreateInstance(rt, true);
				for (Type t = rt; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Fields))
					{
						if (f.IsLiteral) continue;
						object e = UserCopy(f, f.GetValue(v), map);
						if (e != Skip) f.SetValue(r, e);
					}
				return r;
			}
			return Skip;
		}

		static object EngineCopy(FieldInfo f, object v, Dictionary<Object, Object> map)
		{
			if (f.IsInitOnly) return Skip;
			return v is Object o && map.TryGetValue(o, out Object m) ? m : v;
		}
	}
}
