// Stand-in for the Vectrosity line-drawing library: a line keeps its points and colour; Draw
// renders nothing. As in the library, a new line makes a GameObject of its name whose
// VectorObject2D holds the line.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous }
	public enum Joins { Weld }

	public class VectorLine
	{
		public Vector2[] points2;
		public Color color = Color.white;

		public VectorLine(string name, Vector2[] points, Material material, float width, LineType lineType, Joins joins) {
			points2 = points;
			new GameObject(name).AddComponent<VectorObject2D>().vectorLine = this;
		}

		public void Draw() { }
	}

	public class VectorObject2D : Component
	{
		public VectorLine vectorLine;
	}
}
