// Stand-in for the Unity engine's Instantiate: a deep copy of a hierarchy and of its components'
// serialized fields, with references inside the copied hierarchy pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null) return CloneAsset(original);

			var map = new Dictionary<Object, Object>();
			GameObject copy = null;
			EngineLoop.Deferred(() =>
			{
				copy = CopyHierarchy(srcGo.transform, map);
				foreach (KeyValuePair<Object, Object> pair in map.ToArray())
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, pair.Key.GetType().Assembly == typeof(Object).Assembly);
				copy.name = srcGo.name + "(Clone)";
				Transform t = copy.transform;
				Transform src = srcGo.transform;
				var rt = t as RectTransform;
				if (position.HasValue)
				{
					t.SetParent(parent, false);
					t.position = position.Value;
					t.rotation = rotation.Value;
				}
				else if (parent != null && worldPositionStays)
				{
					t.localPos = src.position; t.localRot = src.rotation; t.localScl = src.lossyScale;
					t.SetParent(parent, true);
				}
				else t.SetParent(parent, false);
				if (copy.activeInHierarchy) EngineLoop.Activate(copy);
			});
			if (original is GameObject) return copy;
			return map[original];
		}

		static GameObject CopyHierarchy(Transform src, Dictionary<Object, Object> map)
		{
			GameObject s = src.gameObject;
			var g = new GameObject(s.name, src is RectTransform, true);
			g.tag = s.tag;
			g.layer = s.layer;
			g.active = s.active;
			map[s] = g;
			Transform t = g.transform;
			map[src] = t;
			t.localPos = src.localPos; t.localRot = src.localRot; t.localScl = src.localScl;
			var rs = src as RectTransform;
			if (rs != null)
			{
				var rt = (RectTransform)t;
				rt.anchorMin = rs.anchorMin; rt.anchorMax = rs.anchorMax; rt.pivot = rs.pivot; rt.size = rs.size;
			}
			foreach (Component c in s.components)
			{
				if (c is Transform || c.destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.children)
			{
				GameObject cg = CopyHierarchy(child, map);
				SceneManagement.SceneManager.RemoveRoot(cg);
				cg.transform.parentT = t;
				t.children.Add(cg.transform);
			}
			return g;
		}

		static Object CloneAsset(Object original)
		{
			// A material keeps its properties in a read-only table: its copy constructor copies them.
			var material = original as Material;
			if (material != null) return new Material(material) { name = original.name + "(Clone)" };
			var copy = (Object)FormatterServices.GetUninitializedObject(original.GetType());
			CopyFields(original, copy, new Dictionary<Object, Object>(), true);
			copy.destroyed = false;
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		/// <summary>Copies what the engine serializes: for scripts, public and [SerializeField] fields of
		/// serializable types; for the engine's own components, every field that is not [NonSerialized].</summary>
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool engineType)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) continue;
				bool engineField = f.DeclaringType.Assembly == typeof(Object).Assembly;
				if (!engineField && !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
				if (!engineField && !Serializable(f.FieldType)) continue;
				f.SetValue(dst, CopyValue(f.GetValue(src), map, 0, engineField));
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !typeof(Object).IsAssignableFrom(t)) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsGenericType) return typeof(Events.UnityEventBase).IsAssignableFrom(t);
			return t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth, bool engineField)
		{
			// A null field of a serializable class stays null in the copy here, while Unity's
			// serializer, which does not keep null for such inline classes, gives the copy a new
			// empty instance.
			if (v == null) return null;
			var o = v as Object;
			if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || depth > 8) return v;
			var d = v as Delegate;
			if (d != null) return RemapDelegate(d, map);
			var arr = v as Array;
			if (arr != null)
			{
				var na = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1, engineField), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth + 1, engineField));
				return nl;
			}
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
			if (engineField && !(v is Events.UnityEventBase) && t.Assembly != typeof(Object).Assembly) return v;
			if (!t.IsValueType && !Serializable(t)) return v;
			object copy = FormatterServices.GetUninitializedObject(t);
			foreach (FieldInfo f in Fields(t))
				if (!f.IsLiteral) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1, engineField));
			return copy;
		}

		static Delegate RemapDelegate(Delegate d, Dictionary<Object, Object> map)
		{
			Delegate result = null;
			foreach (Delegate single in d.GetInvocationList())
			{
				Delegate one = single;
				var target = single.Target as Object;
				Object mapped;
				if (target != null && map.TryGetValue(target, out mapped))
					one = Delegate.CreateDelegate(single.GetType(), mapped, single.Method);
				result = Delegate.Combine(result, one);
			}
			return result;
		}
	}
}
