// Part of the Player, the stand-in for the engine player: helpers that build the objects a scene or
// prefab would hold. Art is a blank placeholder: sprites and clips are names only.
using UnityEngine;

namespace Player
{
	static class Build
	{
		/// <summary>A new object under the parent, at its local origin.</summary>
		public static GameObject Obj(string name, GameObject parent = null)
		{
			var go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localScale = Vector3.one;
			}
			return go;
		}

		public static T Add<T>(GameObject parent, string name) where T : Component
		{
			return Obj(name, parent).AddComponent<T>();
		}

		public static UILabel Label(GameObject parent, string name, string text = "")
		{
			var label = Add<UILabel>(parent, name);
			label.text = text;
			return label;
		}

		public static UISprite Sprite(GameObject parent, string name, string spriteName = "blank")
		{
			var sprite = Add<UISprite>(parent, name);
			sprite.spriteName = spriteName;
			return sprite;
		}

		public static UIToggle Checkbox(GameObject parent, string name)
		{
			var toggle = Add<UIToggle>(parent, name);
			toggle.gameObject.AddComponent<UISprite>().spriteName = "checkbox";
			return toggle;
		}

		/// <summary>A button with a label; a click runs target.method(arg) as its onClick delegate.</summary>
		public static UIButton Button(GameObject parent, string name, MonoBehaviour target = null, string method = null, object arg = null, string text = null)
		{
			var go = Obj(name, parent);
			go.AddComponent<UISprite>().spriteName = "button";
			Label(go, "Label", text ?? name);
			var button = go.AddComponent<UIButton>();
			if (target != null)
			{
				var del = new EventDelegate(target, method);
				if (arg != null) del.parameters[0] = new EventDelegate.Parameter(arg);
				button.onClick.Add(del);
			}
			return button;
		}

		public static void Audio()
		{
			var go = new GameObject("AudioController");
			var audio = go.AddComponent<AudioController>();
			audio.musicAudioSource = go.AddComponent<AudioSource>();
			audio.musicAudioSource.clip = new AudioClip { name = "Music" };
			audio.engineAudioSource = go.AddComponent<AudioSource>();
			audio.engineAudioSource.clip = new AudioClip { name = "Engine" };
		}

		public static void MainCamera(Vector3 position)
		{
			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.transform.localPosition = position;
			camera.AddComponent<Camera>();
		}
	}
}
