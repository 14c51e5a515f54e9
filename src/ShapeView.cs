using UnityEngine;
using Vectrosity;

/// <summary>
/// Draws a shape's outline as one closed Vectrosity line, centred on the screen.
/// </summary>
public class ShapeView
{
	public void InitShape(ShapeData data, bool fill) {
		Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
		Vector2[] linePoints = new Vector2[data.points.Count + 1];
		for (int i = 0; i < data.points.Count; i++) {
			linePoints[i] = center + data.points[i];
		}
		linePoints[data.points.Count] = linePoints[0];

		var shape = new VectorLine("Shape", linePoints, null, 4.0f, LineType.Continuous, Joins.Weld);
		shape.color = Color.white;
		shape.Draw();
	}
}
