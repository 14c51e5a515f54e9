/*
 * Lets one object restyle itself according to per-object flags. Each MC_ method returns at once
 * unless its flag is set, then changes whichever SpriteRenderer, ParticleSystem or Quad component
 * is present on the same GameObject. The static SetLayer helper moves an object and its whole
 * hierarchy to one layer.
 */
using UnityEngine;

public class StageSetter : MonoBehaviour
{
	public bool colorSetter;
	public bool bgColorSetter;
	public bool spriteSetter;
	public bool spriteFlipSetter;
	public Sprite[] sprites;
	
	private void MC_SetSpriteFlip(bool flip)
	{
		if (!spriteFlipSetter) return;
		SpriteRenderer sr = GetComponent<SpriteRenderer> ();
		if (sr != null) {
			sr.flipX = flip;
		}

	}

	private void MC_SetSprite(int idx)
	{
		if (!spriteSetter) return;
		SpriteRenderer sr = GetComponent<SpriteRenderer> ();
		if (sr != null) {
			// idx must be a valid index into sprites.
			sr.sprite = sprites[idx];
		}
	}

	private void MC_SetColor(Color color)
	{
		if (!colorSetter) return;
		SpriteRenderer sr = GetComponent<SpriteRenderer> ();
		if (sr != null) {
			sr.color = color;
		}
        ParticleSystem pc = GetComponent<ParticleSystem>();
		if (pc != null) {
			var main = pc.main;
			main.startColor = color;
		}
        Quad q = GetComponent<Quad>();
		if (q != null) {
			q.material.color = color;
		}
	}

	/// <summary>
	/// Unlike MC_SetColor, this leaves a Quad's material untouched.
	/// </summary>
	private void MC_SetBgColor(Color color)
	{
		if (!bgColorSetter) return;
		SpriteRenderer sr = GetComponent<SpriteRenderer> ();
		if (sr != null) {
			sr.color = color;
		}
		ParticleSystem pc = GetComponent<ParticleSystem>();
		if (pc != null) {
			var main = pc.main;
			main.startColor = color;
		}
	}

	/// <summary>
	/// Recurses depth-first, so every descendant at any depth ends up on layer, not only the direct
	/// children.
	/// </summary>
	public static void SetLayer(Transform t, int layer) {
		t.gameObject.layer = layer;
		for (int i = 0; i < t.childCount; i++) {
			t.GetChild(i).gameObject.layer = layer;
			SetLayer (t.GetChild (i), layer);
		}
	}
}
