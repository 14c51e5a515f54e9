/*
 * Builds in code every prefab and scene root that the game loads by path. Register sets the 2D
 * collision matrix and runs the Register* helpers, which build and register every prefab at once.
 * It then hands StandIn a builder delegate for each scene name; those builders run only when that
 * scene is built. Prefab is the single path for assets: it names an inactive object after the last
 * path segment, lets a callback add and wire components, then registers it under the full path.
 * Small pieces such as grids, bullets and traps are made first, so the stage prefab made after
 * them can hold them in its fields.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part that its scenes and prefabs did: builds the root objects of the "Menu"
/// and "Game" scenes and the prefabs that level 1 plays, from blank objects and the game's own
/// components. The tests use the same builders.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Every prefab is built and registered during this call, while the scene builders are only
	/// passed as delegates and are not called here. Anything that looks up one of these paths or
	/// scenes must therefore come after Register.
	/// </summary>
	public static void Register() {
		// The 2D collision matrix, on both halves: DodgeMan's traps (14) fall through its walls (12),
		// the ship (12) and its bullets (14) never meet, player bullets (14) take no items (20), and
		// enemy bullets (20) pass their ships (18).
		for (int side = 0; side < 2; side++) {
			// Each pass sets the three pairs for one half. With side 0 it ignores layers 12/14,
			// 14/20 and 18/20. With side 1 it ignores the same pairs shifted up by one: 13/15,
			// 15/21 and 19/21.
			Physics2D.IgnoreLayerCollision(12 + side, 14 + side);
			Physics2D.IgnoreLayerCollision(14 + side, 20 + side);
			Physics2D.IgnoreLayerCollision(18 + side, 20 + side);
		}
		// The path has no '/', so Prefab keeps the whole string as the object's name. Effects and
		// music get separate AudioSources on the same object. The clip arrays are filled with
		// blank clips: three tick clips and one music clip.
		Prefab("SoundCtrl", go => {
			var s = go.AddComponent<SoundCtrl>();
			s.effectAudioSource = go.AddComponent<AudioSource>();
			s.bgm = go.AddComponent<AudioSource>();
			s.tick = new AudioClip[] { new AudioClip(), new AudioClip(), new AudioClip() };
			s.bgmClip = new AudioClip[] { new AudioClip() };
		});
		// StageEmpty needs no wiring, but it still goes under "Stage/" like every other stage
		// prefab.
		Prefab("Stage/StageEmpty", go => go.AddComponent<StageEmpty>());
		// Each helper makes its pieces first and its stage prefab last, so the stage's fields can
		// point at pieces that are already registered.
		RegisterHitGrid();
		RegisterFindColor();
		RegisterMemory();
		RegisterNumber();
		RegisterFindDiff();
		RegisterActMan();
		RegisterPingPong();
		RegisterGravityMan();
		RegisterJumpMan();
		RegisterSpace();
		RegisterDodgeMan();
		RegisterGoDown();
		RegisterBalls();
		// The scene-name strings are the keys a scene load uses. Each builder makes brand-new root
		// objects whenever it is run.
		StandIn.RegisterScene("Menu", BuildMenu);
		StandIn.RegisterScene("Game", BuildGame);
		StandIn.RegisterScene("FreeLevel", BuildFreeLevel);
		StandIn.RegisterScene("ShapeEditor", BuildShapeEditor);
		StandIn.RegisterScene("Test", () => new GameObject("Test").AddComponent<Test>());
	}

	/// Builds an object as a prefab asset: inactive while its fields are wired, then registered.
	public static GameObject Prefab(string path, Action<GameObject> build) {
		// The name is the text after the last '/', so "Prefab/HitGrid" gives "HitGrid". With no
		// '/', LastIndexOf returns -1, the +1 makes the start 0, and the whole path is kept.
		// RunnerPiece relies on this name to find its sprite.
		var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		// The object is turned off before any component is added, so all of its components are
		// added and wired while it is inactive.
		go.SetActive(false);
		build(go);
		// The full path is the key, so lookups must use "Stage/StageEmpty", not the short object
		// name "StageEmpty".
		StandIn.RegisterPrefab(path, go);
		// The prefab is returned so the caller can store it directly in a field such as gridType.
		return go;
	}

	/// <summary>
	/// Makes a plain child object called name under parent and returns the new component. Callers
	/// set localPosition themselves afterwards where it matters.
	/// </summary>
	public static T Add<T>(string name, Transform parent) where T : Component, new() {
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	/// A UI element: a RectTransform at a screen position, with a component.
	public static T UI<T>(string name, Transform parent, float x, float y, float w = 100, float h = 100) where T : Component, new() {
		// The object's name is also what child lookups use. Names such as "Text", "Stars" or
		// "Record" are therefore part of what the builders promise.
		var go = new GameObject(name);
		// The RectTransform is added before T, so UI components such as Text, Image and Button sit
		// on a rect transform. Width and height default to 100 by 100.
		var rt = go.AddComponent<RectTransform>();
		// The parent is set before localPosition, so x and y are offsets from the parent. A shop
		// child at (0, 200) inside the shop at (960, 540) ends up at (960, 740) on the canvas.
		rt.parent = parent;
		rt.localPosition = new Vector3(x, y, 0);
		rt.sizeDelta = new Vector2(w, h);
		return go.AddComponent<T>();
	}

	/// A button with a label, wired to what a tap on it calls.
	public static Button UIButton(string name, Transform parent, float x, float y, Action click = null) {
		// Buttons are 200 by 80 with an Image. The label is created straight after as the first
		// child, which is why callers read it with GetChild(0), as the level and Save buttons do.
		var b = UI<Button>(name, parent, x, y, 200, 80);
		b.gameObject.AddComponent<Image>();
		UI<Text>("Text", b.transform, 0, 0);
		// With no click action the button gets no listener. LevelSelect is built that way.
		if (click != null) b.onClick.AddListener(click);
		return b;
	}

	static void RegisterHitGrid() {
		// The TimesUp effect is registered first, because the grid prefab built next keeps a
		// reference to it.
		GameObject effect = Prefab("Prefab/TimesUp", go => go.AddComponent<SpriteRenderer>());
		GameObject grid = Prefab("Prefab/HitGrid", go => {
			go.AddComponent<Quad>();
			go.AddComponent<CircleCollider2D>();
			var g = go.AddComponent<HitGrid>();
			g.ps = Add<ParticleSystem>("ps", go.transform);
			// Both the normal and the yellow times-up fields point at the one TimesUp prefab.
			g.timesUpEffect = g.timesUpYellowEffect = effect;
			g.color1 = new Color(1f, 0.3f, 0.3f);
			g.color2 = new Color(1f, 0.8f, 0.2f);
		});
		Prefab("Stage/StageHitGrid", go => {
			var s = go.AddComponent<StageHitGrid>();
			// The stage gets a count of 5 and the HitGrid prefab as the type it creates its grids
			// from.
			s.count = 5;
			s.gridType = grid;
		});
	}

	static void RegisterFindColor() {
		GameObject grid = Prefab("Prefab/FindColorGrid", go => {
			go.AddComponent<Quad>();
			go.AddComponent<BoxCollider2D>();
			go.AddComponent<FindColorGrid>();
		});
		Prefab("Stage/StageFindColor", go => {
			var s = go.AddComponent<StageFindColor>();
			s.gridCount = 5;
			// colors and colorsMaxDiff both hold three entries, so index i has a colour in each
			// array.
			s.colors = new Color[] { new Color(0.2f, 0.5f, 0.9f), new Color(0.9f, 0.4f, 0.2f), new Color(0.3f, 0.7f, 0.3f) };
			s.colorsMaxDiff = new Color[] { new Color(0.5f, 0.8f, 1f), new Color(1f, 0.7f, 0.5f), new Color(0.6f, 1f, 0.6f) };
			s.gridType = grid;
		});
	}

	static void RegisterMemory() {
		GameObject grid = Prefab("Prefab/MemoryGrid", go => {
			go.AddComponent<Quad>();
			go.AddComponent<BoxCollider2D>();
			var g = go.AddComponent<MemoryGrid>();
			// Nine textures are loaded, "Number/0" through "Number/8", plus a separate
			// "Number/Unknown" texture.
			g.numberTex = new Texture[9];
			for (int i = 0; i < g.numberTex.Length; i++) g.numberTex[i] = Resources.Load<Texture>("Number/" + i);
			g.unknown = Resources.Load<Texture>("Number/Unknown");
		});
		Prefab("Stage/StageMemory", go => {
			var s = go.AddComponent<StageMemory>();
			// The memory stage uses 4 grids of the MemoryGrid prefab built just above.
			s.gridCount = 4;
			s.gridType = grid;
		});
	}

	/// The keypad keys are children named after their key (digits, C, E), as NumberButton reads them.
	static void RegisterNumber() {
		// The sprites load once, outside the build callback. The one array of 15, "Number/0" to
		// "Number/14", is shared by both the question and the answer display.
		var sprites = new Sprite[15];
		for (int i = 0; i < sprites.Length; i++) sprites[i] = Resources.Load<Sprite>("Number/" + i);
		Prefab("Stage/StageNumber", go => {
			var s = go.AddComponent<StageNumber>();
			s.numberQuestion = Add<NumberShow>("Question", go.transform);
			// The question sits at (-100, 130) and the answer 60 below it at (-100, 70).
			s.numberQuestion.transform.localPosition = new Vector3(-100, 130, 0);
			s.numberAnswer = Add<NumberShow>("Answer", go.transform);
			s.numberAnswer.transform.localPosition = new Vector3(-100, 70, 0);
			s.numberQuestion.numberSprite = s.numberAnswer.numberSprite = sprites;
			// Right and Wrong are separate child objects, so each can be shown or hidden on its
			// own.
			s.right = Add<SpriteRenderer>("Right", go.transform).gameObject;
			s.wrong = Add<SpriteRenderer>("Wrong", go.transform).gameObject;
			// The string is read three characters per row, from the top row of the keypad to the
			// bottom.
			string keys = "789456123C0E";
			for (int i = 0; i < keys.Length; i++) {
				var key = Add<SpriteRenderer>(keys[i].ToString(), go.transform);
				// Columns are 90 apart and rows 55 apart. i = 0 ('7') goes to (-90, 10), i = 4
				// ('5') to (0, -45), and i = 11 ('E') to (90, -155).
				key.transform.localPosition = new Vector3(i % 3 * 90 - 90, 10 - i / 3 * 55, 0);
				// An 80 by 45 box in a 90 by 55 step leaves a 10-unit gap between neighbouring
				// keys, so one tap cannot hit two keys.
				key.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(80, 45);
				// Every key is pointed back at the stage that owns it.
				key.gameObject.AddComponent<NumberButton>().stage = s;
			}
		});
	}

	static void RegisterFindDiff() {
		GameObject grid = Prefab("Prefab/FindDiffGrid", go => {
			go.AddComponent<Quad>();
			go.AddComponent<BoxCollider2D>();
			go.AddComponent<FindDiffGrid>();
		});
		Prefab("Stage/StageFindDiff", go => {
			var s = go.AddComponent<StageFindDiff>();
			// This stage uses 6 grids, and shapes and shapesDiff are filled in step, one pair per
			// index.
			s.gridCount = 6;
			s.shapes = new Sprite[3];
			s.shapesDiff = new Sprite[3];
			for (int i = 0; i < 3; i++) {
				// For i = 1 this loads "FindDiff/Shape1" into shapes and "FindDiff/ShapeDiff1"
				// into shapesDiff.
				s.shapes[i] = Resources.Load<Sprite>("FindDiff/Shape" + i);
				s.shapesDiff[i] = Resources.Load<Sprite>("FindDiff/ShapeDiff" + i);
			}
			s.gridType = grid;
		});
	}

	static void RegisterActMan() {
		GameObject knife = Prefab("Prefab/ActKnife", go => {
			go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("ActMan/Knife");
			// The knife's collider is a thin 10 by 1 box.
			go.AddComponent<BoxCollider2D>().size = new Vector2(10, 1);
			go.AddComponent<ActKnife>();
		});
		GameObject cage = Prefab("Prefab/ActCage", go => {
			go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("ActMan/Cage");
			var c = go.AddComponent<ActCage>();
			// The cage's knife list holds only the one knife prefab.
			c.knifeType = new GameObject[] { knife };
			var bg = Add<Quad>("Bg", go.transform);
			bg.width = 300;
			bg.height = 120;
			// The background is 300 by 120, raised 50 and set at z 1, unlike the floor at z 0.
			bg.transform.localPosition = new Vector3(0, 50, 1);
			c.bg = bg.gameObject;
			var floor = Add<Quad>("Floor", go.transform);
			floor.width = 300;
			floor.height = 2;
			// The floor is a 300-wide strip 2 high, set at y -1.
			floor.transform.localPosition = new Vector3(0, -1, 0);
			c.floor = floor.gameObject;
		});
		GameObject man = Prefab("Prefab/ActMan", go => {
			go.AddComponent<SpriteRenderer>();
			var box = go.AddComponent<BoxCollider2D>();
			// A 6 by 15 box with offset 7.5 spans y 0 to 15 from the pivot, so the pivot sits at
			// the man's feet.
			box.size = new Vector2(6, 15);
			box.offset = new Vector2(0, 7.5f);
			// The body has gravityScale 0, so the physics engine never pulls the man down on its
			// own.
			go.AddComponent<Rigidbody2D>().gravityScale = 0;
			var m = go.AddComponent<ActMan>();
			m.standSprite = Resources.Load<Sprite>("ActMan/Stand");
			m.fallSprite = Resources.Load<Sprite>("ActMan/Fall");
			m.grabSprite = Resources.Load<Sprite>("ActMan/Grab");
			m.dieSprite = Resources.Load<Sprite>("ActMan/Die");
		});
		Prefab("Stage/StageActMan", go => {
			var s = go.AddComponent<StageActMan>();
			s.cageType = cage;
			s.manType = man;
			// The stage spawns two men with the fall, grab and dodge options all turned on.
			s.manCount = 2;
			s.enableFall = s.enableGrab = s.enableDodge = true;
		});
	}

	static void RegisterPingPong() {
		GameObject bat = Prefab("Prefab/PingPongBat", go => {
			var q = go.AddComponent<Quad>();
			// The bat's 60 by 6 quad matches its 60 by 6 collider, so what is drawn is what gets
			// hit.
			q.width = 60;
			q.height = 6;
			go.AddComponent<BoxCollider2D>().size = new Vector2(60, 6);
		});
		GameObject ball = Prefab("Prefab/Ball", go => {
			var q = go.AddComponent<Quad>();
			q.width = q.height = 8;
			// A radius of 4 gives a collider 8 across, matching the 8 by 8 quad.
			go.AddComponent<CircleCollider2D>().radius = 4;
			go.AddComponent<Rigidbody2D>().gravityScale = 0;
			var b = go.AddComponent<Ball>();
			// Both particle children are stored as GameObjects, not as ParticleSystem components.
			b.ps = Add<ParticleSystem>("ps", go.transform).gameObject;
			b.psLong = Add<ParticleSystem>("psLong", go.transform).gameObject;
		});
		Prefab("Stage/StagePingPong1", go => {
			var s = go.AddComponent<StagePingPong>();
			// The player's bat and the opponent's bat use the same prefab.
			s.batType = s.uncleBatType = bat;
			s.ballType = ball;
		});
	}

	static void RegisterBalls() {
		GameObject bat = Prefab("Prefab/DodgeBallBat", go => {
			var q = go.AddComponent<Quad>();
			q.width = q.height = 30;
			go.AddComponent<BoxCollider2D>().size = new Vector2(30, 30);
			go.AddComponent<DodgeBallBat>();
		});
		// Each call makes and registers its own prefab, "Prefab/" plus name, differing only in
		// collider radius.
		Func<string, float, GameObject> ball = (name, radius) => Prefab("Prefab/" + name, go => {
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<Rigidbody2D>().gravityScale = 0;
			go.AddComponent<CircleCollider2D>().radius = radius;
			go.AddComponent<DodgeBall>();
		});
		Prefab("Stage/StageDodgeBall", go => {
			var s = go.AddComponent<StageDodgeBall>();
			s.batType = bat;
			// The normal ball has radius 8, the tiny one 5 and the big one 14. These three prefabs
			// are registered while the stage prefab is still being built.
			s.ballType = ball("DodgeBall", 8);
			s.ballTinyType = ball("DodgeBallTiny", 5);
			s.ballBigType = ball("DodgeBallBig", 14);
		});

		GameObject[] birds = new GameObject[3];
		for (int i = 0; i < birds.Length; i++) {
			// hp is a fresh local on each pass. Bird1, Bird2 and Bird3 therefore get hp 1, 2 and
			// 3.
			int hp = i + 1;
			birds[i] = Prefab("Prefab/Bird" + hp, go => {
				go.AddComponent<SpriteRenderer>();
				go.AddComponent<CircleCollider2D>().radius = 12;
				go.AddComponent<Bird>().hp = hp;
			});
		}
		GameObject bullet = Prefab("Prefab/BirdShooterBullet", go => {
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<Rigidbody2D>().gravityScale = 0;
			go.AddComponent<CircleCollider2D>().radius = 4;
			go.AddComponent<BirdShooterBullet>();
		});
		Prefab("Stage/StageBirdShooter", go => {
			var s = go.AddComponent<StageBirdShooter>();
			s.birdType = birds;
			s.bulletType = bullet;
			// Bullets are meant to be parented under this "Bullets" child of the stage.
			s.bulletsNode = new GameObject("Bullets").transform;
			s.bulletsNode.parent = go.transform;
			s.tower = Add<SpriteRenderer>("Tower", go.transform).gameObject;
			// The tower sits at y -170 and the shooter 20 above it. The Muzzle child is a further
			// 25 up, so it ends at y -125 in the stage's space.
			s.tower.transform.localPosition = new Vector3(0, -170, 0);
			s.shooter = Add<SpriteRenderer>("Shooter", s.tower.transform).gameObject;
			s.shooter.transform.localPosition = new Vector3(0, 20, 0);
			var muzzle = new GameObject("Muzzle").transform;
			muzzle.parent = s.shooter.transform;
			muzzle.localPosition = new Vector3(0, 25, 0);
		});

		GameObject hand = Prefab("Prefab/FingerGuess", go => {
			go.AddComponent<SpriteRenderer>();
			// There are three hand sprites, "Finger/0" to "Finger/2".
			go.AddComponent<FingerGuess>().fingerSprites = new Sprite[] { Resources.Load<Sprite>("Finger/0"), Resources.Load<Sprite>("Finger/1"), Resources.Load<Sprite>("Finger/2") };
		});
		Prefab("Stage/StageFingerGuess", go => {
			var s = go.AddComponent<StageFingerGuess>();
			s.count = 3;
			s.fingerGuessType = hand;
			// The timer is a TextMesh child at y 190, not a UI Text on a canvas.
			s.timerText = Add<TextMesh>("Timer", go.transform);
			s.timerText.transform.localPosition = new Vector3(0, 190, 0);
		});
	}

	static Sprite[] RunnerFrames(string name) {
		// Each animation has exactly two frames. For example, "GravityRun" loads
		// "Anim/GravityRun0" and "Anim/GravityRun1".
		return new[] { Resources.Load<Sprite>("Anim/" + name + "0"), Resources.Load<Sprite>("Anim/" + name + "1") };
	}

	/// A sprite with a tag and a box collider (its pivot at the bottom when feet is set); a body
	/// when gravity is given.
	static void RunnerPiece(GameObject go, string tag, float w, float h, bool feet = false, float gravity = -1) {
		// Colliders are tagged "Trap" or "Floor" where their kind matters; the man, ship, bullets
		// and items stay "Untagged".
		go.tag = tag;
		// The sprite path comes from the object's name, so "Prefab/Knife" loads "Sprite/Knife" and
		// the spike child loads "Sprite/Spike".
		go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprite/" + go.name);
		var box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(w, h);
		// With feet set, the box is shifted up by half its height. A height of 20 gives offset 10,
		// so the box spans 0 to 20 above the pivot.
		if (feet) box.offset = new Vector2(0, h / 2);
		// The default gravity of -1 adds no Rigidbody2D at all. A gravity of 0 adds a body that
		// gravity does not pull, as the bullets and items use.
		if (gravity >= 0) go.AddComponent<Rigidbody2D>().gravityScale = gravity;
	}

	static GameObject RunnerBlood() {
		// If "Prefab/Blood" loads as null, a Blood prefab with only a ParticleSystem is built and
		// registered instead.
		return Resources.Load<GameObject>("Prefab/Blood") ?? Prefab("Prefab/Blood", go => go.AddComponent<ParticleSystem>());
	}

	static void RegisterGravityMan() {
		GameObject man = Prefab("Prefab/GravityMan", go => {
			// The man is 12 by 20, his pivot is at his feet, and he falls with gravityScale 40.
			RunnerPiece(go, "Untagged", 12, 20, true, 40);
			var m = go.AddComponent<GravityMan>();
			m.runAnim = RunnerFrames("GravityRun");
			m.jumpAnim = RunnerFrames("GravityJump");
			m.dieAnim = RunnerFrames("GravityDie");
			// All three animations play at 0.4 seconds each.
			m.runAnimDuration = m.jumpAnimDuration = m.dieAnimDuration = 0.4f;
			m.bloodEffect = RunnerBlood();
		});
		// The floor-side block carries a spike that thrusts 25 out of the floor and draws back under it;
		// the other side is open. The three types start their spikes' cycles 0.4 s apart, so at any
		// speed some spikes reach the man thrust out.
		var downs = new GameObject[3];
		for (int i = 0; i < downs.Length; i++) {
			// The three delays are 0, 0.4 and 0.8 seconds, kept in a local for each pass.
			float delay = i * 0.4f;
			downs[i] = Prefab("Prefab/GravityBlockDown" + i, go => {
				go.AddComponent<GravityBlock>().length = 100;
				var spike = new GameObject("Spike");
				spike.transform.parent = go.transform;
				// With its pivot at its feet, the 10 by 30 spike box at y -35 spans -35 to -5
				// inside the block.
				spike.transform.localPosition = new Vector3(50, -35, 0);
				RunnerPiece(spike, "Trap", 10, 30, true);
				var trap = spike.AddComponent<GravityTrap>();
				// dis is 30 for all three spike blocks; only delay differs between them.
				trap.dis = 30;
				trap.delay = delay;
			});
		}
		// The up block is 100 long like the down blocks, but it has no spike.
		GameObject up = Prefab("Prefab/GravityBlockUp", go => go.AddComponent<GravityBlock>().length = 100);
		GameObject shuriken = Prefab("Prefab/Shuriken", go => {
			RunnerPiece(go, "Trap", 12, 12);
			go.AddComponent<GravityWeapon>();
		});
		Prefab("Stage/StageGravityMan", go => {
			var s = go.AddComponent<StageGravityMan>();
			s.manType = man;
			s.blocksSetDown = downs;
			// All three up entries are the same prefab.
			s.blocksSetUp = new[] { up, up, up };
			s.weaponType = new[] { shuriken };
		});
	}

	static void RegisterJumpMan() {
		GameObject man = Prefab("Prefab/JumpMan", go => {
			// The body and gravity are added straight onto the root here, without RunnerPiece, so
			// the root gets no tag and no sprite of its own.
			go.AddComponent<Rigidbody2D>().gravityScale = 40;
			var m = go.AddComponent<JumpMan>();
			// The 14 by 24 box with offset 12 spans y 0 to 24 above the pivot. It is kept in a
			// field as well as on the object.
			m.boxCollider = go.AddComponent<BoxCollider2D>();
			m.boxCollider.size = new Vector2(14, 24);
			m.boxCollider.offset = new Vector2(0, 12);
			// The sprite is drawn by a child called "Sprite" rather than by the root.
			m.manSpriteRenderer = Add<SpriteRenderer>("Sprite", go.transform);
			m.runAnim = RunnerFrames("JumpRun");
			m.jumpAnim = RunnerFrames("JumpJump");
			m.jump2Anim = RunnerFrames("JumpJump2");
			m.jump3Anim = RunnerFrames("JumpJump3");
			m.dieAnim = RunnerFrames("JumpDie");
			m.runAnimDuration = m.jumpAnimDuration = m.jump2AnimDuration = m.jump3AnimDuration = m.dieAnimDuration = 0.4f;
			m.bloodEffect = RunnerBlood();
		});
		// The prefab name adds the enum name, so Move becomes "Prefab/JumpTrapMove". RunnerPiece
		// then loads "Sprite/JumpTrapMove".
		Func<JumpManTrap.Type, GameObject> trap = type => Prefab("Prefab/JumpTrap" + type, go => {
			RunnerPiece(go, "Trap", 8, 14, true);
			go.AddComponent<JumpManTrap>().type = type;
		});
		GameObject still = trap(JumpManTrap.Type.Static), random = trap(JumpManTrap.Type.StaticRandom), move = trap(JumpManTrap.Type.Move);
		GameObject knife = Prefab("Prefab/Knife", go => {
			RunnerPiece(go, "Trap", 16, 4);
			go.AddComponent<JumpWeapon>();
		});
		Prefab("Stage/StageJumpMan", go => {
			var s = go.AddComponent<StageJumpMan>();
			s.manType = man;
			// Star 0 uses static traps only, star 1 adds random ones, and star 2 swaps static for
			// moving ones.
			s.trapStar0Type = new[] { still };
			s.trapStar1Type = new[] { still, random };
			s.trapStar2Type = new[] { random, move };
			s.weaponType = new[] { knife };
		});
	}

	static void RegisterSpace() {
		Func<string, float, GameObject> bullet = (name, speed) => Prefab("Prefab/" + name, go => {
			// Every bullet is a 2 by 6 body with gravity 0. Only the name and speed differ.
			RunnerPiece(go, "Untagged", 2, 6, false, 0);
			go.AddComponent<Bullet>().speed = speed;
		});
		// Player shots travel at 400 and enemy shots at 150.
		GameObject shot = bullet("Bullet", 400), enemyShot = bullet("EnemyBullet", 150);
		GameObject ship = Prefab("Prefab/PlayerShip", go => {
			RunnerPiece(go, "Untagged", 16, 16, false, 0);
			var p = go.AddComponent<PlayerShip>();
			// All four of the ship's bullet fields point at the same player shot.
			p.bulletType = p.bullet1Type = p.bullet2Type = p.bullet3Type = shot;
		});
		// Fire points are children named "F", aimed down along their up axis.
		Func<string, int, int, bool, GameObject> enemy = (name, hp, guns, big) => Prefab("Prefab/" + name, go => {
			RunnerPiece(go, "Untagged", big ? 32 : 16, 16);
			var e = go.AddComponent<EnemyShip>();
			e.hp = hp;
			e.isBig = big;
			// Big enemies are 32 wide and get fireCount 3; small enemies are 16 wide with
			// fireCount 1.
			e.fireCount = big ? 3 : 1;
			// An enemy with no guns, such as Enemy0, is left without a bulletType.
			if (guns > 0) e.bulletType = enemyShot;
			for (int i = 0; i < guns; i++) {
				var f = new GameObject("F");
				f.transform.parent = go.transform;
				// One gun sits at x 0. Two guns sit at i * 16 - 8, which is x -8 and x 8. Every
				// fire point is at y -8, turned 180 degrees.
				f.transform.localPosition = new Vector3(guns == 1 ? 0 : i * 16 - 8, -8, 0);
				f.transform.localEulerAngles = new Vector3(0, 0, 180);
			}
		});
		// Hit points rise 1, 2, 3 for the small enemies and 12 for the boss, which has two guns.
		GameObject e0 = enemy("Enemy0", 1, 0, false), e1 = enemy("Enemy1", 2, 1, false), e2 = enemy("Enemy2", 3, 1, false), boss = enemy("EnemyBoss", 12, 2, true);
		GameObject rock = Prefab("Prefab/Stone", go => {
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<CircleCollider2D>().radius = 8;
			go.AddComponent<Stone>();
		});
		GameObject block = Prefab("Prefab/StoneBlock", go => {
			var q = go.AddComponent<Quad>();
			q.width = q.height = 16;
			go.AddComponent<BoxCollider2D>().size = new Vector2(16, 16);
			// The block carries both Wall and Stone, so it acts as both at once.
			go.AddComponent<Wall>();
			go.AddComponent<Stone>();
		});
		Func<int, GameObject> item = type => Prefab("Prefab/SpaceItem" + type, go => {
			RunnerPiece(go, "Untagged", 12, 12, false, 0);
			go.AddComponent<SpaceItem>().type = type;
		});
		Prefab("Stage/StageSpace", go => {
			var s = go.AddComponent<StageSpace>();
			s.playerType = ship;
			s.stoneType = new[] { rock, block };
			s.enemy0Type = new[] { e0 };
			s.enemy1Type = new[] { e0, e1 };
			s.enemy2Type = new[] { e1, e2 };
			s.enemyBossType = new[] { boss };
			// The three item prefabs are SpaceItem1 to SpaceItem3, with type 1 to 3.
			s.itemType = new[] { item(1), item(2), item(3) };
			// The explode and hit effects are registered while the stage prefab is being built,
			// each holding just a ParticleSystem.
			s.explodeEffect = Prefab("Prefab/Explode", e => e.AddComponent<ParticleSystem>());
			s.hitEffect = Prefab("Prefab/Hit", e => e.AddComponent<ParticleSystem>());
		});
	}

	static void RegisterDodgeMan() {
		GameObject man = Prefab("Prefab/DodgeMan", go => {
			// The man's gravityScale is 1 here, where the gravity and go-down runners use 40.
			RunnerPiece(go, "Untagged", 12, 20, true, 1);
			var m = go.AddComponent<DodgeMan>();
			m.runAnim = RunnerFrames("DodgeRun");
			m.standAnim = RunnerFrames("DodgeStand");
			m.dieAnim = RunnerFrames("DodgeDie");
			m.runAnimDuration = m.standAnimDuration = m.dieAnimDuration = 0.4f;
			m.bloodEffect = RunnerBlood();
		});
		GameObject trap = Prefab("Prefab/DodgeTrap", go => {
			// Traps are tagged "Trap" with a body that gravity does not pull.
			RunnerPiece(go, "Trap", 14, 14, false, 0);
			go.AddComponent<DodgeTrap>();
		});
		Prefab("Stage/StageDodgeMan", go => {
			var s = go.AddComponent<StageDodgeMan>();
			s.manType = man;
			s.trapType = trap;
		});
	}

	static void RegisterGoDown() {
		GameObject man = Prefab("Prefab/GoDownMan", go => {
			RunnerPiece(go, "Untagged", 12, 20, true, 40);
			var m = go.AddComponent<GoDownMan>();
			m.runAnim = RunnerFrames("GoDownRun");
			m.standAnim = RunnerFrames("GoDownStand");
			m.jumpAnim = RunnerFrames("GoDownJump");
			m.dieAnim = RunnerFrames("GoDownDie");
			m.runAnimDuration = m.standAnimDuration = m.jumpAnimDuration = m.dieAnimDuration = 0.4f;
			m.bloodEffect = RunnerBlood();
		});
		Func<string, GoDownFloor.Type, float, GameObject> floor = (name, type, width) => Prefab("Prefab/" + name, go => {
			// Every floor is 6 high, tagged "Floor" and has no body. Only its width and type
			// differ.
			RunnerPiece(go, "Floor", width, 6);
			go.AddComponent<GoDownFloor>().type = type;
		});
		Prefab("Stage/StageGoDown", go => {
			var s = go.AddComponent<StageGoDown>();
			s.hasSpecialFloor = true;
			s.manType = man;
			s.floorType = floor("Floor", GoDownFloor.Type.Normal, 70);
			s.moveLeftType = floor("FloorMoveLeft", GoDownFloor.Type.MoveLeft, 70);
			s.moveRightType = floor("FloorMoveRight", GoDownFloor.Type.MoveRight, 70);
			s.moveLeftTypeFast = floor("FloorMoveLeftFast", GoDownFloor.Type.MoveLeftFast, 70);
			s.moveRightTypeFast = floor("FloorMoveRightFast", GoDownFloor.Type.MoveRightFast, 70);
			s.JumpUpType = floor("FloorJumpUp", GoDownFloor.Type.JumpUp, 70);
			s.crashType = floor("FloorCrash", GoDownFloor.Type.Crash, 70);
			// The scale floor uses the Normal type but is only 40 wide, against 70 for the others.
			s.scaleType = floor("FloorScale", GoDownFloor.Type.Normal, 40);
			// A new PhysicsMaterial2D is made and handed to the stage in phyMat.
			s.phyMat = new PhysicsMaterial2D();
		});
	}

	static void BuildMenu() {
		var menu = new GameObject("MenuMain").AddComponent<MenuMain>();
		var canvas = new GameObject("Canvas").transform;
		menu.debugMsg = UI<Text>("DebugMsg", canvas, 960, 40);
		for (int i = 1; i <= 8; i++) {
			// id is a fresh local each pass, so every listener keeps its own value, 0 to 7. A
			// closure over i would instead see the loop's final value.
			int id = i - 1;
			// Buttons go at x = i * 220 - 30, which is 190 for level 1 and 1730 for level 8. The
			// label, child 0, is set to the level number.
			UIButton("Level" + i, canvas, i * 220 - 30, 1020, () => menu.OnClickLevel(id)).transform.GetChild(0).GetComponent<Text>().text = i.ToString();
		}
		UIButton("ChallengeMode", canvas, 960, 820, menu.OnClickChallenge);
		// LevelSelect is the one main button built without a click action. Its reference is kept
		// for the FramePs child added later.
		menu.levelSelectButton = UIButton("LevelSelect", canvas, 960, 700);
		menu.hardModeButton = UIButton("HardMode", canvas, 960, 580, menu.OnClickHardChallenge);
		menu.freeLevelButton = UIButton("FreeLevel", canvas, 960, 460, menu.OnClickFreeLevel);
		UIButton("Shop", canvas, 150, 700, menu.OnClickShopMenu);
		UIButton("Achievements", canvas, 150, 580, menu.OnClickAchivement);
		UIButton("DailySign", canvas, 150, 460, menu.OnClickSignWindow);
		UIButton("Rate", canvas, 150, 340, menu.OnClickRate);
		UIButton("Sound", canvas, 150, 220, menu.OnClickSound);

		// The shop is an 800 by 800 panel at the centre of the canvas and is hidden at once. Its
		// children are added while it is hidden.
		var shop = UI<ShopMenu>("ShopMenu", canvas, 960, 540, 800, 800);
		shop.gameObject.SetActive(false);
		menu.shopMenu = shop.gameObject;
		shop.BuyTestButton = UIButton("TakeTest", shop.transform, 0, 200, shop.OnClickProVerTest).gameObject;
		shop.ProVerBuyButton = UIButton("BuyPro", shop.transform, 0, 100, shop.OnClickPurchaseProVer).gameObject;
		UIButton("BuyGiftPack", shop.transform, 0, -180, shop.OnClickGiftPack);
		UIButton("BuyRevive", shop.transform, -250, -310, shop.OnClickRespawn);
		UIButton("BuySlowDown", shop.transform, 250, -310, shop.OnClickPurchaseSlowDown);
		shop.ProVerBuyDesc = UI<Text>("ProVerBuyDesc", shop.transform, 0, 40);
		// The Level row holds Name at -200, Stars in the middle and Record at 200. Its three Star
		// images sit at x 0, 60 and 120 inside Stars.
		shop.level = UI<RectTransform>("Level", shop.transform, 0, -100);
		UI<Text>("Name", shop.level, -200, 0);
		var stars = UI<RectTransform>("Stars", shop.level, 0, 0);
		for (int i = 0; i < 3; i++) UI<Image>("Star" + i, stars, i * 60, 0, 50, 50);
		UI<Text>("Record", shop.level, 200, 0);
		shop.starSprite = Resources.Load<Sprite>("Icon/Star");
		shop.starSpriteEmpty = Resources.Load<Sprite>("Icon/StarEmpty");
		shop.respawnCountText = UI<Text>("RespawnCount", shop.transform, -200, -250);
		shop.slowDownCountText = UI<Text>("SlowDownCount", shop.transform, 200, -250);
		shop.respawnDescText = UI<Text>("RespawnDesc", shop.transform, -200, -300);
		shop.slowDownDescText = UI<Text>("SlowDownDesc", shop.transform, 200, -300);
		shop.proVerImage = UI<Image>("ProVer", shop.transform, 0, 300);
		// This call must come after menu.shopMenu is set, because the window builder reads
		// ShopMenu from it.
		BuildMenuWindows(menu, canvas);
	}

	/// The menu's windows and effects, each with the objects its fields and child lookups name.
	static void BuildMenuWindows(MenuMain menu, Transform canvas) {
		var adText = UI<Text>("BuyNoAdText", canvas, 960, 160, 600, 60);
		UI<Image>("Back", adText.transform, 0, 0, 600, 60);
		// BuyNoAdText goes on the same object as the Text, with a Back image as its child.
		var buyNoAdText = adText.gameObject.AddComponent<BuyNoAdText>();

		// Its button reads "Start the test" until the test has three stars, then "Pro version".
		var test = UI<BuyNoAdTest>("BuyNoAdTest", canvas, 1500, 300, 500, 300);
		ShopMenu shop = menu.shopMenu.GetComponent<ShopMenu>();
		test.button = UIButton("NoAdsTest", test.transform, 0, -100, () => {
			// The saved star count is read when the button is tapped, not when it is built. With
			// no saved value the default is 0, so the tap starts the test.
			if (PlayerPrefs.GetInt("BuyNoAdTestStar", 0) >= 3) shop.OnClickPurchaseProVer();
			else shop.OnClickProVerTest();
		}).gameObject;
		// Child 0 of the button is the label made by UIButton.
		test.buttonText = test.button.transform.GetChild(0).GetComponent<Text>();
		test.desc = UI<Text>("Desc", test.transform, 0, 100);
		test.level = UI<RectTransform>("Level", test.transform, 0, 0);
		UI<Image>("Icon", test.level, -200, 0, 50, 50);
		var stars = UI<RectTransform>("Stars", test.level, 0, 0);
		for (int i = 0; i < 3; i++) UI<Image>("Star" + i, stars, i * 60, 0, 50, 50);
		// This Record text gets font size 40.
		UI<Text>("Record", test.level, 200, 0).fontSize = 40;
		test.starSprite = Resources.Load<Sprite>("Icon/Star");
		test.starSpriteEmpty = Resources.Load<Sprite>("Icon/StarEmpty");

		var sign = UI<SignWindow>("SignWindow", canvas, 960, 540, 800, 600);
		// The sign window shares the BuyNoAdText component made above.
		sign.uiBuyNoAdText = buyNoAdText;
		sign.imageSigned = UI<Image>("ImageSigned", sign.transform, 200, 0).gameObject;
		UI<Text>("LangText_DailySign", sign.transform, 0, -200);
		UIButton("Sign", sign.transform, 0, -100, sign.OnClickDailySign);
		UIButton("GiftPack", sign.transform, 0, -250, sign.OnClickGiftPack);
		UIButton("Close", sign.transform, 300, 250, sign.OnClickClose);
		// The sign window is hidden only after all its children are in place.
		sign.gameObject.SetActive(false);
		menu.signWindow = sign;

		var ach = UI<AchivementFrame>("AchivementFrame", canvas, 960, 540, 1200, 900);
		// One row is made per AchivementType value below None, in enum order. Each row is named
		// after its value.
		for (int i = 0; i < (int)AchivementType.None; i++) {
			// Rows step down by 70 from y 400, so the first is at 400 and the sixth at 50.
			var row = UI<Image>(((AchivementType)i).ToString(), ach.transform, -300, 400 - 70 * i, 500, 60);
			row.gameObject.AddComponent<UIEffect>();
			// row is declared inside the loop, so each listener passes its own row's transform.
			row.gameObject.AddComponent<Button>().onClick.AddListener(() => menu.OnClickAchivementRow(row.transform));
			var icon = UI<Image>("Icon", row.transform, -200, 0, 50, 50);
			UI<Image>("Done", icon.transform, 0, 0, 50, 50);
			UI<Image>("Lock", icon.transform, 0, 0, 50, 50);
			UI<RectTransform>("Light", row.transform, 0, 0);
			UI<Text>("Caption", row.transform, 50, 0, 400, 60);
		}
		// The detail panel sits at x 300, to the right of the rows at x -300.
		var detail = UI<RectTransform>("NoneDetail", ach.transform, 300, 0, 500, 800);
		ach.dateText = UI<Text>("Date", detail, 0, 300);
		ach.descText = UI<Text>("Desc", detail, 0, 150);
		ach.unlockText = UI<Text>("UnlockText", detail, 0, 0);
		ach.unlockImage = UI<Image>("UnlockImage", detail, 0, -100);
		UIButton("Start", detail, 0, -250, ach.OnClickStart);
		ach.gameObject.SetActive(false);
		menu.achivementFrame = ach;

		// The first window covers the whole 1920 by 1080 canvas.
		menu.firstWindow = UI<FirstWindow>("FirstWindow", canvas, 960, 540, 1920, 1080);
		UI<Image>("Logo", menu.firstWindow.transform, 0, 100, 400, 400);
		UI<Text>("Title", menu.firstWindow.transform, 0, -200);
		UIButton("Skip", menu.firstWindow.transform, 0, -400, menu.firstWindow.Hide);
		// The scanline is a child of the canvas, not of the first window, so hiding the window
		// leaves the scanline active.
		menu.firstWindow.scanline = UI<RectTransform>("Scanline", canvas, 960, 540, 1920, 1080).gameObject;
		menu.firstWindow.gameObject.SetActive(false);

		// The FramePs object is added after the button's label, so GetChild(0) still returns the
		// label.
		Add<ParticleSystem>("FramePs", menu.levelSelectButton.transform).gameObject.AddComponent<FramePs>();

		// The magma splash is its own active root object, outside the canvas.
		var magma = new GameObject("MagmaSplash");
		var splash = magma.AddComponent<MagmaSplash>();
		splash.spriteRenderer = Add<SpriteRenderer>("Blob", magma.transform);
		splash.ps = Add<ParticleSystem>("Burst", magma.transform);
	}

	static void BuildGame() {
		var main = new GameObject("GameMain").AddComponent<GameMain>();
		// Both cameras get a Physics2DRaycaster, so the event system can deliver pointer events to
		// 2D colliders under each camera.
		main.leftCamera = GameCamera("LeftCamera");
		main.rightCamera = GameCamera("RightCamera");

		var canvas = new GameObject("Canvas").transform;
		// Left items sit at x 480 and right items at x 1440, the centres of the two halves of a
		// 1920-wide canvas.
		main.leftButtonPos = UI<RectTransform>("LeftButtonPos", canvas, 480, 0);
		main.rightButtonPos = UI<RectTransform>("RightButtonPos", canvas, 1440, 0);
		main.leftTopText = UI<Text>("LeftTopText", canvas, 480, 1040);
		main.rightTopText = UI<Text>("RightTopText", canvas, 1440, 1040);
		main.leftBottomText = UI<Text>("LeftBottomText", canvas, 480, 200);
		main.rightBottomText = UI<Text>("RightBottomText", canvas, 1440, 200);
		main.leftDescText = UI<Text>("LeftDesc", canvas, 480, 540);
		main.rightDescText = UI<Text>("RightDesc", canvas, 1440, 540);
		main.leftDescSmallText = UI<Text>("LeftDescSmall", canvas, 480, 900);
		main.rightDescSmallText = UI<Text>("RightDescSmall", canvas, 1440, 900);
		// The four description texts start hidden.
		foreach (Text t in new[] { main.leftDescText, main.rightDescText, main.leftDescSmallText, main.rightDescSmallText })
			t.gameObject.SetActive(false);
		main.timerText = UI<Text>("Timer", canvas, 960, 1040);
		main.starText = UI<Text>("Star", canvas, 960, 980);

		main.levelPassTips = UI<LevelPassTips>("LevelPassTips", canvas, 960, 700);
		main.levelPassTips.tips = UI<Image>("Tips", main.levelPassTips.transform, 0, 0).transform;
		// Tips gets exactly four children, Tip0 to Tip3, in order, so GetChild(3) below returns
		// Tip3.
		for (int i = 0; i < 4; i++) UI<Text>("Tip" + i, main.levelPassTips.tips, 0, 0);
		Add<LevelPassTips_SpeedUpPointer>("Pointer", main.levelPassTips.tips.GetChild(3));
		main.levelPassTips.gameObject.SetActive(false);

		main.howToTips = UI<Image>("HowToTips", canvas, 960, 540, 200, 200).gameObject;
		main.howToTips.AddComponent<HandPoint>();
		main.howToTips.SetActive(false);
		UIButton("Home", canvas, 100, 1040, main.OnClickBack);
		UIButton("SlowDown", canvas, 1820, 1040, main.OnClickSlowDown);
		main.loseWindow = UI<Image>("LoseWindow", canvas, 960, 540, 600, 400).gameObject;
		UIButton("Revive", main.loseWindow.transform, -150, 50, main.OnClickRespawn);
		UIButton("GiveUp", main.loseWindow.transform, 150, 50, main.OnClickGiveUp);
		UIButton("GiftPack", main.loseWindow.transform, 0, -80, main.OnClickGiftPack);
		// The gift window is a child of the lose window, so it is hidden and shown along with it.
		main.giftWindow = UI<InGameGiftWindow>("GiftWindow", main.loseWindow.transform, 0, -150);
		main.giftWindow.text = UI<Text>("Text", main.giftWindow.transform, 0, 0);
		main.loseWindow.SetActive(false);
		main.resultWindow = UI<Image>("ResultWindow", canvas, 960, 540, 600, 400).gameObject;
		main.resultText = UI<Text>("Result", main.resultWindow.transform, 0, 0);
		UIButton("Back", main.resultWindow.transform, 0, -130, main.OnClickBack);
		main.resultWindow.SetActive(false);

		main.buttonType = Prefab("Prefab/Button", go => {
			go.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 160);
			var b = go.AddComponent<InputCtrlButton>();
			// Every non-public instance field of type Image gets a 200 by 160 child Image named
			// after that field. Any Image field added to InputCtrlButton is therefore filled
			// without changing this code.
			var fields = typeof(InputCtrlButton).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			foreach (var f in fields)
				if (f.FieldType == typeof(Image)) f.SetValue(b, UI<Image>(f.Name, go.transform, 0, 0, 200, 160));
		});
		// Fourteen sprites are loaded, "Button/0" to "Button/13".
		main.ButtonImage = new Sprite[14];
		for (int i = 0; i < main.ButtonImage.Length; i++) main.ButtonImage[i] = Resources.Load<Sprite>("Button/" + i);
	}

	static void BuildFreeLevel() {
		var main = new GameObject("FreeSelectMain").AddComponent<FreeSelectMain>();
		main.disableColor = new Color(0.25f, 0.25f, 0.25f);
		main.activeColor = Color.white;
		main.activeColor2nd = new Color(0.8f, 0.8f, 0.8f);
		main.highlightColor1 = new Color(1f, 0.8f, 0.2f);
		main.highlightColor2 = new Color(0.3f, 0.8f, 0.6f);
		var canvas = new GameObject("Canvas").transform;
		main.loading = UI<Image>("Loading", canvas, 960, 540, 1920, 1080).gameObject;

		var picker = UI<FreeStageSelectMenu>("StageSelectMenu", canvas, 960, 540, 1920, 1080);
		picker.frame = UI<FreeStageSelectFrame>("Frame", picker.transform, 0, 0, 1600, 800);
		// With 200 by 200 cells and no spacing set, the 1600 by 800 frame has room for 8 columns
		// by 4 rows.
		picker.frame.gameObject.AddComponent<GridLayoutGroup>().cellSize = new Vector2(200, 200);
		// The stage name and level texts are children of the picker, but they are stored on the
		// frame.
		picker.frame.selectStageNameText = UI<Text>("StageName", picker.transform, 0, 450);
		picker.frame.selectStageLevelText = UI<Text>("StageLevel", picker.transform, 0, 400);
		picker.frame.okButton = UIButton("OK", picker.transform, 300, -450, picker.OnClickOK).gameObject;
		UIButton("Cancel", picker.transform, -300, -450, picker.OnClickCancel);
		picker.frame.buttonType = Prefab("Prefab/FreeStageButton", go => {
			go.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
			go.AddComponent<Image>();
			var b = go.AddComponent<FreeStageButton>();
			// The Button's click goes to the FreeStageButton on the same prefab.
			go.AddComponent<Button>().onClick.AddListener(b.OnClick);
			b.stageIconImage = UI<Image>("Icon", go.transform, 0, 0, 160, 160);
			b.levelText = UI<Text>("Level", go.transform, 0, -80);
		});

		var show = UI<FreeLevelShowMenu>("FreeLevelMenu", canvas, 960, 540, 1920, 1080);
		show.Levels = new Transform[5];
		show.levelSelectButtons = new FreeLevelSelectButton[5];
		for (int i = 0; i < 5; i++) {
			// All five level panels share one spot, at x 100 and 1400 by 800.
			show.Levels[i] = UI<Image>("Level" + i, show.transform, 100, 0, 1400, 800).transform;
			for (int q = 0; q < 3; q++) {
				var quest = UI<FreeLevelQuest>("Quest" + q, show.Levels[i], 0, 200 - q * 200, 1200, 150).transform;
				UI<Image>("StarOff", quest, -550, 0, 80, 80).sprite = Resources.Load<Sprite>("StarOff");
				UI<Image>("StarOn", quest, -550, 0, 80, 80).sprite = Resources.Load<Sprite>("StarOn");
				// The quest label is the level number from StageLevelNumber, a dash and q + 1, all
				// inside the colour tag. The second quest of tier 0 ends in "-2</color>".
				UI<Text>("Text", quest, 50, 0, 1000, 150).text = "<color=#_S_>" + FreeSelectMain.StageLevelNumber(i) + "-" + (q + 1) + "</color>";
			}
			// Tier buttons step down by 200 from y 400, giving 400, 200, 0, -200 and -400. Their
			// names count from Tier1, while their level value counts from 0.
			var b = UI<FreeLevelSelectButton>("Tier" + (i + 1), show.transform, -800, 400 - i * 200, 160, 160);
			b.gameObject.AddComponent<Image>();
			b.gameObject.AddComponent<Button>().onClick.AddListener(b.OnClick);
			b.showMenu = show;
			b.level = i;
			b.levelText = UI<Text>("Text", b.transform, 0, 0);
			b.levelText.text = FreeSelectMain.StageLevelNumber(i);
			show.levelSelectButtons[i] = b;
		}

		UIButton("Start", show.transform, 660, -470, show.OnClickStart);
		UIButton("Return", show.transform, -660, -470, show.OnClickReturn);

		var select = UI<FreeLevelSelectMenu>("FreeLevelSelectMenu", canvas, 960, 540, 1920, 1080);
		UIButton("Play", select.transform, 660, -470, select.OnClickStart);
		UIButton("Back", select.transform, -660, -470, select.OnClickBack);
		select.freeLevelMenu = show.gameObject;
		// The two menus hold references to each other's GameObject.
		show.freeLevelSelectMenu = select.gameObject;
		// The left setting is at x -480 and the right at x 480. Both are wired to the same stage
		// picker.
		select.leftSetting = SideSetting(select, picker, true, -480);
		select.rightSetting = SideSetting(select, picker, false, 480);
		select.layout = UI<FreeLevelLayout>("Layout", select.transform, 0, -300, 1200, 150);
		var group = select.layout.gameObject.AddComponent<ToggleGroup>();
		select.layout.LayoutDiffcultText = UI<Text>("LayoutDiffcult", select.layout.transform, 0, 120);
		select.layout.layoutToggles = new Toggle[6];
		for (int i = 0; i < 6; i++) {
			// The six toggles step by 200 from x -500 to x 500 and share one ToggleGroup.
			var t = UI<Toggle>("L" + i, select.layout.transform, -500 + i * 200, 0, 150, 150);
			t.gameObject.AddComponent<Image>();
			UI<Image>("Checkmark", t.transform, 0, 0, 150, 150);
			UI<Text>("Label", t.transform, 0, 0).text = i.ToString();
			t.group = group;
			// Each toggle has two listeners: first its own FreeLevelLayoutToggle, then the
			// layout's OnSelectChanged, which ignores the new value.
			t.onValueChanged.AddListener(t.gameObject.AddComponent<FreeLevelLayoutToggle>().OnSelectChanged);
			t.onValueChanged.AddListener(on => select.layout.OnSelectChanged());
			select.layout.layoutToggles[i] = t;
		}

		main.stageSelectMenu = picker.gameObject;
		main.freeLevelMenu = show.gameObject;
		main.freeLevelSelectMenu = select.gameObject;
		// All four menus and the loading image start hidden.
		foreach (GameObject menu in new[] { main.loading, main.stageSelectMenu, main.freeLevelMenu, main.freeLevelSelectMenu })
			menu.SetActive(false);
	}

	static FreeLevelSideSetting SideSetting(FreeLevelSelectMenu menu, FreeStageSelectMenu picker, bool left, float x) {
		// Each setting is an 800 by 500 panel at height 100 on its own side.
		var s = UI<FreeLevelSideSetting>(left ? "Left" : "Right", menu.transform, x, 100, 800, 500);
		s.leftOrRight = left;
		s.levelSelectMenu = menu;
		s.stageSelectMenu = picker;
		s.stageName = UI<Text>("StageName", s.transform, 0, 100);
		s.stageLevel = UI<Text>("StageLevel", s.transform, 0, 0);
		s.diffcultText = UI<Text>("DiffcultText", s.transform, 350, -150);
		s.diffcultSlider = UI<Slider>(left ? "LeftDifficulty" : "RightDifficulty", s.transform, 0, -150, 600, 60);
		s.diffcultSlider.maxValue = 10;
		// wholeNumbers is set, so the slider only moves in whole steps up to 10.
		s.diffcultSlider.wholeNumbers = true;
		UIButton(left ? "LeftStage" : "RightStage", s.transform, 0, 200, s.OnClickSelect);
		// The listener drops the slider's value and only calls OnDiffcultChanged.
		s.diffcultSlider.onValueChanged.AddListener(v => s.OnDiffcultChanged());
		return s;
	}

	/// Where a world point shows on the screen through a game camera.
	public static Vector2 ScreenPoint(Camera cam, Vector3 w) {
		Rect r = cam.rect;
		// h is half the view's height in world units. wd is half its width, taken from the pixel
		// aspect of the camera's viewport. With rect width 0.5, height 1, a 1920 by 1080 screen
		// and orthographicSize 100, wd is 100 * 960 / 1080, about 88.9.
		float h = cam.orthographicSize, wd = h * (r.width * Screen.width) / (r.height * Screen.height);
		Vector3 c = cam.transform.position;
		// The point's offset from the camera is mapped from the range -wd..wd onto the viewport's
		// pixels. In that same example, a point at the camera's position lands at (480, 540).
		return new Vector2(r.x * Screen.width + (w.x - c.x + wd) / (2 * wd) * r.width * Screen.width,
			r.y * Screen.height + (w.y - c.y + h) / (2 * h) * r.height * Screen.height);
	}

	static Camera GameCamera(string name) {
		var cam = new GameObject(name).AddComponent<Camera>();
		cam.gameObject.AddComponent<Physics2DRaycaster>();
		return cam;
	}

	/// The shape editor: its main object, and a save button wired to OnSave.
	static void BuildShapeEditor() {
		var editor = new GameObject("ShapeEditorMain").AddComponent<ShapeEditorMain>();
		// The Save button's label, child 0, is set to "Save", and it sits near the lower right of
		// a new canvas.
		UIButton("Save", new GameObject("Canvas").transform, 1760, 80, editor.OnSave).transform.GetChild(0).GetComponent<Text>().text = "Save";
	}
}
