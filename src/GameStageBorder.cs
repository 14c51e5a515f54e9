/*
 * Sizes and positions an orthographic camera so a fixed-size game area fits the screen, and builds
 * the rectangular walls and margin panels that surround that area. The static camera methods
 * reserve a bottom and a top share of a 1080-tall reference screen, fit the world either by height
 * or by width into the band left between them, and then shift the camera so the world origin sits
 * in the middle of that band. The instance Init methods each build one stage shape around the
 * origin from quads and 2D box colliders, parent everything to the given stage transform, and
 * record the inner edges of the walls in top, bottom, left and right. The camera methods and the
 * Init methods share no state; callers pair them, and SetCameraSize uses the same stageWidth and
 * stageHeight that Init builds.
 */
using UnityEngine;

/// <summary>
/// Plain class created with new; an instance keeps references to the objects made by its most
/// recent Init call, and a second call creates a fresh set and overwrites the fields while the
/// earlier objects remain under their stage.
/// </summary>
public class GameStageBorder
{
    /// <summary>
    /// Wall objects. Each carries a visible quad (except the side walls in InitPlatform) and a
    /// BoxCollider2D the same size as the wall; a field stays unassigned when the Init variant
    /// builds no wall for that side (no top wall in InitPlatform, no top or bottom wall in
    /// InitRoad).
    /// </summary>
    public GameObject topBorder;
    public GameObject bottomBorder;
    public GameObject leftBorder;
    public GameObject rightBorder;
    /// <summary>
    /// Margin panels placed just outside the walls and filled with the caller's bgColor; their
    /// colliders are created disabled.
    /// </summary>
    public GameObject topBackground;
    public GameObject bottomBackground;
    public GameObject leftBackground;
    public GameObject rightBackground;

    /// <summary>
    /// Inner faces of the walls: each Init sets them to its outer extents moved inward by half of
    /// borderSize, e.g. top = 200 - 2 / 2 = 199 in Init. They are set even for sides where that
    /// variant builds no wall.
    /// </summary>
    public float top, bottom, left, right, borderSize;
    /// <summary>
    /// These match the full-size Init layout: r - l = 180 - (-180) = 360 wide and t - b = 200 -
    /// (-200) = 400 tall.
    /// </summary>
    public const float stageWidth = 360.0f;
    public const float stageHeight = 400.0f;

    /// <summary>
    /// Fits a gameWorldWidth by gameWorldHeight area into the screen: the usable band is the screen
    /// height minus a 205/1080 share at the bottom and an 80/1080 share at the top, and half the
    /// screen width. The world fills whichever of those two limits it hits first, and the camera is
    /// moved so that world y = 0 lands in the middle of the band.
    /// </summary>
    public static void SetCameraSizeFixSize(Camera ca, float gameWorldWidth, float gameWorldHeight)
    {
        var MiddleY = 175.0f;
        // Fractions of a 1080-pixel reference height: Anchor = 205 / 1080 ≈ 0.190 is kept clear at
        // the bottom, safeArea = 80 / 1080 ≈ 0.074 at the top.
        var Anchor = (MiddleY + 30.0f) / 1080.0f;
        var safeArea = 80 / 1080.0f;

        // Pixel height left for the world, here 795/1080 of the screen; on a 1080-high screen that
        // is 795 pixels.
        float height = Screen.height * (1 - Anchor - safeArea);
        // Only half the screen width is given to the world. Screen.width is an int, so this is
        // integer division and an odd width loses its half pixel.
        float width = Screen.width / 2;

        float outSize;
        // Compares tall-ness: when the world's height/width ratio exceeds the band's, height is
        // the limiting side and the first branch fits by height; otherwise the second branch fits
        // by width.
        if (gameWorldHeight / gameWorldWidth > height / width)
        {
            // Orthographic size is half the visible world height, so scaling by Screen.height /
            // height makes gameWorldHeight span exactly the band. Example: height 400 on a
            // 1080-high screen gives 200 × 1080 / 795 ≈ 271.7.
            outSize = (gameWorldHeight * 0.5f) * Screen.height / height;
        }
        else
        {
            // Width fit with 20% extra room. The visible world width is 2 × outSize × Screen.width
            // / Screen.height, which works out to 2 × gameW, so gameW fills half the screen width.
            // Example: width 380 on 1080×1920 gives gameW 456 and outSize 228 × 1920 / 540 ≈
            // 810.7.
            var gameW = gameWorldWidth * 1.2f;
            outSize = (gameW * 0.5f) * Screen.height / (Screen.width / 2);
        }

        // The band's center lies (Anchor - safeArea) / 2 of the screen height above the screen
        // center, and the screen spans 2 × outSize world units, so the camera moves down by
        // (Anchor - safeArea) × outSize. Example: (125 / 1080) × 271.7 ≈ 31.4, giving moveY ≈
        // -31.4.
        var moveY = -(Anchor - safeArea) * outSize;
        ca.orthographicSize = outSize;
        // x stays 0 so the world stays centered horizontally; z -10 puts the camera on the
        // negative-z side of the stage objects, which the Init methods place at z -1.
        ca.transform.position = new Vector3(0.0f, moveY, -10);
    }

