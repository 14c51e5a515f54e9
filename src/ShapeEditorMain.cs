/*
 * On start, builds a circle ShapeData through __Circle and displays it with ShapeView. OnSave
 * writes it under the name "Circle".
 */
using UnityEngine;

public class ShapeEditorMain : MonoBehaviour
{
    ShapeData shapeData;
    ShapeView shapeView = new ShapeView();

    void Start()
    {
        shapeData = new ShapeData();
        shapeData.__Circle();
        shapeView.InitShape(shapeData, false);
    }

    void Update()
    {

    }

    public void OnSave()
    {
        shapeData.Save("Circle");
    }
}
