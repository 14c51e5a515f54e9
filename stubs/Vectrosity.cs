// Stand-in for the Vectrosity line-drawing library: a line keeps its points and colour; Draw
// renders nothing.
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
		}

		public void Draw() { }
	}
}
