/*
 * Draws one 50-wide white line from (0,0) to (500,500) once at startup using Vectrosity; Update
 * does nothing.
 */
using UnityEngine;
using Vectrosity;

public class Test : MonoBehaviour
{
    void Start()
    {
        var shape = new VectorLine("Shape",
            new Vector2[] { new Vector2(0, 0), new Vector2(500, 500) }, null, 50.0f, LineType.Continuous, Joins.Weld);
        shape.color = Color.white;
        // The color is set before Draw so that the drawn line is white.
        shape.Draw();
    }

    void Update()
    {

    }
}
