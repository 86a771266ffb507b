// Stand-in for the Unity engine's services (UnityEngine): time, keys, saved preferences, resources,
// scene loading, the screen, the log, and the camera, light, sound and renderer components, which
// hold their values and play or draw nothing. Plain code written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get { return 0.02f * timeScale; } }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public enum KeyCode { None, UpArrow, DownArrow, RightArrow, LeftArrow, W, A, S, D }

	public static class Input
	{
		public static bool GetKey(KeyCode key) { return Engine.keys.Contains(key); }
	}

	/// <summary>Kept in memory for the run; a missing key, or one saved as another type, reads as 0, 0f or "".</summary>
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static int GetInt(string key) { return values.TryGetValue(key, out var v) && v is int i ? i : 0; }
		public static float GetFloat(string key) { return values.TryGetValue(key, out var v) && v is float f ? f : 0f; }
		public static string GetString(string key) { return values.TryGetValue(key, out var v) && v is string s ? s : string.Empty; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteAll() { values.Clear(); }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static Object Load(string path) { return assets.TryGetValue(path, out var asset) ? asset : null; }
	}

	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = string.Empty;
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		/// <summary>The scene loads at the end of the frame.</summary>
		public static void LoadLevel(string name) { Engine.RequestScene(name); }

		/// <summary>Prints the address; nothing is fetched.</summary>
		public static void OpenURL(string url) { Engine.log("[open url] " + url); }
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.log(message?.ToString()); }
		public static void LogError(object message) { Engine.log("[error] " + message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public class Camera : Behaviour
	{
		/// <summary>The camera tagged MainCamera.</summary>
		public static Camera main
		{
			get { var go = GameObject.FindWithTag("MainCamera"); return go is null ? null : go.GetComponent<Camera>(); }
		}
	}

	public class Light : Behaviour { }

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
	}

	[Serializable]
	public class Material
	{
		public Color color = Color.white;
	}

	public class MeshRenderer : Component
	{
		public Material material = new Material();
	}
}
