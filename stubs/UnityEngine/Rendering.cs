// Stand-in for the engine's cameras, art, sound and particles. Nothing is drawn or heard: these
// hold the values the game sets, and the camera converts screen points as the engine does.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public Color backgroundColor;
		public float orthographicSize = 5;
		public Rect rect = new Rect(0, 0, 1, 1);

		internal Rect pixelRect {
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
		}

		/// <summary>
		/// This always maps as an orthographic camera facing +z and ignores the camera's rotation
		/// and projection mode, which the engine's version takes into account.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Rect r = pixelRect;
			float aspect = r.width / r.height;
			Vector3 c = transform.position;
			return new Vector3(
				c.x + ((p.x - r.x) / r.width * 2 - 1) * orthographicSize * aspect,
				c.y + ((p.y - r.y) / r.height * 2 - 1) * orthographicSize,
				c.z + p.z);
		}
	}

	public class Texture : Object { }

	public class Sprite : Object
	{
		public Rect rect = new Rect(0, 0, 100, 100);
		public float pixelsPerUnit = 100;
	}

	public class Font : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class ParticleSystem : Component
	{
		internal bool playing;
		internal Color startColor = Color.white;

		public struct MainModule
		{
			internal ParticleSystem ps;
			public MinMaxGradient startColor { set { ps.startColor = value.color; } }
		}

		public struct MinMaxGradient
		{
			public Color color;
			public static implicit operator MinMaxGradient(Color c) { return new MinMaxGradient { color = c }; }
		}

		public MainModule main { get { return new MainModule { ps = this }; } }
		/// <summary>
		/// Only this system's flag changes, while the engine's Play also plays child systems by
		/// default.
		/// </summary>
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute;
		public float pitch = 1;
		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
