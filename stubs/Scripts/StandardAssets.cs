// Stand-ins for Unity's Standard Assets scripts that the program uses (not their code): the water
// and mirror effects draw nothing without a renderer, so they are plain components here;
// MeshCombineUtility really merges meshes under their transforms.
using System.Collections.Generic;
using UnityEngine;

public class MirrorReflection : MonoBehaviour { }
public class MirrorReflection_symbolObject : MonoBehaviour { }
public class Water : MonoBehaviour { }
public class WaterSimple : MonoBehaviour { }

public class MeshCombineUtility
{
    public struct MeshInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    /// <summary>One mesh of all instances, each vertex under its instance's matrix.</summary>
    public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
    {
        List<Vector3> v = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>(), uv1 = new List<Vector2>();
        List<int> t = new List<int>();
        foreach (MeshInstance mi in combines)
        {
            if (mi.mesh == null) continue;
            int start = v.Count;
            foreach (Vector3 p in mi.mesh.vertices) v.Add(mi.transform.MultiplyPoint3x4(p));
            uv.AddRange(mi.mesh.uv);
            uv1.AddRange(mi.mesh.uv1.Length == mi.mesh.vertexCount ? mi.mesh.uv1 : mi.mesh.uv);
            int[] tri = mi.mesh.triangles;
            bool flip = mi.transform.determinant3x3 < 0;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                t.Add(start + tri[i]);
                t.Add(start + (flip ? tri[i + 2] : tri[i + 1]));
                t.Add(start + (flip ? tri[i + 1] : tri[i + 2]));
            }
        }
        Mesh m = new Mesh();
        m.vertices = v.ToArray();
        m.uv = uv.ToArray();
        m.uv1 = uv1.ToArray();
        m.triangles = t.ToArray();
        return m;
    }
}
