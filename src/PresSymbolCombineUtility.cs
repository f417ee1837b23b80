using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Merges the meshes of a symbol's placements into one mesh: each instance under its matrix, the
/// winding turned for mirrored placements, the texture coordinates stretched by the placement's
/// scale and a second set for the logo layer.
/// </summary>
public class PresSymbolCombineUtility
{
    public struct MeshInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
        /// <summary>1 when an odd number of scale axes is negative.</summary>
        public int isMirrored;
        public Vector3 isScaled;
        /// <summary>False leaves the instance out.</summary>
        public bool createMesh;
        /// <summary>Flags from the mesh name: 16 (_NOSCALE) keeps the texture unscaled, 32 (_NOXSCALE) unscaled in x.</summary>
        public int logoUV;
    }

    public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
    {
        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>(), uv1 = new List<Vector2>();
        List<int> triangles = new List<int>();
        foreach (MeshInstance mi in combines)
        {
            if (mi.mesh == null || !mi.createMesh) continue;
            int start = vertices.Count;
            foreach (Vector3 v in mi.mesh.vertices) vertices.Add(mi.transform.MultiplyPoint3x4(v));

            Vector2 texScale = new Vector2(Mathf.Abs(mi.isScaled.x), Mathf.Abs(mi.isScaled.y));
            if ((mi.logoUV & 16) != 0 || texScale.x == 0 || texScale.y == 0) texScale = Vector2.one;
            if ((mi.logoUV & 32) != 0) texScale.x = 1;
            foreach (Vector2 t in mi.mesh.uv) uv.Add(Vector2.Scale(t, texScale));
            uv1.AddRange(mi.mesh.uv1.Length == mi.mesh.vertexCount ? mi.mesh.uv1 : mi.mesh.uv);

            int[] tri = mi.mesh.triangles;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                triangles.Add(start + tri[i]);
                triangles.Add(start + (mi.isMirrored == 1 ? tri[i + 2] : tri[i + 1]));
                triangles.Add(start + (mi.isMirrored == 1 ? tri[i + 1] : tri[i + 2]));
            }
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.uv = uv.ToArray();
        mesh.uv1 = uv1.ToArray();
        mesh.triangles = triangles.ToArray();
        return mesh;
    }
}
