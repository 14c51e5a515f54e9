using UnityEngine;

/// <summary>
/// A width x height rectangle centred on the object, drawn with a material of its own. A copy
/// starts with a material of its own too, with the colour and texture of the original's.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class Quad : MonoBehaviour
{
	[SerializeField]
	float _width = 1f;
	[SerializeField]
	float _height = 1f;
	[SerializeField]
	Material sharedMaterial;

	Material instanceMaterial;

	public float width
	{
		get { return _width; }
		set { _width = value; }
	}

	public float height
	{
		get { return _height; }
		set { _height = value; }
	}

	public Material material
	{
		get
		{
			if (instanceMaterial == null)
			{
				instanceMaterial = new Material();
				if (sharedMaterial != null)
				{
					instanceMaterial.color = sharedMaterial.color;
					instanceMaterial.mainTexture = sharedMaterial.mainTexture;
				}
				sharedMaterial = instanceMaterial;
			}
			return instanceMaterial;
		}
	}
}
