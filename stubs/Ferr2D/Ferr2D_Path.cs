// Stand-in for the Ferr2D package's Ferr2D_Path (a 2D path that terrain meshes are built from; headless, holds the points only).
using System.Collections.Generic;
using UnityEngine;

public class Ferr2D_Path : MonoBehaviour
{
    /// <summary>Path points, relative to the object's position.</summary>
    public List<Vector2> pathVerts = new List<Vector2>();

    /// <summary>Appends a point to the end of the path.</summary>
    public void Add(Vector2 point)
    {
        pathVerts.Add(point);
    }

    /// <summary>Would rebuild the meshes that follow this path; there are no meshes headless, so it does nothing.</summary>
    public void UpdateDependants(bool fullBuild)
    {
    }
}
