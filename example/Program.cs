// The start: the host's part of the game (what Unity and its scene files do). It registers the scenes and
// prefabs, runs frames, feeds input from commands and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UObject = UnityEngine.Object;

public static partial class Program {
	// Commands, one a line (# comments), from the file named on the command line or from redirected standard
	// input, from the loading scene on (`wait 3` loads into the main menu). With none: shows the main menu and ends.
	public static void Main (string[] args){
		// Splitting on '\n' alone leaves a '\r' on Windows lines, and the Trim below removes it.
		string[] lines = args.Length > 0 ? File.ReadAllLines (args[0]) : Console.IsInputRedirected ? Console.In.ReadToEnd ().Split ('\n') : new string[0];
		List<string> commands = new List<string> ();
		foreach (string line in lines)
			if (line.Trim () != "" && !line.Trim ().StartsWith ("#"))
				commands.Add (line.Trim ());
		Boot (null);
		if (commands.Count == 0)
			Console.Write (Exec ("wait 3") + Show ());
		foreach (string c in commands){
			Console.WriteLine ("> " + c);
			Console.Write (Exec (c));
		}
	}

	// A fresh engine with the game's scenes and prefabs, in its loading scene (no frame run yet).
	// prefsFile: where PlayerPrefs keeps the progress (null: the engine's default file).
	public static void Boot (string prefsFile){
		Engine.Reset ();
		if (prefsFile != null)
			Engine.PrefsFile = prefsFile;
		Engine.Seed (1);
		Prefabs ();
		Scene ("loading", Loading);
		Scene ("newMenu", Menu);
		foreach (string kind in new[] { "cross", "freestyle", "tutorial", "sprint" }){
			Scene (kind, () => Track (kind));
		}
		Engine.LoadLevel ("loading");
	}

	// the scene loaded last
	public static string SceneName { get; private set; }

	static void Scene (string name, Action build){ Engine.RegisterScene (name, () => { SceneName = name; build (); }); }

