// Stand-in for UnityEngine.Object: names, null-like destroyed objects, Destroy, Instantiate's serializer-like copy, FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public class Object {
		string m_Name;
		internal bool destroyed;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		public static implicit operator bool (Object o){ return (object)o != null && !o.destroyed; }
		public static bool operator == (Object a, Object b){
			bool an = !a, bn = !b;
			return an || bn ? an && bn : (object)a == (object)b;
		}
		public static bool operator != (Object a, Object b){ return !(a == b); }
		public override bool Equals (object o){ return this == o as Object; }
		public override int GetHashCode (){ return RuntimeHelpers.GetHashCode (this); }

		// at the end of the frame, or t seconds of game time later
		public static void Destroy (Object obj, float t = 0){
			if (t > 0) Engine.timed.Add (new KeyValuePair<Object, float> (obj, Time.time + t));
			else Engine.doomed.Add (obj);
		}
		public static void DestroyImmediate (Object obj){ Engine.DestroyNow (obj); }

		public static void DontDestroyOnLoad (Object target){
			GameObject g = target as GameObject ?? ((Component)target).gameObject;
			g.keep = true;
		}

		public static Object[] FindObjectsOfType (Type type){
			List<Object> r = new List<Object> ();
			foreach (GameObject g in Engine.objects){
				if (!g.Live) continue;
				if (type.IsInstanceOfType (g)) r.Add (g);
				foreach (Component c in g.comps) if (type.IsInstanceOfType (c)) r.Add (c);
			}
			Array a = Array.CreateInstance (type, r.Count);
			for (int i = 0; i < r.Count; i++) a.SetValue (r[i], i);
			return (Object[])a;
		}
		public static Object FindObjectOfType (Type type){
			Object[] a = FindObjectsOfType (type);
			return a.Length > 0 ? a[0] : null;
		}

		public static Object Instantiate (Object original){ return Clone (original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation){ return Clone (original, true, position, rotation); }

		// Like Unity's serializer: a new instance of each component (initialisers run), its public and [SerializeField]
		// fields copied, arrays, lists and [Serializable] classes deep, references into the copied hierarchy remapped.
		// Engine types (this assembly) copy all their fields but [NonSerialized] ones; assets (Mesh, Material) are shared.
		static Object Clone (Object original, bool pose, Vector3 position, Quaternion rotation){
			Dictionary<object, object> map = new Dictionary<object, object> (ReferenceEqualityComparer.Instance);
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (src == null){
				Object a = (Object)RuntimeHelpers.GetUninitializedObject (original.GetType ());
				map[original] = a;
				Fields (original, a, null, map);
				a.name = original.name + "(Clone)";
				return a;
			}
			List<Component> pairs = new List<Component> ();
			GameObject root = Tree (src, null, map, pairs);
			for (int i = 0; i < pairs.Count; i += 2) Fields (pairs[i], pairs[i + 1], typeof (Component), map);
			root.name = src.name + "(Clone)";
			if (pose){
				root.transform.localPosition = position;
				root.transform.localRotation = rotation;
			}
			foreach (object o in map.Values) if (o is GameObject) Engine.Wake ((GameObject)o);
			return (Object)map[original];
		}

		static GameObject Tree (GameObject s, Transform parent, Dictionary<object, object> map, List<Component> pairs){
			GameObject g = new GameObject (s.name);
			g.tag = s.tag;
			g.layer = s.layer;
			g.act = s.act;
			Transform a = s.transform, b = g.transform;
			map[s] = g;
			map[a] = b;
			// The root of the clone has no parent, so these local values become its world pose:
			// cloning a child object without a position puts the copy at the child's local pose in
			// world space, unlike Unity, which keeps the original's world position, rotation and
			// scale.
			b.localPosition = a.localPosition;
			b.localRotation = a.localRotation;
			b.localScale = a.localScale;
			if (parent != null){
				b.p = parent;
				parent.kids.Add (b);
			}
			foreach (Component c in s.comps){
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance (c.GetType (), true);
				n.go = g;
				g.comps.Add (n);
				map[c] = n;
				pairs.Add (c);
				pairs.Add (n);
			}
			foreach (Transform k in a.kids) Tree (k.gameObject, b, map, pairs);
			return g;
		}

		static readonly object Skip = new object ();

		static void Fields (object a, object b, Type stop, Dictionary<object, object> map){
			for (Type t = a.GetType (); t != stop && t != null; t = t.BaseType){
				bool eng = t.Assembly == typeof (Object).Assembly;
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)){
					if (f.IsDefined (typeof (NonSerializedAttribute), false)) continue;
					if (!eng && (f.IsInitOnly || !f.IsPublic && !f.IsDefined (typeof (SerializeField), false))) continue;
					object v = Val (f.GetValue (a), eng, map);
					if (v != Skip) f.SetValue (b, v);
				}
			}
		}

		static object Val (object v, bool eng, Dictionary<object, object> map){
			// A null field of a [Serializable] class stays null in the copy here, unlike Unity's
			// serializer, which gives such a field a new instance.
			if (v == null || v is string || v.GetType ().IsValueType) return v;
			object m;
			if (map.TryGetValue (v, out m)) return m;
			if (v is Object) return v;
			Type t = v.GetType ();
			if (t.IsArray){
				Array a = (Array)v;
				if (t.GetElementType ().IsValueType) return a.Clone ();
				Array c = Array.CreateInstance (t.GetElementType (), a.Length);
				for (int i = 0; i < a.Length; i++){
					object e = Val (a.GetValue (i), eng, map);
					if (e == Skip) return Skip;
					c.SetValue (e, i);
				}
				return c;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>)){
				IList l = (IList)Activator.CreateInstance (t);
				foreach (object o in (IList)v){
					object e = Val (o, eng, map);
					if (e == Skip) return Skip;
					l.Add (e);
				}
				return l;
			}
			if (eng && v is IDictionary){
				IDictionary d = (IDictionary)Activator.CreateInstance (t);
				foreach (DictionaryEntry e in (IDictionary)v) d[Val (e.Key, eng, map)] = Val (e.Value, eng, map);
				return d;
			}
			if (eng ? t.Assembly == typeof (Object).Assembly : t.IsDefined (typeof (SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith ("System")){
				object n = eng ? RuntimeHelpers.GetUninitializedObject (t) : Activator.CreateInstance (t, true);
				if (eng) map[v] = n;
				Fields (v, n, null, map);
				return n;
			}
			return eng ? v : Skip;
		}
	}
}
