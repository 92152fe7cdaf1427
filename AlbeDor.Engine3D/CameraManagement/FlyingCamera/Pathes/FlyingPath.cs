/*
 * Pairs an eye figure with a target figure and turns a progress amount into a camera Look with Y
 * as up. It is built either from a script block with one line per figure, or from two eye/target
 * pairs as straight segments for transitions.
 */
using System.Numerics;
using System;

namespace AlbeDor.Engine3D.CameraManagement.FlyingCamera.Pathes;

internal class FlyingPath
{
    private Figure _eyeFigure;
    private Figure _targetFigure;

    public string Name { get; }

    public FlyingPath(string name, List<string> lines)
    {
        Name = name;
        ParsePath(lines);
    }

    public FlyingPath(string name, Vector3 eye1, Vector3 target1, Vector3 eye2, Vector3 target2)
    {
        Name = name;
        _eyeFigure = new Polyline(new List<Vector3>{eye1, eye2});
        _targetFigure = new Polyline(new List<Vector3> { target1, target2 });
    }

    public Look GetLook(float amount)
    {
        return new Look(_eyeFigure.GetPoint(amount),
            _targetFigure.GetPoint(amount),
            Vector3.UnitY,
            0);
    }

    /// <summary>
    /// Each line is split on commas and then on spaces into one token list. So "Eye: Circle 0 10 0,
    /// 50 90" becomes a Circle with center (0,10,0), radius 50 and start 90. Lines whose first
    /// token is neither Eye: nor Target: are ignored.
    /// </summary>
    private void ParsePath(List<string> lines)
    {
       foreach(string line in lines)
       {
           string[] elements = line.Trim().Split(',');
           List<string> parts = new List<string>();
           foreach(string element in elements)
           {
               string[] partsL = element.Trim().Split(' ');
               parts.AddRange(partsL);
           }

           string figureName = parts[0];
           parts.RemoveAt(0);
           switch (figureName)
           {
               case "Eye:":
                   _eyeFigure = ParseFigure(parts.ToArray());
                   break;
               case "Target:":
                   _targetFigure = ParseFigure(parts.ToArray());
                   break;
           }
       }
    }

    private Figure ParseFigure(string[] parts)
    {
        string name = parts[0];
        string[] pars = parts.Skip(1).ToArray();
        switch (name)
        {
            case "Polyline":
                return new Polyline(pars);
            case "Circle":
                return new Circle(pars);
            case "Ellipse":
                return new Ellipse(pars);
            case "Spiral":
                return new Spiral(pars);
            case "Point":
            // Unrecognised figure names are read as a Point.
            default:
                return new Point(pars);
        }
    }
}
