// The Player: the stand-in for the engine player. It registers the scenes and prefabs built in code,
// loads Garage, runs frames and takes typed commands on standard input, printing log lines and scene loads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static void Main()
		{
			Register();
			Application.LoadLevel("Garage");
			Engine.Frame();
			string line;
			// Frames run only when a command runs them: one frame for each input command and fifty
			// a second for wait, while show runs none. A Unity player runs frames on its own clock
			// instead.
			while ((line = Console.ReadLine()) != null)
			{
				if (Console.IsInputRedirected) Console.WriteLine("> " + line);
				if (!Execute(line)) break;
			}
		}

		/// <summary>The prefabs under Prefabs/, Garage, and one race scene under each track name that Constants saves.</summary>
		public static void Register()
		{
			Garage.RegisterPrefabs();
			Race.RegisterPrefabs();
			Engine.RegisterScene("Garage", Garage.Scene);
			// Each track scene is registered under the name PlayerPrefs holds for it when the
			// Player starts. A track name saved later has no scene here, and loading it logs the
			// build-settings error from Engine.RequestScene.
			foreach (string id in Constants.TRACK_IDS) Engine.RegisterScene(PlayerPrefs.GetString(id + Constants.TRACK_NAME), Race.Scene);
		}

		/// <summary>Runs one command line; false for quit. Input commands are followed by one frame.</summary>
		public static bool Execute(string line)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2);
			string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
			switch (words[0])
			{
				case "click": return Send(rest, "OnClick", null);
				case "press": return Send(rest, "OnPress", true);
				case "release": return Send(rest, "OnPress", false);
				case "key":
					string[] key = rest.Split(' ');
					if (key.Length == 2 && Enum.TryParse(key[0], true, out KeyCode code)) Engine.SetKey(code, key[1] == "down");
					else Console.WriteLine("usage: key KEYCODE down|up");
					Engine.Frame();
					return true;
				case "slide":
					int space = rest.LastIndexOf(' ');
					var slider = space < 0 ? null : GameObject.Find(rest.Substring(0, space))?.GetComponent<UISlider>();
					if (slider == null) Console.WriteLine("no active slider: " + rest);
					Engine.Frame(() => { if (slider != null) slider.value = float.Parse(rest.Substring(space + 1), CultureInfo.InvariantCulture); });
					return true;
				case "wait":
					Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
					return true;
				case "show":
					Show(rest);
					return true;
				case "quit": return false;
				case "": return true;
				default:
					Console.WriteLine("commands: click PATH, press PATH, release PATH, key KEYCODE down|up, slide PATH VALUE, wait SECONDS, show [PATH], quit");
					return true;
			}
		}

		static bool Send(string path, string message, object value)
		{
			var go = GameObject.Find(path);
			if (go == null || !go.activeInHierarchy) Console.WriteLine("no active object: " + path);
			Engine.Frame(() => go?.SendMessage(message, value));
			return true;
		}

		static void Show(string path)
		{
			IEnumerable<GameObject> tops = path == string.Empty
				? Engine.Roots()
				: new[] { GameObject.Find(path) }.Where(go => go != null);
			foreach (var go in tops) Show(go, 0);
		}

		static void Show(GameObject go, int depth)
		{
			if (!go.activeInHierarchy) return;
			Console.WriteLine(new string(' ', depth * 2) + go.name + Describe(go));
			foreach (Transform child in go.transform) Show(child.gameObject, depth + 1);
		}

		static string Describe(GameObject go)
		{
			var parts = new List<string>();
			var label = go.GetComponent<UILabel>();
			if (label != null) parts.Add("\"" + label.text + "\"");
			var sprite = go.GetComponent<UISprite>();
			if (sprite != null) parts.Add("sprite " + sprite.spriteName);
			var widget = go.GetComponent<UIWidget>();
			if (widget != null && (widget.color.r != 1f || widget.color.g != 1f || widget.color.b != 1f)) parts.Add("color " + Rgb(widget.color));
			var rect = go.GetComponent<UIRect>();
			if (rect != null && rect.alpha != 1f) parts.Add("alpha " + rect.alpha.ToString("0.##", CultureInfo.InvariantCulture));
			var button = go.GetComponent<UIButton>();
			if (button != null) parts.Add(button.isEnabled ? "enabled" : "disabled");
			var toggle = go.GetComponent<UIToggle>();
			if (toggle != null) parts.Add(toggle.value ? "on" : "off");
			var slider = go.GetComponent<UISlider>();
			if (slider != null) parts.Add("value " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
			if (go.transform.localScale.x != 1f && go.transform.parent != null) parts.Add("scale " + go.transform.localScale.x.ToString("0.##", CultureInfo.InvariantCulture));
			var car = go.GetComponent<Car>();
			if (car != null) parts.Add("acceleration " + car.acceleration + ", top speed " + car.topSpeed + ", handling " + car.handling);
			var control = go.GetComponent<CarControl>();
			if (control != null) parts.Add("speed " + control.currentSpeed.ToString("0.00", CultureInfo.InvariantCulture));
			var renderer = go.GetComponent<MeshRenderer>();
			if (renderer != null) parts.Add("paint " + Rgb(renderer.material.color));
			if (go.GetComponent<Collider>() != null || go.GetComponent<Camera>() != null) parts.Add("at " + go.transform.position);
			var light = go.GetComponent<Light>();
			if (light != null) parts.Add(light.enabled ? "light on" : "light off");
			foreach (var audio in go.GetComponents<AudioSource>()) parts.Add(audio.clip?.name + " volume " + audio.volume.ToString("0.##", CultureInfo.InvariantCulture) + (audio.isPlaying ? " playing" : ""));
			return parts.Count == 0 ? string.Empty : "  [" + string.Join(", ", parts) + "]";
		}

		static string Rgb(Color c)
		{
			return string.Join(" ", new[] { c.r, c.g, c.b }.Select(v => v.ToString("0.##", CultureInfo.InvariantCulture)));
		}
	}
}
