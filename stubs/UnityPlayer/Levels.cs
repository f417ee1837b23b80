// Stand-in for Unity's player (not Unity's code): the two levels the program's scenes hold, as
// blank placeholders with the components the scripts fetch. Level 0 shows the splash (preStart);
// level 1 holds the objects the scripts look up by name.
using UnityEngine;

public static class Levels
{
    public static void Build(int level)
    {
        if (level == 0)
        {
            new GameObject("preStart").AddComponent<preStart>();
            return;
        }

        GameObject fpc = new GameObject("First Person Controller");
        fpc.transform.position = new Vector3(0, 1, 0);
        fpc.AddComponent<FPSWalker>();
        GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(CamFlash), typeof(CamScreenFlash));
        cam.tag = "MainCamera";
        cam.transform.parent = fpc.transform;
        cam.transform.localPosition = new Vector3(0, 0.8f, 0);

        new GameObject("Sun").AddComponent<Light>();
        new GameObject("PixelLight").AddComponent<Light>();
        new GameObject("BackLight").AddComponent<Light>().enabled = false;

        GameObject ground = Primitive("Ground", PrimitiveType.Plane, new Vector3(100, 1, 100));
        ground.AddComponent<MirrorReflection>().enabled = false;
        Object.DestroyImmediate(Primitive("BgrPlane", PrimitiveType.Plane, new Vector3(100, 1, 100)).collider);
        GameObject cube = Primitive("BgrCube", PrimitiveType.Cube, new Vector3(500, 500, 500));
        Object.DestroyImmediate(cube.collider);
        cube.renderer.sharedMaterials = new Material[6];

        GameObject preview = new GameObject("Preview");
        preview.transform.position = new Vector3(0, 500, 0);
        new GameObject("SymbolCollection").transform.parent = preview.transform;
        GameObject prevCam = new GameObject("PreviewCamera", typeof(Camera));
        prevCam.transform.parent = preview.transform;
        prevCam.camera.enabled = false;
        prevCam.camera.depth = 1;

        GameObject z = new GameObject("Zentrale");
        z.AddComponent<Zentrale>().skin = new GUISkin
        {
            customStyles = new[] { new GUIStyle { name = "item" }, new GUIStyle { name = "file" }, new GUIStyle { name = "active" } }
        };
        new GameObject("Textout").AddComponent<Textout>();
    }

    static GameObject Primitive(string name, PrimitiveType type, Vector3 scale)
    {
        GameObject go = GameObject.CreatePrimitive(type);
        go.name = name;
        go.transform.localScale = scale;
        go.renderer.sharedMaterial = new Material(Shader.Find("Presenter/Diffuse"));
        return go;
    }
}