    /// <summary>
    /// Same fit as SetCameraSizeFixSize, except the bottom and top reserves are passed in as pixels
    /// of a 1080-high reference screen instead of being fixed. With the defaults, 120 and 80, the
    /// band is 880/1080 of the screen height.
    /// </summary>
    public static void SetCameraSizeFixSizeNoButton(Camera ca, float gameWorldWidth, float gameWorldHeight, float bottom = 120, float top = 80)
    {
        // bottom and top are divided by 1080, so they scale with the actual screen height. Their
        // sum must stay below 1080, or height becomes zero or negative and the fit breaks down.
        var Anchor = bottom / 1080.0f;
        var safeArea = top / 1080.0f;

        float height = Screen.height * (1 - Anchor - safeArea);
        float width = Screen.width / 2;

        float outSize;
        // Branch choice and both size formulas are the same as in SetCameraSizeFixSize; see the
        // examples there.
        if (gameWorldHeight / gameWorldWidth > height / width)
        {
            outSize = (gameWorldHeight * 0.5f) * Screen.height / height;
        }
        else
        {
            var gameW = gameWorldWidth * 1.2f;
            outSize = (gameW * 0.5f) * Screen.height / (Screen.width / 2);
        }

        // With the defaults, (120 - 80) / 1080 ≈ 0.037, so the camera drops by about 0.037 ×
        // outSize. It moves up instead if top is larger than bottom.
        var moveY = -(Anchor - safeArea) * outSize;
        ca.orthographicSize = outSize;
        ca.transform.position = new Vector3(0.0f, moveY, -10);
    }

    /// <summary>
    /// Camera fit for the stage built by Init. It uses SetCameraSizeFixSize's fixed 205/80 reserves
    /// and takes the world size from stageHeight and stageWidth.
    /// </summary>
    public static void SetCameraSize(Camera ca)
    {
        var MiddleY = 175.0f;
        var Anchor = (MiddleY + 30.0f) / 1080.0f;
        var safeArea = 80 / 1080.0f;

        float height = Screen.height * (1 - Anchor - safeArea);
        float width = Screen.width / 2;

        float wHeight = GameStageBorder.stageHeight;
        // The extra 20 units widen the fitted area beyond the 360-unit stage so a margin shows
        // past the side walls, before the 1.2 factor of the width branch is applied.
        float wWidth = GameStageBorder.stageWidth + 20.0f;

        float outSize;
        // Example on 1920×1080: 400 / 380 ≈ 1.05 exceeds 795 / 960 ≈ 0.83, so the height branch
        // runs and outSize ≈ 271.7. On 1080×1920 the band ratio is about 2.62, so the width branch
        // runs and outSize ≈ 810.7.
        if (wHeight / wWidth > height / width)
        {
            outSize = (wHeight * 0.5f) * Screen.height / height;
        }
        else
        {
            var gameW = wWidth * 1.2f;
            outSize = (gameW * 0.5f) * Screen.height / (Screen.width / 2);
        }

        var moveY = -(Anchor - safeArea) * outSize;
        ca.orthographicSize = outSize;
        ca.transform.position = new Vector3(0.0f, moveY, -10);
    }

