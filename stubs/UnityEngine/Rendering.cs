// Stand-in for UnityEngine's rendering: renderers, materials, meshes, camera, lights and GUI textures keep their values; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum SkinQuality { Bone1, Bone2 }
	public enum TextAnchor { MiddleLeft, MiddleRight }

	public class Texture : Object {}

	// properties by name; a texture's offset and scale under "<name>.offset" and "<name>.scale"
	public class Material : Object {
		Dictionary<string, object> props = new Dictionary<string, object> ();
		internal Renderer owner;	// the renderer whose own copy this is

		public Material (){}
		public Material (Material source){
			if (source == null) return;
			name = source.name;
			props = new Dictionary<string, object> (source.props);
		}

		T Get<T> (string key, T none){
			object v;
			return props.TryGetValue (key, out v) ? (T)v : none;
		}

		public Color color { get { return GetColor ("_Color"); } set { SetColor ("_Color", value); } }
		public Texture mainTexture { get { return Get<Texture> ("_MainTex", null); } set { props ["_MainTex"] = value; } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset ("_MainTex"); } set { SetTextureOffset ("_MainTex", value); } }

		public void SetColor (string name, Color value){ props [name] = value; }
		public Color GetColor (string name){ return Get (name, new Color ()); }
		public void SetFloat (string name, float value){ props [name] = value; }
		public void SetTextureOffset (string name, Vector2 offset){ props [name + ".offset"] = offset; }
		public Vector2 GetTextureOffset (string name){ return Get (name + ".offset", new Vector2 ()); }
		public void SetTextureScale (string name, Vector2 scale){ props [name + ".scale"] = scale; }
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material[] sharedMaterials = new Material [1];

		public Material sharedMaterial {
			get { return sharedMaterials.Length > 0 ? sharedMaterials [0] : null; }
			set { sharedMaterials [0] = value; }
		}

		// this renderer's own copies, made on first use, as Unity does
		public Material[] materials {
			get {
				for (int i = 0; i < sharedMaterials.Length; i++)
					if (sharedMaterials [i] == null || sharedMaterials [i].owner != this){
						// The copy keeps the source's name, where Unity adds " (Instance)" to the
						// names of the copies it makes.
						sharedMaterials [i] = new Material (sharedMaterials [i]);
						sharedMaterials [i].owner = this;
					}
				return (Material[])sharedMaterials.Clone ();
			}
			set { sharedMaterials = (Material[])value.Clone (); }
		}

		public Material material { get { return materials [0]; } }
	}

	public class MeshRenderer : Renderer {}
	public class TrailRenderer : Renderer {}

	public class SkinnedMeshRenderer : Renderer {
		public Mesh sharedMesh;
		public SkinQuality quality;
	}

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3 [0], normals = new Vector3 [0];
		public Color[] colors = new Color [0];

		// appends the meshes; their vertices are taken as they are (the game passes useMatrices false)
		public void CombineMeshes (CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices){
			// mergeSubMeshes is ignored as well. Only vertices, normals and colors are carried
			// over, since this mesh keeps no triangles or UVs.
			List<Vector3> v = new List<Vector3> (), n = new List<Vector3> ();
			List<Color> c = new List<Color> ();
			foreach (CombineInstance ci in combine){
				v.AddRange (ci.mesh.vertices);
				n.AddRange (ci.mesh.normals);
				c.AddRange (ci.mesh.colors);
			}
			vertices = v.ToArray ();
			normals = n.ToArray ();
			colors = c.ToArray ();
		}
	}

	public struct CombineInstance {
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	// a perspective camera of 60 degrees looking down its local z, over the Screen size
	public class Camera : Behaviour {
		/// <summary>
		/// A constant, unlike Unity's fieldOfView, which can be set. The projection here also
		/// ignores any viewport rect and uses the whole Screen.
		/// </summary>
		const float fieldOfView = 60;

		// the enabled camera tagged "MainCamera"
		public static Camera main {
			get {
				foreach (Object o in FindObjectsOfType (typeof (Camera))){
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		float HalfHeight (float z){ return (float)Math.Tan (fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }
		float Aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 WorldToViewportPoint (Vector3 position){
			Vector3 l = Quaternion.Inverse (transform.rotation) * (position - transform.position);
			float h = HalfHeight (l.z);
			return new Vector3 (0.5f + l.x / (h * Aspect) * 0.5f, 0.5f + l.y / h * 0.5f, l.z);
		}

		// z is the distance in front of the camera
		public Vector3 ScreenToWorldPoint (Vector3 position){
			float h = HalfHeight (position.z);
			Vector3 l = new Vector3 ((position.x / Screen.width * 2 - 1) * h * Aspect, (position.y / Screen.height * 2 - 1) * h, position.z);
			return transform.position + transform.rotation * l;
		}
	}

	public class Light : Behaviour {
		public Color color = Color.white;
		public float intensity = 1;
	}

	public class LensFlare : Behaviour {
		public float brightness = 1;
	}

	public class GUITexture : Behaviour {
		public Color color;
	}

	public static class QualitySettings {
		static int level;
		public static int antiAliasing;

		public static int GetQualityLevel (){ return level; }
		public static void SetQualityLevel (int index){ level = index; }
	}

	public class TextMesh : Component {
		public string text = "";
		public TextAnchor anchor;
	}
}
