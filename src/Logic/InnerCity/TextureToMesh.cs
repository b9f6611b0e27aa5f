using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Logic.InnerCity
{
    /// <summary>
    /// Outline of a model's picture, in the model's local space, made into a flat mesh that the
    /// model's click collider takes as its shape.
    /// </summary>
    public class TextureToMesh : MonoBehaviour
    {
        /// <summary>
        /// The outline's corners in order round its edge.
        /// </summary>
        public List<Vector3> Points = new List<Vector3>();

        /// <summary>
        /// The outline filled as a fan of triangles from its first corner; null with fewer than
        /// three corners.
        /// </summary>
        public Mesh ToMesh()
        {
            if (Points == null || Points.Count < 3)
            {
                return null;
            }
            int[] triangles = new int[(Points.Count - 2) * 3];
            for (int i = 0; i < Points.Count - 2; ++i)
            {
                triangles[i * 3] = 0;
                triangles[i * 3 + 1] = i + 1;
                triangles[i * 3 + 2] = i + 2;
            }
            Mesh mesh = new Mesh();
            mesh.vertices = Points.ToArray();
            mesh.triangles = triangles;
            return mesh;
        }
    }
}