    /// <summary>
    /// Builds the full 360×400 stage: four visible walls with colliders, plus four background
    /// panels outside them. Every object is parented to stage (left as root objects if stage is
    /// null) and put on the given layer.
    /// </summary>
    public void Init(Transform stage, int layer, Color bgColor)
    {
        // Outer extents around the origin, wall thickness 2, and z -1 for all created objects.
        float t = 200, b = -200, l = -180, r = 180, size = 2, z = -1;

        // Gives top 199, bottom -199, left -179, right 179: the inner faces of the walls, centered
        // on the extents.
        borderSize = size;
        top = t - borderSize / 2;
        bottom = b + borderSize / 2;
        left = l + borderSize / 2;
        right = r - borderSize / 2;

        topBorder = new GameObject();
        // Position is set before parenting, so it is a world position. Assigning transform.parent
        // afterwards keeps the world pose.
        topBorder.transform.position = new Vector3(0, t, z);
        topBorder.transform.localScale = new Vector3(1, 1, 1);
        topBorder.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad topBorderQuad = topBorder.AddComponent<Quad>();
        // Horizontal walls are r - l + size = 362 long, spanning x -181..181, so they cover the
        // corners where they meet the side walls; the side walls only span t - b = 400 (y
        // -200..200).
        topBorderQuad.width = r - l + size;
        topBorderQuad.height = size;
        // Wall color comes from the shared style table, not from bgColor.
        topBorderQuad.material.color = StageUtils.styleColors[StageUtils.StyleNormal];
        BoxCollider2D topBorderCollider = topBorder.AddComponent<BoxCollider2D>();
        topBorderCollider.offset = Vector2.zero;
        // The collider matches the quad exactly, with zero offset, so the solid area is the
        // visible area.
        topBorderCollider.size = new Vector2(r - l + size, size);
        topBorder.layer = layer;
        topBorder.transform.parent = stage;
        topBorder.name = "Top";
        topBorder.AddComponent<StageSetter>().colorSetter = true;

        bottomBorder = new GameObject();
        bottomBorder.transform.position = new Vector3(0, b, z);
        bottomBorder.transform.localScale = new Vector3(1, 1, 1);
        bottomBorder.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad bottomBorderQuad = bottomBorder.AddComponent<Quad>();
        bottomBorderQuad.width = r - l + size;
        bottomBorderQuad.height = size;
        bottomBorderQuad.material.color = StageUtils.styleColors[StageUtils.StyleNormal];
        BoxCollider2D bottomBorderCollider = bottomBorder.AddComponent<BoxCollider2D>();
        bottomBorderCollider.offset = Vector2.zero;
        bottomBorderCollider.size = new Vector2(r - l + size, size);
        bottomBorder.layer = layer;
        bottomBorder.transform.parent = stage;
        bottomBorder.name = "Bottom";
        bottomBorder.AddComponent<StageSetter>().colorSetter = true;

        leftBorder = new GameObject();
        // Side walls are centered at mid-height, (t + b) / 2, which is 0 here.
        leftBorder.transform.position = new Vector3(l, (t + b) / 2, z);
        leftBorder.transform.localScale = new Vector3(1, 1, 1);
        leftBorder.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad leftBorderQuad = leftBorder.AddComponent<Quad>();
        leftBorderQuad.width = size;
        leftBorderQuad.height = t - b;
        leftBorderQuad.material.color = StageUtils.styleColors[StageUtils.StyleNormal];
        BoxCollider2D leftBorderCollider = leftBorder.AddComponent<BoxCollider2D>();
        leftBorderCollider.offset = Vector2.zero;
        leftBorderCollider.size = new Vector2(size, t - b);
        leftBorder.layer = layer;
        leftBorder.transform.parent = stage;
        leftBorder.name = "Left";
        leftBorder.AddComponent<StageSetter>().colorSetter = true;

        rightBorder = new GameObject();
        rightBorder.transform.position = new Vector3(r, (t + b) / 2, z);
        rightBorder.transform.localScale = new Vector3(1, 1, 1);
        rightBorder.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad rightBorderQuad = rightBorder.AddComponent<Quad>();
        rightBorderQuad.width = size;
        rightBorderQuad.height = t - b;
        rightBorderQuad.material.color = StageUtils.styleColors[StageUtils.StyleNormal];
        BoxCollider2D rightBorderCollider = rightBorder.AddComponent<BoxCollider2D>();
        rightBorderCollider.offset = Vector2.zero;
        rightBorderCollider.size = new Vector2(size, t - b);
        rightBorder.layer = layer;
        rightBorder.transform.parent = stage;
        rightBorder.name = "Right";
        rightBorder.AddComponent<StageSetter>().colorSetter = true;

        // Each panel is set back adjust = 100 from the wall's outer face, and since the panels are
        // 200 thick, that puts their inner edge flush with the wall. Example: the top panel is
        // centered at 200 + 1 + 100 = 301 and spans y 201..401, starting right at the wall's outer
        // edge of 201.
        float adjust = 100;
        topBackground = new GameObject();
        topBackground.transform.position = new Vector3(0, t + size / 2 + adjust, z);
        topBackground.transform.localScale = new Vector3(1, 1, 1);
        topBackground.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad topBackgroundQuad = topBackground.AddComponent<Quad>();
        // Horizontal panels are 362 + 200 = 562 wide, spanning x -281..281.
        topBackgroundQuad.width = r - l + size + 200;
        topBackgroundQuad.height = 200;
        topBackgroundQuad.material.color = bgColor;
        topBackground.layer = layer;
        topBackground.transform.parent = stage;
        topBackground.name = "BgTop";
        var topCol = topBackground.AddComponent<BoxCollider2D>();
        topCol.offset = Vector2.zero;
        topCol.size = new Vector2(topBackgroundQuad.width, topBackgroundQuad.height);
        // The panel collider is sized to the quad but disabled, so it takes part in no physics
        // until something enables it.
        topCol.enabled = false;

        bottomBackground = new GameObject();
        bottomBackground.transform.position = new Vector3(0, b - size / 2 - adjust, z);
        bottomBackground.transform.localScale = new Vector3(1, 1, 1);
        bottomBackground.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad bottomBackgroundQuad = bottomBackground.AddComponent<Quad>();
        bottomBackgroundQuad.width = r - l + size + 200;
        bottomBackgroundQuad.height = 200;
        bottomBackgroundQuad.material.color = bgColor;
        bottomBackground.layer = layer;
        bottomBackground.transform.parent = stage;
        bottomBackground.name = "BgBottom";
        var bottomCol = bottomBackground.AddComponent<BoxCollider2D>();
        bottomCol.offset = Vector2.zero;
        bottomCol.size = new Vector2(bottomBackgroundQuad.width, bottomBackgroundQuad.height);
        bottomCol.enabled = false;

        leftBackground = new GameObject();
        // Left panel center x = -180 - 1 - 100 = -281, spanning -381..-181, flush with the left
        // wall's outer face at -181.
        leftBackground.transform.position = new Vector3(l - size / 2 - adjust, (t + b) / 2, z);
        leftBackground.transform.localScale = new Vector3(1, 1, 1);
        leftBackground.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad leftBackgroundQuad = leftBackground.AddComponent<Quad>();
        leftBackgroundQuad.width = 200;
        // Side panels are 400 + 2 + 200 = 602 tall, spanning y -301..301.
        leftBackgroundQuad.height = t - b + size + 200;
        leftBackgroundQuad.material.color = bgColor;
        leftBackground.layer = layer;
        leftBackground.transform.parent = stage;
        leftBackground.name = "BgLeft";
        var leftCol = leftBackground.AddComponent<BoxCollider2D>();
        leftCol.offset = Vector2.zero;
        leftCol.size = new Vector2(leftBackgroundQuad.width, leftBackgroundQuad.height);
        leftCol.enabled = false;

        rightBackground = new GameObject();
        rightBackground.transform.position = new Vector3(r + size / 2 + adjust, (t + b) / 2, z);
        rightBackground.transform.localScale = new Vector3(1, 1, 1);
        rightBackground.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad rightBackgroundQuad = rightBackground.AddComponent<Quad>();
        rightBackgroundQuad.width = 200;
        rightBackgroundQuad.height = t - b + size + 200;
        rightBackgroundQuad.material.color = bgColor;
        rightBackground.layer = layer;
        rightBackground.transform.parent = stage;
        rightBackground.name = "BgRight";

        var rightCol = rightBackground.AddComponent<BoxCollider2D>();
        rightCol.offset = Vector2.zero;
        rightCol.size = new Vector2(rightBackgroundQuad.width, rightBackgroundQuad.height);
        rightCol.enabled = false;
    }

