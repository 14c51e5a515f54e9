/*
 * Outlines a Quad with four child strips two units thick in the normal style colour, all built
 * once in Start on the parent's layer at local z -0.01. Strip centres sit at half of the quad size
 * minus one. With width 100 and height 50 the top strip is centred at y 24.5 and is 101 wide, and
 * the left strip sits at x -49.5 and is 51 tall.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
    public void Start()
    {
        var thisQuad = GetComponent<Quad>();
        var heightQuad = thisQuad.height - 1;
        var widthQuad = thisQuad.width - 1;

        //top
        {
            var strip = new GameObject();
            // Sharing the wall's layer means any camera that culls by layer treats the strip like
            // the wall.
            strip.layer = gameObject.layer;
            strip.transform.parent = transform;

            strip.transform.localPosition = new Vector3(0, heightQuad / 2, -0.01f);
            strip.transform.localScale = new Vector3(1f, 1f, 1f);
            strip.transform.localEulerAngles = new Vector3(0, 0f, 0f);
            var quad = strip.AddComponent<Quad>();
            // The extra 2 extends each end by one unit, so the horizontal strips cover the corners
            // where the side strips meet them.
            quad.width = widthQuad + 2;
            quad.height = 2;

            quad.material.color = StageUtils.styleColors[StageUtils.StyleNormal];
        }

        //bottom
        {
            var strip = new GameObject();
            strip.layer = gameObject.layer;
            strip.transform.parent = transform;

            strip.transform.localPosition = new Vector3(0, -heightQuad / 2, -0.01f);
            strip.transform.localScale = new Vector3(1f, 1f, 1f);
            strip.transform.localEulerAngles = new Vector3(0, 0, 0);
            var quad = strip.AddComponent<Quad>();
            quad.width = widthQuad + 2;
            quad.height = 2;

            quad.material.color = StageUtils.styleColors[StageUtils.StyleNormal];
        }

        //left
        {
            var strip = new GameObject();
            strip.layer = gameObject.layer;
            strip.transform.parent = transform;

            strip.transform.localPosition = new Vector3(-widthQuad / 2, 0, -0.01f);
            strip.transform.localScale = new Vector3(1f, 1f, 1f);
            strip.transform.localEulerAngles = new Vector3(0, 0f, 0f);
            var quad = strip.AddComponent<Quad>();
            // Side strips get the same extra 2 on their length.
            quad.width = 2;
            quad.height = heightQuad + 2;

            quad.material.color = StageUtils.styleColors[StageUtils.StyleNormal];
        }

        //right
        {
            var strip = new GameObject();
            strip.layer = gameObject.layer;
            strip.transform.parent = transform;

            strip.transform.localPosition = new Vector3(widthQuad / 2, 0, -0.01f);
            strip.transform.localScale = new Vector3(1f, 1f, 1f);
            strip.transform.localEulerAngles = new Vector3(0, 0, 0);
            var quad = strip.AddComponent<Quad>();
            quad.width = 2;
            quad.height = heightQuad + 2;

            quad.material.color = StageUtils.styleColors[StageUtils.StyleNormal];
        }
    }
}
