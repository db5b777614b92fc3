// Stand-in for UnityEngine's PlayerPrefs: keys kept in a text file (Engine.PrefsFile), written at Save and at each frame's end.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {
	public static class PlayerPrefs {
		internal static string file = "PlayerPrefs.prefs";
		internal static Dictionary<string, object> data;
		static bool dirty;

		// one key a line: name, tab, i or f, tab, value
		static Dictionary<string, object> Loaded {
			get {
				if (data != null) return data;
				data = new Dictionary<string, object> ();
				dirty = false;
				if (File.Exists (file))
					foreach (string line in File.ReadAllLines (file)){
						string[] f = line.Split ('\t');
						if (f.Length == 3) data[f[0]] = f[1] == "i" ? int.Parse (f[2], CultureInfo.InvariantCulture) : (object)float.Parse (f[2], CultureInfo.InvariantCulture);
					}
				return data;
			}
		}

		/// <summary>
		/// Unlike Unity's PlayerPrefs, there is no GetInt or GetFloat overload without a default,
		/// and no strings, HasKey or DeleteKey.
		/// </summary>
		public static int GetInt (string key, int defaultValue){
			object v;
			return Loaded.TryGetValue (key, out v) && v is int ? (int)v : defaultValue;
		}
		public static float GetFloat (string key, float defaultValue){
			object v;
			return Loaded.TryGetValue (key, out v) && v is float ? (float)v : defaultValue;
		}
		public static void SetInt (string key, int value){
			Loaded[key] = value;
			dirty = true;
		}
		public static void SetFloat (string key, float value){
			Loaded[key] = value;
			dirty = true;
		}

		public static void Save (){
			StringBuilder s = new StringBuilder ();
			foreach (KeyValuePair<string, object> kv in Loaded)
				s.Append (kv.Key).Append (kv.Value is int ? "\ti\t" : "\tf\t")
					.Append (kv.Value is int ? ((int)kv.Value).ToString (CultureInfo.InvariantCulture) : ((float)kv.Value).ToString ("R", CultureInfo.InvariantCulture)).Append ('\n');
			File.WriteAllText (file, s.ToString ());
			dirty = false;
		}

		internal static void Flush (){
			if (dirty) Save ();
		}
	}
}