    /// <summary>
    /// Same construction as Init with a shorter 360×150 stage; every offset and size formula is
    /// unchanged, only t and b differ.
    /// </summary>
    public void InitSmall(Transform stage, int layer, Color bgColor)
    {
        // 150 units tall instead of 400. The camera methods do not read these values, so a
        // matching fit needs explicit sizes passed to SetCameraSizeFixSize or
        // SetCameraSizeFixSizeNoButton.
        float t = 75, b = -75, l = -180, r = 180, size = 2, z = -1;

        borderSize = size;
        // Gives top 74, bottom -74, left -179, right 179.
        top = t - borderSize / 2;
        bottom = b + borderSize / 2;
        left = l + borderSize / 2;
        right = r - borderSize / 2;

        topBorder = new GameObject();
        topBorder.transform.position = new Vector3(0, t, z);
        topBorder.transform.localScale = new Vector3(1, 1, 1);
        topBorder.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad topBorderQuad = topBorder.AddComponent<Quad>();
        topBorderQuad.width = r - l + size;
        topBorderQuad.height = size;
        topBorderQuad.material.color = StageUtils.styleColors[StageUtils.StyleNormal];
        BoxCollider2D topBorderCollider = topBorder.AddComponent<BoxCollider2D>();
        topBorderCollider.offset = Vector2.zero;
        topBorderCollider.size = new Vector2(r - l + size, size);
        topBorder.layer = layer;
        topBorder.transform.parent = stage;
        topBorder.name = "Top";
        topBorder.AddComponent<StageSetter>().colorSetter = true;

        bottomBorder = new GameObject();
        bottomBorder.transform.position = new Vector3(0, b, z);
        bottomBorder.transform.localScale = new Vector3(1, 1, 1);
        bottomBorder.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad bottomBorderQuad = bottomBorder.AddComponent<Quad>();
        bottomBorderQuad.width = r - l + size;
        bottomBorderQuad.height = size;
        bottomBorderQuad.material.color = StageUtils.styleColors[StageUtils.StyleNormal];
        BoxCollider2D bottomBorderCollider = bottomBorder.AddComponent<BoxCollider2D>();
        bottomBorderCollider.offset = Vector2.zero;
        bottomBorderCollider.size = new Vector2(r - l + size, size);
        bottomBorder.layer = layer;
        bottomBorder.transform.parent = stage;
        bottomBorder.name = "Bottom";
        bottomBorder.AddComponent<StageSetter>().colorSetter = true;

        leftBorder = new GameObject();
        leftBorder.transform.position = new Vector3(l, (t + b) / 2, z);
        leftBorder.transform.localScale = new Vector3(1, 1, 1);
        leftBorder.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad leftBorderQuad = leftBorder.AddComponent<Quad>();
        leftBorderQuad.width = size;
        leftBorderQuad.height = t - b;
        leftBorderQuad.material.color = StageUtils.styleColors[StageUtils.StyleNormal];
        BoxCollider2D leftBorderCollider = leftBorder.AddComponent<BoxCollider2D>();
        leftBorderCollider.offset = Vector2.zero;
        leftBorderCollider.size = new Vector2(size, t - b);
        leftBorder.layer = layer;
        leftBorder.transform.parent = stage;
        leftBorder.name = "Left";
        leftBorder.AddComponent<StageSetter>().colorSetter = true;

        rightBorder = new GameObject();
        rightBorder.transform.position = new Vector3(r, (t + b) / 2, z);
        rightBorder.transform.localScale = new Vector3(1, 1, 1);
        rightBorder.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad rightBorderQuad = rightBorder.AddComponent<Quad>();
        rightBorderQuad.width = size;
        rightBorderQuad.height = t - b;
        rightBorderQuad.material.color = StageUtils.styleColors[StageUtils.StyleNormal];
        BoxCollider2D rightBorderCollider = rightBorder.AddComponent<BoxCollider2D>();
        rightBorderCollider.offset = Vector2.zero;
        rightBorderCollider.size = new Vector2(size, t - b);
        rightBorder.layer = layer;
        rightBorder.transform.parent = stage;
        rightBorder.name = "Right";
        rightBorder.AddComponent<StageSetter>().colorSetter = true;

        // Top panel center y = 75 + 1 + 100 = 176, spanning 76..276; side panels are 150 + 2 + 200
        // = 352 tall.
        float adjust = 100;
        topBackground = new GameObject();
        topBackground.transform.position = new Vector3(0, t + size / 2 + adjust, z);
        topBackground.transform.localScale = new Vector3(1, 1, 1);
        topBackground.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad topBackgroundQuad = topBackground.AddComponent<Quad>();
        topBackgroundQuad.width = r - l + size + 200;
        topBackgroundQuad.height = 200;
        topBackgroundQuad.material.color = bgColor;
        topBackground.layer = layer;
        topBackground.transform.parent = stage;
        topBackground.name = "BgTop";
        var topCol = topBackground.AddComponent<BoxCollider2D>();
        topCol.offset = Vector2.zero;
        topCol.size = new Vector2(topBackgroundQuad.width, topBackgroundQuad.height);
        topCol.enabled = false;

        bottomBackground = new GameObject();
        bottomBackground.transform.position = new Vector3(0, b - size / 2 - adjust, z);
        bottomBackground.transform.localScale = new Vector3(1, 1, 1);
        bottomBackground.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad bottomBackgroundQuad = bottomBackground.AddComponent<Quad>();
        bottomBackgroundQuad.width = r - l + size + 200;
        bottomBackgroundQuad.height = 200;
        bottomBackgroundQuad.material.color = bgColor;
        bottomBackground.layer = layer;
        bottomBackground.transform.parent = stage;
        bottomBackground.name = "BgBottom";
        var bottomCol = bottomBackground.AddComponent<BoxCollider2D>();
        bottomCol.offset = Vector2.zero;
        bottomCol.size = new Vector2(bottomBackgroundQuad.width, bottomBackgroundQuad.height);
        bottomCol.enabled = false;

        leftBackground = new GameObject();
        leftBackground.transform.position = new Vector3(l - size / 2 - adjust, (t + b) / 2, z);
        leftBackground.transform.localScale = new Vector3(1, 1, 1);
        leftBackground.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad leftBackgroundQuad = leftBackground.AddComponent<Quad>();
        leftBackgroundQuad.width = 200;
        leftBackgroundQuad.height = t - b + size + 200;
        leftBackgroundQuad.material.color = bgColor;
        leftBackground.layer = layer;
        leftBackground.transform.parent = stage;
        leftBackground.name = "BgLeft";
        var leftCol = leftBackground.AddComponent<BoxCollider2D>();
        leftCol.offset = Vector2.zero;
        leftCol.size = new Vector2(leftBackgroundQuad.width, leftBackgroundQuad.height);
        leftCol.enabled = false;

        rightBackground = new GameObject();
        rightBackground.transform.position = new Vector3(r + size / 2 + adjust, (t + b) / 2, z);
        rightBackground.transform.localScale = new Vector3(1, 1, 1);
        rightBackground.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad rightBackgroundQuad = rightBackground.AddComponent<Quad>();
        rightBackgroundQuad.width = 200;
        rightBackgroundQuad.height = t - b + size + 200;
        rightBackgroundQuad.material.color = bgColor;
        rightBackground.layer = layer;
        rightBackground.transform.parent = stage;
        rightBackground.name = "BgRight";

        var rightCol = rightBackground.AddComponent<BoxCollider2D>();
        rightCol.offset = Vector2.zero;
        rightCol.size = new Vector2(rightBackgroundQuad.width, rightBackgroundQuad.height);
        rightCol.enabled = false;
    }

