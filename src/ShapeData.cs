using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A shape's outline: its vertices in order, around the origin. The last vertex joins the first.
/// </summary>
public class ShapeData
{
	public List<Vector2> points = new List<Vector2>();

	public void __Circle() {
		points.Clear();
		for (int i = 0; i < 36; i++) {
			float a = i * 10 * Mathf.Deg2Rad;
			points.Add(new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * 300);
		}
	}

	/// <summary>
	/// Writes persistentDataPath/name.xd (and the debug .xml copy): a Root element with one P element
	/// per vertex, its x and y as attributes.
	/// </summary>
	public void Save(string name) {
		XmlDocument doc = new XmlDocument();
		XmlElement root = doc.CreateElement("Root");
		doc.AppendChild(root);
		foreach (Vector2 p in points) {
			XmlElement e = doc.CreateElement("P");
			e.SetAttribute("x", p.x.ToString());
			e.SetAttribute("y", p.y.ToString());
			root.AppendChild(e);
		}
		AlralioUtils.SaveXML(doc, name);
	}
}
