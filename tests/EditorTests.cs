/*
 * Drives the editor through its scene file jobs by clicking the German menu labels, then checks
 * the presenter list, the materials, the walker, the files written and the text output. Editor
 * builds a licensed Harness and writes the test licence file and the house scene into its folder.
 * Open walks the Datei, Öffnen dialog and then waits in Loaded. Every test disposes its harness,
 * so each starts in a fresh folder holding the same scene file.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The editor's scene jobs: open, reload, save as, and the prompt before unsaved changes are lost.</summary>
public class EditorTests
{
    /// <summary>
    /// Returns a licensed harness that the caller must dispose. The house scene is written before
    /// any test opens it, so each test starts from the same file.
    /// </summary>
    public static Harness Editor()
    {
        Harness h = new Harness(licensed: true);
        File.WriteAllText(Path.Combine(h.Home, "presenter.license"), "test licence line, unconfirmed");
        SceneFile.Write(h.Home, "scenes/house");
        return h;
    }

    public static void Open(Harness h, string name)
    {
        Assert.True(h.Click("Datei"));
        Assert.True(h.Click("Öffnen"));
        GUI.Type(name);
        // The output is cleared just before the last click, so Loaded waits for this load's
        // message and not for one left by an earlier load.
        Textout.setText("");
        Assert.True(h.Click("Öffnen"));
        Loaded(h);
    }

    public static void Loaded(Harness h)
    {
        // Waits up to 300 frames. The text "no scene loaded" also contains the searched words, so
        // a failed load ends the wait as well. One more frame runs before the caller checks.
        h.Frames(300, () => Textout.getText().Contains("scene loaded"));
        h.Frames(1);
    }

    public static PRES_Material ChairMaterial(Harness h)
    {
        // Looks the chair up by its presenter key and returns the material named box from its
        // symbol, reading it anew on each call.
        return h.Z.getPresenterList()["S_Chair&7"].getSymbol().getMaterial("box");
    }

    [Fact]
    public void OpenPlacesEverySymbolWithItsMaterialsAndViewpoints()
    {
        using (Harness h = Editor())
        {
            Open(h, "house");
            Assert.Contains("2 new Symbols and 4 objects in scene", Textout.getText());
            var po = h.Z.getPresenterList();
            // The keys are sorted so the check does not depend on the list's order. The viewpoint
            // is an entry beside the two symbols.
            Assert.Equal(new[] { "S_Chair&7", "T_Table&15", "viewpoint&0" }, po.Keys.OrderBy(k => k).ToArray());
            PresenterSymbolObject chair = (PresenterSymbolObject)po["S_Chair&7"];
            Assert.Equal(3, chair.transforms.Length);
            Mesh combined = chair.GetComponentsInChildren<MeshFilter>()[0].sharedMesh;
            // The chair's three placements are merged into the first mesh filter's mesh: 3 × 24 =
            // 72 vertices.
            Assert.Equal(3 * 24, combined.vertexCount);
            Assert.Equal(SceneFile.ChairColor, ChairMaterial(h).color);
            Assert.StartsWith("wood.png", ChairMaterial(h).mainTexture.name);
            FPSWalker walker = GameObject.Find("First Person Controller").GetComponent<FPSWalker>();
            Assert.Equal(new Vector3(-4, 1.7f, -5), walker.getPosition());
        }
    }

    [Fact]
    public void MissingAndCorruptScenesAreReported()
    {
        using (Harness h = Editor())
        {
            // A .prs text file with a five-byte .bin beside it forms a scene that the loader must
            // reject as corrupt.
            File.WriteAllText(Path.Combine(h.Home, "scenes/bad.prs"), "CAD scene\n");
            File.WriteAllBytes(Path.Combine(h.Home, "scenes/bad.prs.bin"), new byte[] { 1, 2, 3, 4, 5 });
            Open(h, "bad");
            Assert.Contains("ERROR: scenes/bad.prs is corrupt - no scene loaded", Textout.getText());
            Assert.Empty(h.Z.getPresenterList());

            Textout.setText("");
            // A file that does not exist is loaded directly: reflection sets the private
            // loadedfilename field and starts the private newSceneLoaded coroutine with false.
            typeof(Zentrale).GetField("loadedfilename", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(h.Z, "scenes/gone.prs");
            h.Z.StartCoroutine((IEnumerator)typeof(Zentrale).GetMethod("newSceneLoaded", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(h.Z, new object[] { false }));
            Loaded(h);
            Assert.Contains("ERROR: scenes/gone.prs not found - no scene loaded", Textout.getText());
            // Both failures must be reported as text in the output, not as an exception written to
            // the log.
            Assert.DoesNotContain("Exception:", h.Log.ToString());
        }
    }

    [Fact]
    public void ANewWriteOfTheOpenSceneReloadsItInPlace()
    {
        using (Harness h = Editor())
        {
            Open(h, "house");
            Zentrale z = h.Z;
            APresenterObject chair = h.Z.getPresenterList()["S_Chair&7"];
            SceneFile.Write(h.Home, "scenes/house", SceneFile.Placements(chairs: 4));
            // The write time is moved a minute ahead, so it differs from the first write's time
            // even when both writes fall in the same second.
            File.SetLastWriteTime(Path.Combine(h.Home, "scenes/house.prs"), DateTime.Now.AddMinutes(1));
            // Waits for the reload's log line first, then for the load message.
            h.Frames(200, () => h.Log.ToString().Contains("Meshupdate complete"));
            Loaded(h);
            Assert.Same(z, h.Z);
            Assert.Equal(4, ((PresenterSymbolObject)h.Z.getPresenterList()["S_Chair&7"]).transforms.Length);
            // A reload in place keeps the same Zentrale and the same chair object, which now has
            // four placements.
            Assert.Same(chair, h.Z.getPresenterList()["S_Chair&7"]);
        }
    }

    [Fact]
    public void SaveAsWritesTheSceneThatOpensAgainTheSame()
    {
        using (Harness h = Editor())
        {
            Open(h, "house");
            // The green colour is what must survive both the save and the reopen.
            ChairMaterial(h).setColorFromTable(Color.green);
            Assert.True(h.Click("Datei"));
            Assert.True(h.Click("Speichern unter"));
            GUI.Type("copy");
            Assert.True(h.Click("Speichern"));
            h.Frames(3);
            Assert.True(File.Exists(Path.Combine(h.Home, "scenes/copy.prs")));
            Assert.True(Zentrale.IsSaved);
            Assert.Equal("copy", Zentrale.TextList["_loadedFile"]);
            FilesMenue files = h.Z.GetComponent<FilesMenue>();
            Assert.Equal("scenes|copy", files.settings.getRecentlyOpenFiles()[0]);
            // Reads the private modesTable by reflection. Row 2, column 5 must hold the new name.
            Assert.Equal("copy", h.Field<object[][]>(files, "modesTable")[2][5]);
            Assert.True(File.Exists(Path.Combine(h.Home, "Data/menuSettings.dat")));

            // Opened again from the recent files.
            Assert.True(h.Click("Datei"));
            Assert.True(h.Click("Öffnen"));
            // The copy is reopened through the recent-files list rather than by typing its name.
            Assert.True(h.Click("Zuletzt geöffnet"));
            Textout.setText("");
            Assert.True(h.Click("copy"));
            Loaded(h);
            Assert.DoesNotContain("Exception:", h.Log.ToString());
            Assert.Equal(new[] { "S_Chair&7", "T_Table&15", "viewpoint&0" }, h.Z.getPresenterList().Keys.OrderBy(k => k).ToArray());
            Assert.Equal(3, ((PresenterSymbolObject)h.Z.getPresenterList()["S_Chair&7"]).transforms.Length);
            Assert.Equal(Color.green, ChairMaterial(h).color);
            Assert.StartsWith("wood.png", ChairMaterial(h).mainTexture.name);
        }
    }

    [Fact]
    public void UnsavedChangesAreAskedForBeforeOpenAndQuit()
    {
        using (Harness h = Editor())
        {
            Open(h, "house");
            Zentrale first = h.Z;
            // Marks the scene as changed, so both Öffnen and Beenden must ask before going on.
            Zentrale.IsSaved = false;
            Assert.True(h.Click("Datei"));
            Assert.True(h.Click("Öffnen"));
            GUI.Type("house");
            Assert.True(h.Click("Öffnen"));
            Assert.Contains("Änderungen an\nhouse\nspeichern?", h.Screen());
            // Abbrechen keeps the scene: the same Zentrale, still unsaved.
            Assert.True(h.Click("Abbrechen"));
            h.Frames(5);
            Assert.Same(first, h.Z);
            Assert.False(Zentrale.IsSaved);

            Assert.True(h.Click("Datei"));
            Assert.True(h.Click("Öffnen"));
            GUI.Type("house");
            Assert.True(h.Click("Öffnen"));
            Textout.setText("");
            // Nein discards the changes and loads the scene anew, which gives a new Zentrale.
            Assert.True(h.Click("Nein"));
            Loaded(h);
            Assert.NotSame(first, h.Z);
            Zentrale.IsSaved = false;

            Assert.True(h.Click("Datei"));
            Assert.True(h.Click("Beenden"));
            Assert.False(Engine.HasQuit);
            long before = new FileInfo(Path.Combine(h.Home, "scenes/house.prs.bin")).Length;
            // The .bin file is emptied, so a nonzero length after Ja proves that the save rewrote
            // it.
            File.WriteAllText(Path.Combine(h.Home, "scenes/house.prs.bin"), "");
            Assert.True(h.Click("Ja"));
            h.Frames(5);
            Assert.True(Engine.HasQuit);
            Assert.True(new FileInfo(Path.Combine(h.Home, "scenes/house.prs.bin")).Length > 0);
            Assert.Equal(64, File.ReadAllBytes(Path.Combine(h.Home, "Data/lastColors.bin")).Length);
        }
    }
}
