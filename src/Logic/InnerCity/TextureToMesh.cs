using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Logic.InnerCity
{
    /// <summary>
    /// The outline of a model as a flat mesh, for the click collider: Points are the outline's
    /// corners in order round the edge, and the mesh fans out from the first corner.
    /// </summary>
    public class TextureToMesh : MonoBehaviour
    {
        public List<Vector3> Points = new List<Vector3>();

        public Mesh ToMesh()
        {
            Mesh mesh = new Mesh();
            mesh.vertices = Points.ToArray();
            int count = Points.Count;
            int[] triangles = new int[count > 2 ? (count - 2) * 3 : 0];
            for (int i = 1; i < count - 1; i++)
            {
                triangles[(i - 1) * 3] = 0;
                triangles[(i - 1) * 3 + 1] = i;
                triangles[(i - 1) * 3 + 2] = i + 1;
            }
            mesh.triangles = triangles;
            return mesh;
        }
    }
}