    /// <summary>
    /// Builds the 360×150 stage of InitSmall but open at the top: there is a visible floor, the
    /// side walls are colliders only, and all four background panels are built.
    /// </summary>
    public void InitPlatform(Transform stage, int layer, Color bgColor)
    {
        // Same extents as InitSmall, so the bounds fields get the same values, including top = 74
        // even though no top wall exists.
        float t = 75, b = -75, l = -180, r = 180, size = 2, z = -1;

        borderSize = size;
        top = t - borderSize / 2;
        bottom = b + borderSize / 2;
        left = l + borderSize / 2;
        right = r - borderSize / 2;

        // No top wall is built here, so topBorder is left as it was before the call.
        bottomBorder = new GameObject();
        bottomBorder.transform.position = new Vector3(0, b, z);
        bottomBorder.transform.localScale = new Vector3(1, 1, 1);
        bottomBorder.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad bottomBorderQuad = bottomBorder.AddComponent<Quad>();
        bottomBorderQuad.width = r - l + size;
        bottomBorderQuad.height = size;
        bottomBorderQuad.material.color = StageUtils.styleColors[StageUtils.StyleNormal];
        BoxCollider2D bottomBorderCollider = bottomBorder.AddComponent<BoxCollider2D>();
        bottomBorderCollider.offset = Vector2.zero;
        bottomBorderCollider.size = new Vector2(r - l + size, size);
        bottomBorder.layer = layer;
        bottomBorder.transform.parent = stage;
        bottomBorder.name = "Bottom";
        bottomBorder.AddComponent<StageSetter>().colorSetter = true;

        // Side walls get a collider but no Quad component, so they block without being drawn; only
        // the floor is visible.
        leftBorder = new GameObject();
        leftBorder.transform.position = new Vector3(l, (t + b) / 2, z);
        leftBorder.transform.localScale = new Vector3(1, 1, 1);
        leftBorder.transform.localEulerAngles = new Vector3(0, 0, 0);
        BoxCollider2D leftBorderCollider = leftBorder.AddComponent<BoxCollider2D>();
        leftBorderCollider.offset = Vector2.zero;
        leftBorderCollider.size = new Vector2(size, t - b);
        leftBorder.layer = layer;
        leftBorder.transform.parent = stage;
        leftBorder.name = "Left";
        leftBorder.AddComponent<StageSetter>().colorSetter = true;

        rightBorder = new GameObject();
        rightBorder.transform.position = new Vector3(r, (t + b) / 2, z);
        rightBorder.transform.localScale = new Vector3(1, 1, 1);
        rightBorder.transform.localEulerAngles = new Vector3(0, 0, 0);
        BoxCollider2D rightBorderCollider = rightBorder.AddComponent<BoxCollider2D>();
        rightBorderCollider.offset = Vector2.zero;
        rightBorderCollider.size = new Vector2(size, t - b);
        rightBorder.layer = layer;
        rightBorder.transform.parent = stage;
        rightBorder.name = "Right";
        rightBorder.AddComponent<StageSetter>().colorSetter = true;

        float adjust = 100;
        // The top background panel is still placed above the open top, centered at y 176, with its
        // collider disabled like the others.
        topBackground = new GameObject();
        topBackground.transform.position = new Vector3(0, t + size / 2 + adjust, z);
        topBackground.transform.localScale = new Vector3(1, 1, 1);
        topBackground.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad topBackgroundQuad = topBackground.AddComponent<Quad>();
        topBackgroundQuad.width = r - l + size + 200;
        topBackgroundQuad.height = 200;
        topBackgroundQuad.material.color = bgColor;
        topBackground.layer = layer;
        topBackground.transform.parent = stage;
        topBackground.name = "BgTop";
        var topCol = topBackground.AddComponent<BoxCollider2D>();
        topCol.offset = Vector2.zero;
        topCol.size = new Vector2(topBackgroundQuad.width, topBackgroundQuad.height);
        topCol.enabled = false;

        bottomBackground = new GameObject();
        bottomBackground.transform.position = new Vector3(0, b - size / 2 - adjust, z);
        bottomBackground.transform.localScale = new Vector3(1, 1, 1);
        bottomBackground.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad bottomBackgroundQuad = bottomBackground.AddComponent<Quad>();
        bottomBackgroundQuad.width = r - l + size + 200;
        bottomBackgroundQuad.height = 200;
        bottomBackgroundQuad.material.color = bgColor;
        bottomBackground.layer = layer;
        bottomBackground.transform.parent = stage;
        bottomBackground.name = "BgBottom";
        var bottomCol = bottomBackground.AddComponent<BoxCollider2D>();
        bottomCol.offset = Vector2.zero;
        bottomCol.size = new Vector2(bottomBackgroundQuad.width, bottomBackgroundQuad.height);
        bottomCol.enabled = false;

        leftBackground = new GameObject();
        leftBackground.transform.position = new Vector3(l - size / 2 - adjust, (t + b) / 2, z);
        leftBackground.transform.localScale = new Vector3(1, 1, 1);
        leftBackground.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad leftBackgroundQuad = leftBackground.AddComponent<Quad>();
        leftBackgroundQuad.width = 200;
        leftBackgroundQuad.height = t - b + size + 200;
        leftBackgroundQuad.material.color = bgColor;
        leftBackground.layer = layer;
        leftBackground.transform.parent = stage;
        leftBackground.name = "BgLeft";
        var leftCol = leftBackground.AddComponent<BoxCollider2D>();
        leftCol.offset = Vector2.zero;
        leftCol.size = new Vector2(leftBackgroundQuad.width, leftBackgroundQuad.height);
        leftCol.enabled = false;

        rightBackground = new GameObject();
        rightBackground.transform.position = new Vector3(r + size / 2 + adjust, (t + b) / 2, z);
        rightBackground.transform.localScale = new Vector3(1, 1, 1);
        rightBackground.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad rightBackgroundQuad = rightBackground.AddComponent<Quad>();
        rightBackgroundQuad.width = 200;
        rightBackgroundQuad.height = t - b + size + 200;
        rightBackgroundQuad.material.color = bgColor;
        rightBackground.layer = layer;
        rightBackground.transform.parent = stage;
        rightBackground.name = "BgRight";

        var rightCol = rightBackground.AddComponent<BoxCollider2D>();
        rightCol.offset = Vector2.zero;
        rightCol.size = new Vector2(rightBackgroundQuad.width, rightBackgroundQuad.height);
        rightCol.enabled = false;
    }

