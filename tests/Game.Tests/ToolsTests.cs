/*
 * Tests load scenes through Setup and check the drawn line's points, tap Save and compare the
 * written XML, and drive Program.Main with typed console commands. Start swaps the console streams
 * around Main on a fresh save.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Vectrosity;
using Xunit;

public class ToolsTests
{
	[Fact]
	public void EditorShowsACircleAndSavesItsPoints() {
		string dir = Setup.Scene("ShapeEditor");

		Vector2[] line = GameObject.Find("Shape").GetComponent<VectorObject2D>().vectorLine.points2;
		var center = new Vector2(960, 540);
		Assert.True(line.Length > 8);
		Assert.Equal(line[0], line[line.Length - 1]);
		// The line must be closed (last point repeats the first), and every point must lie 300
		// from the center to two decimal places.
		Assert.All(line, p => Assert.Equal(300, (p - center).magnitude, 2));

		Setup.Tap(GameObject.Find("Save").transform.position);
		var doc = new XmlDocument();
		doc.Load(dir + "/Circle.xd");
		var saved = doc.SelectNodes("/Root/P").Cast<XmlElement>()
			.Select(e => new Vector2(float.Parse(e.GetAttribute("x")), float.Parse(e.GetAttribute("y"))) + center);
		// The file stores points relative to the center and leaves out the closing duplicate, so
		// center is added back and the last point is dropped.
		Assert.Equal(line.Take(line.Length - 1), saved);
	}

	[Fact]
	public void LineTestDrawsOneLine() {
		Setup.Scene("Test");

		VectorLine line = GameObject.Find("Shape").GetComponent<VectorObject2D>().vectorLine;
		Assert.Equal(new[] { new Vector2(0, 0), new Vector2(500, 500) }, line.points2);
		Assert.Equal(Color.white, line.color);
	}

	/// Types the commands into the start on a fresh save, as a user would.
	static void Start(string commands) {
		TextReader stdin = Console.In;
		TextWriter stdout = Console.Out;
		Console.SetIn(new StringReader(commands + "\nquit\n"));
		Console.SetOut(new StringWriter());
		try { Program.Main(new[] { Setup.Fresh() }); }
		finally {
			Console.SetIn(stdin);
			Console.SetOut(stdout);
		}
	}

	[Fact]
	public void TheStartsSceneCommandOpensTheToolsButNotTheLockedFreeMode() {
		Start("scene FreeLevel");
		Assert.True(MenuMain.inst);
		Assert.Empty(Setup.All<FreeSelectMain>());

		// Each Start call begins from its own fresh save.
		Start("scene Test");
		Assert.NotNull(GameObject.Find("Shape"));
	}
}
