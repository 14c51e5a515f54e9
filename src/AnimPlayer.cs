using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprite-frame animations, advanced by OnUpdate with the game's delta time. A clip's duration
/// covers one pass over all its frames.
/// </summary>
public class AnimPlayer
{
	class Clip
	{
		public Sprite[] frames;
		public float duration;
		public TransparentRamp ramp;
	}

	Dictionary<string, Clip> clips = new Dictionary<string, Clip>();

	Clip curClip;
	string curName;
	int loops;
	bool hold;
	float time;

	public void Add(string name, Sprite[] frames, float duration, TransparentRamp ramp = TransparentRamp.None)
	{
		Clip clip = new Clip();
		clip.frames = frames;
		clip.duration = duration;
		clip.ramp = ramp;
		clips[name] = clip;
	}

	/// <summary>
	/// loops -1 repeats forever. When the loops run out, hold keeps the last frame, otherwise the
	/// first frame shows. Playing the clip that is already playing does nothing.
	/// </summary>
	public void Play(string name, int loops = -1, bool hold = false, float start = 0f)
	{
		if (name == curName)
			return;

		Clip clip;
		if (!clips.TryGetValue(name, out clip))
			return;

		curName = name;
		curClip = clip;
		this.loops = loops;
		this.hold = hold;
		time = start;
	}

	public void OnUpdate(SpriteRenderer sr)
	{
		if (curClip == null || curClip.frames == null || curClip.frames.Length == 0)
			return;

		time += Time.deltaTime;

		float pass = curClip.duration > 0f ? time / curClip.duration : 0f;
		int frameCount = curClip.frames.Length;
		int frame;
		float t;
		if (loops >= 0 && pass >= loops)
		{
			frame = hold ? frameCount - 1 : 0;
			t = hold ? 1f : 0f;
		}
		else
		{
			t = pass - Mathf.FloorToInt(pass);
			frame = Mathf.Min(Mathf.FloorToInt(t * frameCount), frameCount - 1);
		}

		sr.sprite = curClip.frames[frame];

		if (curClip.ramp != TransparentRamp.None)
		{
			Color c = sr.color;
			switch (curClip.ramp)
			{
			case TransparentRamp.BecomeOpaque:
				c.a = t;
				break;
			case TransparentRamp.BecomeTransparent:
				c.a = 1f - t;
				break;
			case TransparentRamp.BecomeTransparentHalf:
				c.a = 1f - t * 0.5f;
				break;
			}
			sr.color = c;
		}
	}
}