	// One command; returns what it prints:
	//   wait s | press b | hold b | release b | axis name v | mouse x y
	//   click what | hover what   (an object's name, or the text its label shows)
	//   move dx dy (the player's bike, a metre a frame) | show | show name (an object by name)
	public static string Exec (string command){
		// A null separator splits on any whitespace. A count of 2 keeps the rest as one argument,
		// so "click More games" keeps its spaces.
		string[] parts = command.Trim ().Split ((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
		string arg = parts.Length > 1 ? parts[1].Trim () : "";
		// axis, mouse and move each read two words.
		string[] words = arg.Split ((char[])null, StringSplitOptions.RemoveEmptyEntries);
		switch (parts.Length > 0 ? parts[0] : ""){
			case "wait": Engine.Run (F (arg)); return "";
			case "press":
				Engine.SetButton (arg, true);
				// Down for exactly one 60 fps frame and then up, so scripts see both the press and
				// the release.
				Engine.Frame (1f / 60);
				Engine.SetButton (arg, false);
				return "";
			case "hold": Engine.SetButton (arg, true); return "";
			case "release": Engine.SetButton (arg, false); return "";
			case "axis": Engine.SetAxis (words[0], F (words[1])); return "";
			case "mouse": Engine.SetMouse (F (words[0]), F (words[1])); return "";
			case "click":
			case "hover":
				GameObject g = Target (arg);
				if (!g)
					return "no object: " + arg + "\n";
				if (parts[0] == "click")
					g.SendMessage ("OnClick", null, SendMessageOptions.DontRequireReceiver);
				else
					g.SendMessage ("OnHover", true, SendMessageOptions.DontRequireReceiver);
				return "";
			case "move": return Move (new Vector3 (F (words[0]), F (words[1]), 0));
			case "show": return arg == "" ? Show () : Describe (arg);
		}
		return "unknown command: " + command + "\n";
	}

	// The current screen, the texts of the active labels, then the HUD's texts.
	public static string Show (){
		StringBuilder s = new StringBuilder ();
		MenuControl m = Global.menuControl;
		s.Append ("[" + (m ? m.curScreen.ToString () : "-") + " in " + SceneName + "]\n");
		foreach (UILabel l in Labels ())
			s.Append ("  " + string.Join (" / ", Strip (l.text).Split ('\n', StringSplitOptions.RemoveEmptyEntries)) + "\n");
		List<string> hud = new List<string> ();
		foreach (TextWithShadow t in UObject.FindObjectsOfType (typeof (TextWithShadow)))
			if (t.text != "")
				hud.Add (t.text);
		if (hud.Count > 0)
			s.Append ("  hud: " + string.Join (" | ", hud) + "\n");
		return s.ToString ();
	}

	// a named object: where it is, its turn and size, and what its renderer, light, sounds and particles show
	static string Describe (string name){
		GameObject g = GameObject.Find (name);
		if (!g)
			return "no object: " + name + "\n";
		Transform t = g.transform;
		string s = name + ": at " + V (t.position) + " turned " + V (t.eulerAngles) + " size " + V (t.localScale);
		Renderer r = g.renderer;
		if (r)
			s += (r.enabled ? "" : " hidden") + " offset " + V (r.sharedMaterial.mainTextureOffset);
		SkinnedMeshRenderer sk = r as SkinnedMeshRenderer;
		if (sk)
			s += " colours " + string.Join (" ", Array.ConvertAll (sk.sharedMesh.colors, c => V (new Vector3 (c.r, c.g, c.b))));
		Light l = g.GetComponent<Light> ();
		if (l)
			s += " light " + l.intensity.ToString ("0.00", CultureInfo.InvariantCulture);
		if (t.audio && t.audio.clip)
			s += " sound " + t.audio.clip.name;
		if (t.audio && t.audio.oneShots.Count > 0)
			s += " one-shots " + string.Join (" ", t.audio.oneShots.ConvertAll (c => c.name));
		if (t.particleEmitter)
			s += " particles " + t.particleEmitter.particleCount;
		return s + "\n";
	}

	static string V (Vector2 v){ return V (new Vector3 (v.x, v.y, 0)); }

	static string V (Vector3 v){ return string.Format (CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", v.x, v.y, v.z); }

	static float F (string s){ return float.Parse (s, CultureInfo.InvariantCulture); }

	/// <summary>
	/// Removes NGUI colour tags, such as [-] and six-hex-digit ones, so matching sees only the
	/// words.
	/// </summary>
	static string Strip (string text){ return Regex.Replace (text, @"\[([0-9a-fA-F]{6}|-)\]", ""); }

	// labels on screen: active, enabled, not faded out, with a text
	static List<UILabel> Labels (){
		List<UILabel> r = new List<UILabel> ();
		foreach (UILabel l in UObject.FindObjectsOfType (typeof (UILabel)))
			if (l.enabled && l.color.a > 0.01f && l.text != "")
				r.Add (l);
		return r;
	}

	static bool Clickable (GameObject g){ return g.GetComponent<UIButtonMessage> () || g.GetComponent<UIAdvButton> (); }

	// by name, else the button whose label shows the text (or its first line)
	static GameObject Target (string what){
		GameObject g = GameObject.Find (what), found = null;
		if (g)
			return g;
		foreach (UILabel l in Labels ()){
			string t = Strip (l.text);
			// Matches the whole label, case ignored, or just its first line, so a two-line button
			// answers to its caption.
			if (!t.Equals (what, StringComparison.OrdinalIgnoreCase) && !t.Split ('\n')[0].Equals (what, StringComparison.OrdinalIgnoreCase))
				continue;
			g = l.gameObject;
			Transform p = g.transform.parent;
			// A label may sit on a child of its button, so the parent is tried too.
			if (!Clickable (g) && p && Clickable (p.gameObject))
				g = p.gameObject;
			if (Clickable (g))
				return g;
			// A matching label that is not clickable is kept only as a fallback; the first
			// clickable match wins.
			if (!found)
				found = g;
		}
		return found;
	}

	// the physics the stand-in leaves out: the bike rides d in steps of at most a metre, a frame each (each line
	// it crosses counts), and comes to rest there
	static string Move (Vector3 d){
		if (!Global.moto)
			return "no bike\n";
		// Each step is at most a metre. d = (2.5, 0, 0) gives n = 3 steps of 0.83 m with two
		// frames between them; a zero move is still one step.
		int n = Math.Max (1, (int)Math.Ceiling (d.magnitude));
		// Checked every step, since a frame run in between can leave no bike.
		for (int i = 1; i < n && Global.moto; i++){
			Shift (d / n, false);
			Engine.Frame (1f / 60);
		}
		if (Global.moto)
			Shift (d / n, true);
		return "";
	}

	// the bike shifts by d and stops, no lower than its rest height on the bike's (flat) ground, where (or within 1 cm
	// above it, as shapes touch) a bike not far from upright settles on both wheels (at the last step its suspension
	// at rest too); its joints hold its other bodies in their places. The rider, thrown off, shifts and stops too, no
	// lower than the ground
	static void Shift (Vector3 d, bool last){
		MotoControl moto = Global.moto;
		Vector3 p = moto.bodyRoot.position + d;
		// The rest pose comes from the bike prefab's own bodyRoot, carried into this bike's space.
		Transform restRoot = Global.instance.curBike.transform.Find ("bodyRoot");
		float restY = moto.transform.TransformPoint (restRoot.localPosition).y;
		moto.bodyRoot.position = new Vector3 (p.x, Mathf.Max (p.y, restY), p.z);
		// A dot above 0.85 means the bike leans less than about 32 degrees from upright. The extra
		// 1 cm lets a step that ends just above rest height still settle.
		if (p.y <= restY + 0.01f && Vector3.Dot (moto.bodyRoot.transform.up, Vector3.up) > 0.85f){
			moto.bodyRoot.rotation = moto.transform.rotation * restRoot.localRotation;
			if (last)
				foreach (string s in new[] { "bodySuspBack", "bodySuspFront" }){
					Transform part = moto.bodyRoot.transform.Find (s);
					part.localPosition = restRoot.Find (s).localPosition;
					part.localRotation = restRoot.Find (s).localRotation;
				}
		}
		moto.bodyRoot.velocity = moto.bodyRoot.angularVelocity = Vector3.zero;
		// A rider with no parent has been thrown off the bike.
		if (Global.rider && !Global.rider.transform.parent)
			foreach (Rigidbody b in Global.rider.GetComponentsInChildren<Rigidbody> ()){
				Vector3 q = b.position + d;
				b.position = new Vector3 (q.x, Mathf.Max (q.y, moto.transform.position.y), q.z);
				b.velocity = b.angularVelocity = Vector3.zero;
			}
	}
}
