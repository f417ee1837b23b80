/*
 * Drives the editor's edit mode the way a user would: it clicks buttons by their label, moves the
 * mouse, presses its button and runs frames in between. Every test starts from EditMode, which
 * writes a few one-colour PNG files into the harness folder's TEXTURES and SPECIALS folders, opens
 * the scene house and enters the edit mode. A drag goes from a thumbnail seen through
 * PreviewCamera to the world point (-4, 0.4, 0) seen through the main camera, which the tests
 * treat as the middle chair. OnScreen turns those world points into mouse positions. The tests
 * then check the chair's material, the thumbnail rows, the log, Zentrale's state and a saved scene
 * that is opened again.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The edit mode: thumbnail rows, drag and drop onto the scene, undo/redo/reset, and saving the changes.</summary>
public class EditModeTests
{
    /// <summary>
    /// The images have known colours and sizes so the tests can tell them apart: red 8 x 8 directly
    /// in TEXTURES, green 8 x 8 in TEXTURES/sub, a blue logo 16 x 8 in SPECIALS and a white tree 8
    /// x 16 in SPECIALS/TRANSPARENZ. The folders are created first because File.WriteAllBytes does
    /// not create missing directories.
    /// </summary>
    static Harness EditMode()
    {
        Harness h = EditorTests.Editor();
        Directory.CreateDirectory(Path.Combine(h.Home, "TEXTURES/sub"));
        Directory.CreateDirectory(Path.Combine(h.Home, "SPECIALS/TRANSPARENZ"));
        Png(Path.Combine(h.Home, "TEXTURES/red.png"), Color.red, 8, 8);
        Png(Path.Combine(h.Home, "TEXTURES/sub/green.png"), Color.green, 8, 8);
        Png(Path.Combine(h.Home, "SPECIALS/logo.png"), Color.blue, 16, 8);
        Png(Path.Combine(h.Home, "SPECIALS/TRANSPARENZ/tree.png"), Color.white, 8, 16);
        EditorTests.Open(h, "house");
        Assert.True(h.Click("Bearbeiten"));
        return h;
    }

    /// <summary>
    /// Texture2D.SetPixels here demands exactly w * ht colours, so the array has that length, for
    /// example 16 * 8 = 128 for the logo. EncodeToPNG then gives the bytes of the file.
    /// </summary>
    static void Png(string path, Color c, int w, int ht)
    {
        Texture2D t = new Texture2D(w, ht);
        t.SetPixels(Enumerable.Repeat(c, w * ht).ToArray());
        File.WriteAllBytes(path, t.EncodeToPNG());
    }

    /// <summary>Where a world point shows on the screen through the camera.</summary>
    static Vector3 OnScreen(Camera cam, Vector3 world)
    {
        // This is the inverse of Camera.LocalDirection. The point is turned into camera space, and
        // its x and y are divided by the depth local.z and by tan(fov / 2), with x also divided by
        // the aspect, to give -1 to 1 across the view. That range is then mapped onto pixelRect.
        // With a 60 degree field of view t is about 0.577, so a point straight ahead lands in the
        // rect's centre and one with local.y / local.z = 0.577 lands on its top edge. The point
        // must lie in front of the camera, and a local.z of 0 divides by zero.
        Vector3 local = Quaternion.Inverse(cam.transform.rotation) * (world - cam.transform.position);
        float t = Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
        Rect r = cam.pixelRect;
        return new Vector3(r.x + (local.x / local.z / (t * cam.aspect) + 1) / 2 * r.width, r.y + (local.y / local.z / t + 1) / 2 * r.height, 0);
    }

    static Transform[] Thumbnails(string row)
    {
        // Only active children count, in the transform's child order, so hidden thumbnails left in
        // a row are skipped.
        return GameObject.Find(row).transform.children().Where(c => c.gameObject.active).ToArray();
    }

    /// <summary>Down on the thumbnail, move onto the middle chair, up.</summary>
    static void DragOntoChair(Harness h, Transform thumbnail)
    {
        Camera prev = GameObject.Find("PreviewCamera").camera;
        Vector3 from = OnScreen(prev, thumbnail.position);
        Input.MoveMouse(from.x, from.y);
        // Each change of input gets its own frames, so the scripts see the press, the move and the
        // release in separate frames rather than all at once.
        h.Frames(1);
        Input.MouseButton(0, true);
        h.Frames(1);
        Vector3 to = OnScreen(Camera.main, new Vector3(-4, 0.4f, 0));
        Input.MoveMouse(to.x, to.y);
        h.Frames(2);
        Input.MouseButton(0, false);
        h.Frames(2);
    }

    /// <summary>Opens the image window from the menu's image button and shows one of its sets.</summary>
    static void ShowImages(Harness h, string button, string set)
    {
        // The button is clicked twice before the set is picked, the same sequence the first test
        // clicks by hand.
        Assert.True(h.Click(button));
        Assert.True(h.Click(button));
        Assert.True(h.Click(set));
        Assert.True(h.Click("Anzeigen"));
        h.Frames(3);
    }

    /// <summary>Down and up on the middle chair, with nothing dragged.</summary>
    static void ClickOnChair(Harness h)
    {
        Vector3 at = OnScreen(Camera.main, new Vector3(-4, 0.4f, 0));
        Input.MoveMouse(at.x, at.y);
        h.Frames(1);
        Input.MouseButton(0, true);
        h.Frames(1);
        Input.MouseButton(0, false);
        h.Frames(2);
    }

    /// <summary>Shows the user textures (TEXTURES) in the first row and drops the one there onto the chair.</summary>
    static void DropUserTexture(Harness h)
    {
        ShowImages(h, "Interne Texturen", "Eigene Texturen");
        h.Frames(2);
        // Single fails unless exactly one thumbnail is active. red.png is the only image directly
        // in TEXTURES; green.png lies in sub, and the first test shows it only after Mit
        // Unterordnern is chosen.
        DragOntoChair(h, Thumbnails("userTextureRow").Single());
    }

    [Fact]
    public void TheRowsHoldTheChosenImagesTexturesAndMaterials()
    {
        using (Harness h = EditMode())
        {
            Assert.True(h.Click("Interne Texturen"));
            Assert.Contains("§internTex_holz", Thumbnails("userTextureRow").Select(t => t.name));
            Assert.True(h.Click("Interne Texturen"));
            Assert.True(h.Click("Eigene Texturen"));
            Assert.True(h.Click("Mit Unterordnern"));
            Assert.True(h.Click("Anzeigen"));
            h.Frames(5);
            Assert.Contains("row userTextureRow: red, green", h.Log.ToString());
            Camera prev = GameObject.Find("PreviewCamera").camera;
            Transform red = Thumbnails("userTextureRow")[0];
            Vector3 at = OnScreen(prev, red.position);
            Input.MoveMouse(at.x, at.y);
            // Resting the mouse on the red thumbnail for 0.8 seconds is what brings up the large
            // preview imgPreview.
            h.Seconds(0.8f);
            Assert.True(GameObject.Find("imgPreview").renderer.enabled);
            Assert.Contains("red", h.Screen());

            float x = red.position.x;
            // The drag starts 200 pixels right of and 40 pixels below the red thumbnail and moves
            // 100 pixels further right with the button held.
            Input.MoveMouse(at.x + 200, at.y - 40);
            h.Frames(1);
            Input.MouseButton(0, true);
            h.Frames(1);
            Input.MoveMouse(at.x + 300, at.y - 40);
            h.Frames(2);
            Input.MouseButton(0, false);
            h.Frames(1);
            Assert.True(red.position.x > x, "the row scrolls with the drag");

            Assert.True(h.Click("Eigene Bilder"));
            h.Frames(3);
            Assert.Contains("row userImageRow: logo", h.Log.ToString());
            Assert.True(h.Click("Eigene Bilder"));
            Assert.True(h.Click("Freisteller"));
            Assert.True(h.Click("Anzeigen"));
            h.Frames(3);
            Transform tree = Thumbnails("userImageRow").Single();
            Assert.Equal(PRES_Texture2D.ImageType.CUTOFF, ((PRES_Texture2D)tree.renderer.sharedMaterial.mainTexture).currentImageType);
            Assert.True(h.Click("Freisteller"));
            Assert.True(h.Click("SPECIALS/TRANSPARENZ"));
            Assert.True(h.Click("Anzeigen"));
            h.Frames(3);
            Assert.EndsWith("logo.png", Thumbnails("userImageRow").Single().name);
            Assert.True(h.Click("Eigene Bilder"));
            Assert.True(h.Click("Verwendete Bilder"));
            Assert.StartsWith("wood.png", Thumbnails("userImageRow").Single().name);

            Assert.True(h.Click("Interne Materialien"));
            Assert.Equal(new[] { "§internMat_bumped", "§internMat_glas", "§internMat_metall" }, Thumbnails("internMaterialRow").Select(t => t.name).OrderBy(n => n).ToArray());
        }
    }

    [Fact]
    public void DroppingATextureOrAColourChangesTheObjectAndUndoRedoResetStepIt()
    {
        using (Harness h = EditMode())
        {
            // The material is fetched once and every later check reads this same object. The test
            // therefore holds only if the drops change this material instead of giving the chair a
            // new one.
            PRES_Material chair = EditorTests.ChairMaterial(h);
            DropUserTexture(h);
            Assert.StartsWith("TEXTURES", chair.mainTexture.name);
            Assert.Equal(Color.white, chair.color);
            Assert.False(Zentrale.IsSaved);

            Transform colorPlane = GameObject.Find("colorPlane").transform;
            DragOntoChair(h, colorPlane);
            Color dropped = chair.color;
            Assert.NotEqual(Color.white, dropped);
            Assert.Equal(((Texture2D)colorPlane.renderer.sharedMaterial.mainTexture).GetPixel(8, 8), dropped);

            // The numbered reset planes step through the chair's changes. _1 takes back the colour
            // but keeps the texture, and a click on the chair with nothing dragged changes
            // nothing. _2 brings the colour back, and _0 returns the chair to white with its
            // dirtyWhite texture.
            DragOntoChair(h, GameObject.Find("resetPlane_1").transform);
            Assert.Equal(Color.white, chair.color);
            Assert.StartsWith("TEXTURES", chair.mainTexture.name);
            ClickOnChair(h);
            Assert.StartsWith("TEXTURES", chair.mainTexture.name);
            DragOntoChair(h, GameObject.Find("resetPlane_2").transform);
            Assert.Equal(dropped, chair.color);
            DragOntoChair(h, GameObject.Find("resetPlane_0").transform);
            Assert.Equal(Color.white, chair.color);
            Assert.Equal("dirtyWhite", chair.mainTexture.name);

            Assert.True(h.Click("Interne Materialien"));
            Transform glass = Thumbnails("internMaterialRow").Single(t => t.name == "§internMat_glas");
            DragOntoChair(h, glass);
            Assert.Equal("Transparent/Diffuse", chair.shader.name);
            Assert.Equal("§internMat_glas", chair.name);

            DragOntoChair(h, GameObject.Find("editPlane_2").transform);
            // Masking with 4 tests only that one bit of textureChanged, whatever other bits
            // earlier drops may have set.
            Assert.Equal(4, chair.textureChanged & 4);
            Assert.DoesNotContain("Exception:", h.Log.ToString());
        }
    }

    [Fact]
    public void TheNextDropTakesACutOutOrAnAnimatedImageOffTheObject()
    {
        using (Harness h = EditMode())
        {
            Png(Path.Combine(h.Home, "SPECIALS/ANIMATION/wave.png"), Color.magenta, 16, 8);
            PRES_Material chair = EditorTests.ChairMaterial(h);
            ShowImages(h, "Eigene Bilder", "Freisteller");
            DragOntoChair(h, Thumbnails("userImageRow").Single());
            Assert.Equal("Presenter/CutOff", chair.shader.name);
            DropUserTexture(h);
            // The chair's own shader, that of its symbol (the placeholder's Diffuse).
            Assert.Equal("Diffuse", chair.shader.name);

            ShowImages(h, "Freisteller", "Animationen");
            Transform wave = Thumbnails("userImageRow").Single();
            DragOntoChair(h, wave);
            DragOntoChair(h, wave);
            DragOntoChair(h, GameObject.Find("resetPlane_0").transform);
            // Zentrale's private static mainloop delegate is read by reflection, and a null field
            // counts as an empty list. The check is that none of its handlers belongs to the
            // chair's material once the animated image has been dropped twice and then reset.
            Delegate loop = (Delegate)typeof(Zentrale).GetField("mainloop", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.DoesNotContain(chair, (loop == null ? new Delegate[0] : loop.GetInvocationList()).Select(d => d.Target));
        }
    }

    [Fact]
    public void ADroppedColourLandsInTheColourTable()
    {
        using (Harness h = EditMode())
        {
            Camera prev = GameObject.Find("PreviewCamera").camera;
            Transform colorPlane = GameObject.Find("colorPlane").transform, table = GameObject.Find("colorTable").transform;
            // Both ends of this drag lie in the preview camera's view, so it never reaches the
            // scene.
            Vector3 from = OnScreen(prev, colorPlane.position), to = OnScreen(prev, table.position);
            Input.MoveMouse(from.x, from.y);
            h.Frames(1);
            Input.MouseButton(0, true);
            h.Frames(1);
            Input.MoveMouse(to.x, to.y);
            h.Frames(2);
            Input.MouseButton(0, false);
            h.Frames(2);
            Color picked = ((Texture2D)colorPlane.renderer.sharedMaterial.mainTexture).GetPixel(8, 8);
            Assert.Equal(picked, h.Z.getPreviewBehaviour().getColorTable()[2 * 4 + 2]);
        }
    }

    [Fact]
    public void SavedChangesShowAgainWhenTheSceneIsOpened()
    {
        using (Harness h = EditMode())
        {
            DropUserTexture(h);
            Assert.True(h.Click("Interne Materialien"));
            Assert.True(h.Click("Eigene Texturen"));
            Assert.True(h.Click("Datei"));
            Assert.True(h.Click("Speichern unter"));
            // GUI.Type sends the text edited, which is the name the scene is opened under again
            // below.
            GUI.Type("edited");
            Assert.True(h.Click("Speichern"));
            h.Frames(3);
            Assert.True(h.Click("Eigene Texturen"));
            Assert.True(h.Click("Interne Texturen"));
            Assert.Equal("TEXTURES", h.Field<object[][]>(h.Z.GetComponent<FilesMenue>(), "modesTable")[7][4]);
            EditorTests.Open(h, "edited");
            PRES_Material chair = EditorTests.ChairMaterial(h);
            // A red pixel at (0, 0) shows that the reopened chair carries the pixels of red.png,
            // not merely a texture with a matching name.
            Assert.Equal(Color.red, ((Texture2D)chair.mainTexture).GetPixel(0, 0));
            Assert.StartsWith("TEXTURES", chair.mainTexture.name);
        }
    }
}

static class TransformChildren
{
    /// <summary>
    /// A Transform enumerates only its direct children, so grandchildren are left out. The array is
    /// a snapshot taken at the time of the call.
    /// </summary>
    public static Transform[] children(this Transform t) { return t.Cast<Transform>().ToArray(); }
}