    /// <summary>
    /// Builds a tall, narrow 180×360 stage with only left and right walls, leaving the top and
    /// bottom open, plus the same four background panels.
    /// </summary>
    public void InitRoad(Transform stage, int layer, Color bgColor)
    {
        // 180 wide and 360 tall; z and wall size match the other layouts.
        float t = 180, b = -180, l = -90, r = 90, size = 2, z = -1;

        borderSize = size;
        // Gives top 179, bottom -179, left -89, right 89. top and bottom are set although no walls
        // exist on those sides.
        top = t - borderSize / 2;
        bottom = b + borderSize / 2;
        left = l + borderSize / 2;
        right = r - borderSize / 2;

        // Only the side walls are created. topBorder and bottomBorder keep their previous values.
        leftBorder = new GameObject();
        leftBorder.transform.position = new Vector3(l, (t + b) / 2, z);
        leftBorder.transform.localScale = new Vector3(1, 1, 1);
        leftBorder.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad leftBorderQuad = leftBorder.AddComponent<Quad>();
        leftBorderQuad.width = size;
        leftBorderQuad.height = t - b;
        leftBorderQuad.material.color = StageUtils.styleColors[StageUtils.StyleNormal];
        BoxCollider2D leftBorderCollider = leftBorder.AddComponent<BoxCollider2D>();
        leftBorderCollider.offset = Vector2.zero;
        leftBorderCollider.size = new Vector2(size, t - b);
        leftBorder.layer = layer;
        leftBorder.transform.parent = stage;
        leftBorder.name = "Left";
        leftBorder.AddComponent<StageSetter>().colorSetter = true;

        rightBorder = new GameObject();
        rightBorder.transform.position = new Vector3(r, (t + b) / 2, z);
        rightBorder.transform.localScale = new Vector3(1, 1, 1);
        rightBorder.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad rightBorderQuad = rightBorder.AddComponent<Quad>();
        rightBorderQuad.width = size;
        rightBorderQuad.height = t - b;
        rightBorderQuad.material.color = StageUtils.styleColors[StageUtils.StyleNormal];
        BoxCollider2D rightBorderCollider = rightBorder.AddComponent<BoxCollider2D>();
        rightBorderCollider.offset = Vector2.zero;
        rightBorderCollider.size = new Vector2(size, t - b);
        rightBorder.layer = layer;
        rightBorder.transform.parent = stage;
        rightBorder.name = "Right";
        rightBorder.AddComponent<StageSetter>().colorSetter = true;

        // Horizontal panels are 180 + 2 + 200 = 382 wide, spanning x -191..191; the top panel is
        // centered at 180 + 1 + 100 = 281. The left panel is centered at x -191, flush with the
        // wall's outer face at -91.
        float adjust = 100;
        topBackground = new GameObject();
        topBackground.transform.position = new Vector3(0, t + size / 2 + adjust, z);
        topBackground.transform.localScale = new Vector3(1, 1, 1);
        topBackground.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad topBackgroundQuad = topBackground.AddComponent<Quad>();
        topBackgroundQuad.width = r - l + size + 200;
        topBackgroundQuad.height = 200;
        topBackgroundQuad.material.color = bgColor;
        topBackground.layer = layer;
        topBackground.transform.parent = stage;
        topBackground.name = "BgTop";
        var topCol = topBackground.AddComponent<BoxCollider2D>();
        topCol.offset = Vector2.zero;
        topCol.size = new Vector2(topBackgroundQuad.width, topBackgroundQuad.height);
        topCol.enabled = false;

        bottomBackground = new GameObject();
        bottomBackground.transform.position = new Vector3(0, b - size / 2 - adjust, z);
        bottomBackground.transform.localScale = new Vector3(1, 1, 1);
        bottomBackground.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad bottomBackgroundQuad = bottomBackground.AddComponent<Quad>();
        bottomBackgroundQuad.width = r - l + size + 200;
        bottomBackgroundQuad.height = 200;
        bottomBackgroundQuad.material.color = bgColor;
        bottomBackground.layer = layer;
        bottomBackground.transform.parent = stage;
        bottomBackground.name = "BgBottom";
        var bottomCol = bottomBackground.AddComponent<BoxCollider2D>();
        bottomCol.offset = Vector2.zero;
        bottomCol.size = new Vector2(bottomBackgroundQuad.width, bottomBackgroundQuad.height);
        bottomCol.enabled = false;

        leftBackground = new GameObject();
        leftBackground.transform.position = new Vector3(l - size / 2 - adjust, (t + b) / 2, z);
        leftBackground.transform.localScale = new Vector3(1, 1, 1);
        leftBackground.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad leftBackgroundQuad = leftBackground.AddComponent<Quad>();
        leftBackgroundQuad.width = 200;
        leftBackgroundQuad.height = t - b + size + 200;
        leftBackgroundQuad.material.color = bgColor;
        leftBackground.layer = layer;
        leftBackground.transform.parent = stage;
        leftBackground.name = "BgLeft";
        var leftCol = leftBackground.AddComponent<BoxCollider2D>();
        leftCol.offset = Vector2.zero;
        leftCol.size = new Vector2(leftBackgroundQuad.width, leftBackgroundQuad.height);
        leftCol.enabled = false;

        rightBackground = new GameObject();
        rightBackground.transform.position = new Vector3(r + size / 2 + adjust, (t + b) / 2, z);
        rightBackground.transform.localScale = new Vector3(1, 1, 1);
        rightBackground.transform.localEulerAngles = new Vector3(0, 0, 0);
        Quad rightBackgroundQuad = rightBackground.AddComponent<Quad>();
        rightBackgroundQuad.width = 200;
        rightBackgroundQuad.height = t - b + size + 200;
        rightBackgroundQuad.material.color = bgColor;
        rightBackground.layer = layer;
        rightBackground.transform.parent = stage;
        rightBackground.name = "BgRight";

        var rightCol = rightBackground.AddComponent<BoxCollider2D>();
        rightCol.offset = Vector2.zero;
        rightCol.size = new Vector2(rightBackgroundQuad.width, rightBackgroundQuad.height);
        rightCol.enabled = false;
    }

    void Update()
    {

    }
}
