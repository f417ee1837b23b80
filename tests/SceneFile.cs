/*
 * Builds a test scene on disk the way a loader expects to find it. Placements maps "name&number"
 * keys to rows of 18 floats. Write creates a placeholder symbol file for each key that is not a
 * viewpoint, then stores the bytes from Bytes as NAME.prs.bin next to a text NAME.prs, or as
 * NAME.bin alone. Bytes writes a header with five offset slots and four sections, all in one
 * shared key order, then goes back to fill in the offsets; Texture produces the single texture
 * record that the last section embeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Writes a scene as the CAD export does: NAME.prs and beside it NAME.prs.bin in the format
/// described above LoadTextFile.writeBin, and a placeholder file for each symbol under
/// Data/symbole. Two symbols (a chair placed three times, a table), two viewpoints, and the chair's
/// material with a changed colour and a texture.
/// </summary>
public static class SceneFile
{
    /// <summary>
    /// Written into the chair's _Color property in the SYMBOL_PROPS section.
    /// </summary>
    public static readonly Color ChairColor = new Color(0.2f, 0.4f, 0.9f, 1f);

    public static float[] Row(float x, float y, float z, float angle = 0)
    {
        // The position comes first and the angle sits at index 6; the length has to match the
        // column count 18 written in the DATA section.
        return new float[] { x, y, z, 1, 1, 1, angle, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1 };
    }

    public static Dictionary<string, float[][]> Placements(int chairs = 3)
    {
        // With the default of three chairs, they stand at x = 2, 4 and 6; the viewpoint key gets
        // two rows, the second turned 180.
        return new Dictionary<string, float[][]>
        {
            { "S_Chair&7", Enumerable.Range(0, chairs).Select(i => Row(2 + 2 * i, 0, 0)).ToArray() },
            { "T_Table&15", new[] { Row(0, 3, 0) } },
            { "viewpoint&0", new[] { Row(4, 5, 1.7f, 0), Row(-3, -3, 1.7f, 180) } },
        };
    }

    /// <summary>Writes HOME/DIR/NAME.prs(.bin); with bin, NAME.bin alone, as a player reads it.
    /// Version 2.00 has four more header strings.</summary>
    public static string Write(string home, string path, Dictionary<string, float[][]> data = null, bool bin = false, string version = "2.10")
    {
        data = data ?? Placements();
        // Viewpoints are placements only, so they get no symbol file.
        foreach (string key in data.Keys.Where(k => !k.StartsWith("viewpoint")))
        {
            string n = key.Split('&')[0];
            // The folder is the name's part before the first underscore, so "S_Chair" goes under
            // "S"; Math.Max falls back to the first letter when there is no underscore (-1) or it
            // is the first character.
            string dir = Path.Combine(home, "Data", "symbole", n.Substring(0, Math.Max(n.IndexOf('_'), 1)));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, n + ".unity3d"), "placeholder");
        }
        string target = Path.Combine(home, path);
        Directory.CreateDirectory(Path.GetDirectoryName(target));
        if (bin) File.WriteAllBytes(target + ".bin", Bytes(data, version));
        else
        {
            File.WriteAllText(target + ".prs", "CAD scene\n");
            File.WriteAllBytes(target + ".prs.bin", Bytes(data, version));
        }
        return target;
    }

    static byte[] Bytes(Dictionary<string, float[][]> data, string version)
    {
        // Ordinal order puts S_Chair&7, T_Table&15 and viewpoint&0 in a fixed order, and every
        // section uses it, so entry i refers to the same key throughout.
        string[] keys = data.Keys.OrderBy(k => k, StringComparer.Ordinal).ToArray();
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        w.Write("alsaRen binFile copyright:cad");
        w.Write("version:" + version);
        if (version == "2.00") foreach (string extra in new[] { "cad", "export", "de", "-" }) w.Write(extra);
        w.Write("presenter");
        w.Write(5);
        long slots = ms.Position;
        // The five zeroed slots are placeholders; the section offsets are only known after writing
        // and are patched in at the end.
        for (int i = 0; i < 5; i++) w.Write(0L);
        long[] pos = new long[5];

        pos[0] = ms.Position;
        w.Write("[SYMBOLE]");
        w.Write(keys.Length);
        foreach (string k in keys) w.Write("symbole/" + k.Split('&')[0] + ".unity3d");

        pos[1] = ms.Position;
        w.Write("[DATA]");
        w.Write(keys.Length);
        foreach (string k in keys)
        {
            w.Write(k);
            w.Write(data[k].Length);
            // Column count per row, matching the length of Row.
            w.Write(18);
            foreach (float[] row in data[k]) foreach (float f in row) w.Write(f);
        }

        pos[2] = ms.Position;
        w.Write("[SYMBOL_PROPS]");
        w.Write(keys.Length);
        foreach (string k in keys)
        {
            // Every other key still takes one "NULL" entry, so the entry count stays equal to
            // keys.Length.
            if (k != "S_Chair&7") { w.Write("NULL"); continue; }
            w.Write(k);
            w.Write(1);
            w.Write("box");
            w.Write("placeholder-box");
            w.Write("Presenter/Diffuse");
            w.Write(1);
            w.Write("_Color");
            foreach (float f in new[] { ChairColor.r, ChairColor.g, ChairColor.b, ChairColor.a }) w.Write(f);
            w.Write(1);
            w.Write("wood.png");
            w.Write("_MainTex");
            foreach (float f in new[] { 2f, 2f, 0f, 0f }) w.Write(f);
        }
        w.Write(16);
        // Sixteen colours of four floats each, with red rising in steps of 1/15 from 0 to 1.
        for (int i = 0; i < 16; i++) foreach (float f in new[] { i / 15f, 0.5f, 0.5f, 1f }) w.Write(f);

        pos[3] = ms.Position;
        w.Write("[TEXTURES]");
        w.Write(1);
        byte[] tex = Texture("wood.png");
        w.Write(tex.Length);
        w.Write(tex);
        w.Write("wood.png");

        // Seeking back overwrites the placeholders; pos[4] is never set, so the fifth slot stays
        // 0.
        ms.Position = slots;
        foreach (long p in pos) w.Write(p);
        return ms.ToArray();
    }

    /// <summary>A texture record as PRES_Texture2D.getData writes it, with a 4 x 4 PNG.</summary>
    static byte[] Texture(string name)
    {
        Texture2D t = new Texture2D(4, 4);
        t.SetPixels(Enumerable.Repeat(new Color(0.6f, 0.4f, 0.2f, 1f), 16).ToArray());
        byte[] png = t.EncodeToPNG();
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        w.Write((byte)2);
        w.Write(name);
        w.Write(true);
        w.Write(1);
        // The length comes before the PNG bytes so a reader knows how many bytes to take.
        w.Write(png.Length);
        w.Write(png);
        w.Write(0L);
        w.Write(0L);
        w.Write("Repeat");
        w.Write("NONE");
        w.Write("TEXTURE");
        w.Write(1f);
        return ms.ToArray();
    }
}
