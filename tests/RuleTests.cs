/*
 * xUnit facts that each pin one rule of the program, most of them inside a Harness that is
 * disposed when the test ends. The licence test serves one request from a local HttpListener on a
 * background thread, then reads back the URL the check asked for and the verdict. The settings,
 * recent-file and option-arrow tests change values, save or click, and read the results back. The
 * palette, file-name and comparator tests check returned values directly, while the panorama test
 * reaches the private getData and setData through reflection to round-trip a texture record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: the licence check, the settings files, the recent files, the option arrows, the palette.</summary>
public class RuleTests
{
    [Fact]
    public void TheLicenceCheckRefusesAnythingButTheServersConfirmation()
    {
        using (Harness h = new Harness())
        {
            // The check sends this line in the query, so its spaces come back as %20 in the URL
            // asserted below.
            File.WriteAllText("presenter.license", "line of a licence");
            Register register = new GameObject("register").AddComponent<Register>();
            // Nothing is expected to answer on port 1, so the request fails and getOK must stay
            // false after three frames.
            register.licenseServer = "http://127.0.0.1:1/";
            register.StartCoroutine(register.checkLizense());
            h.Frames(3);
            Assert.False(register.getOK());

            HttpListener server = new HttpListener();
            // A random port between 18000 and 18999 lowers the chance of clashing with another
            // listener or an earlier run.
            int port = 18000 + new System.Random().Next(1000);
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            string asked = null;
            // GetContext blocks until a request arrives, so it runs on its own thread while
            // h.Frames drives the coroutine on the test thread; it serves exactly one request.
            Thread answer = new Thread(() =>
            {
                HttpListenerContext c = server.GetContext();
                asked = c.Request.RawUrl;
                // The reply starts with "confirmed" but does not repeat the licence line, and the
                // check must still refuse it.
                byte[] b = System.Text.Encoding.UTF8.GetBytes("confirmed some other line");
                c.Response.OutputStream.Write(b, 0, b.Length);
                c.Response.Close();
            });
            answer.Start();
            register.licenseServer = "http://127.0.0.1:" + port + "/";
            register.StartCoroutine(register.checkLizense());
            h.Frames(3);
            // The five-second limit keeps a listener that never got a request from hanging the
            // test; asked is read only after the join.
            answer.Join(5000);
            server.Stop();
            Assert.Equal("/check?licence=line%20of%20a%20licence", asked);
            Assert.False(register.getOK());
        }
    }

    [Fact]
    public void SettingsAreReadBackAndAFileOfAnotherVersionIsIgnored()
    {
        using (Harness h = new Harness())
        {
            OptionsMenue.EditorOptionSettings s = new OptionsMenue.EditorOptionSettings("editorSettings");
            // Slot 1 holds the stored value; after saving 4 there, a fresh read is expected to
            // report 5 through getCurrent.
            s.settingsTable["perf"][1] = 4;
            Assert.True(s.changed("perf"));
            s.Save();
            Assert.Equal(5, new OptionsMenue.EditorOptionSettings("editorSettings").getCurrent("perf"));

            // The file was written by EditorOptionSettings, so this class treats it as another
            // version and keeps its defaults, whose first entry is "open".
            FilesMenue.FileMenueSettings other = new FilesMenue.FileMenueSettings("editorSettings");
            Assert.Equal("open", other.settingsTable[0][0]);
        }
    }

    [Fact]
    public void RecentFilesMoveToTheFrontAndKeepFive()
    {
        FilesMenue.FileMenueSettings s = new FilesMenue.FileMenueSettings();
        // Trace: after a to f only five remain (f, e, d, c, b, so a is dropped); adding c again
        // moves it to the front, giving c, f, e, d, b.
        foreach (string f in new[] { "a", "b", "c", "d", "e", "f", "c" }) s.setRecentlyOpenFile("scenes|" + f);
        // Entries keep their "scenes|" prefix, so only the part after the bar is compared.
        Assert.Equal(new[] { "c", "f", "e", "d", "b" }, s.getRecentlyOpenFiles().Cast<string>().Select(x => x.Split('|')[1]).ToArray());
    }

    [Fact]
    public void OptionArrowsStopAtTheEnds()
    {
        using (Harness h = EditorTests.Editor())
        {
            Assert.True(h.Click("Datei"));
            Assert.True(h.Click("Optionen"));
            // The private field holds the live table, so the clicks below show up in it without
            // any reload.
            var table = h.Field<OptionsMenue.EditorOptionSettings>(h.Z.GetComponent<OptionsMenue>(), "editor_settings").settingsTable;
            // Once the arrow reaches the lowest entry, perf stays at 0 instead of going below it.
            Assert.True(h.Click("arrowLeft", 4));
            Assert.Equal(0, table["perf"][1]);
            // Four right clicks leave aspect at 3, and the screen shows 16:9, so the arrow stops
            // at the last entry.
            for (int i = 0; i < 4; i++) Assert.True(h.Click("arrowRight", 3));
            Assert.Equal(3, table["aspect"][1]);
            Assert.Contains("16:9", h.Screen());
        }
    }

    [Fact]
    public void PaletteNumbersGiveColoursOrMaterials()
    {
        using (Harness h = new Harness())
        {
            // Number 1 gives a plain red Color, 0 gives null, 15 gives a material, and an unknown
            // number such as 999 falls back to a tab-separated white string.
            Assert.Equal(new Color(1, 0, 0, 1), ColorTable.getColorObj(1));
            Assert.Null(ColorTable.getColorObj(0));
            PRES_Material wood = (PRES_Material)ColorTable.getColorObj(15);
            Assert.Equal("holz_dkl_fromcolor", wood.name);
            Assert.Equal(PRES_Material.PresenterMaterialTyp.SYMBOL, wood.MaterialType);
            Assert.Equal("255,\t255,\t255", ColorTable.getColorStr(999));
        }
    }

    [Fact]
    public void APanoramaReadBackFromASceneKeepsItsSize()
    {
        using (Harness h = new Harness())
        {
            Directory.CreateDirectory("SPECIALS/PANORAMA");
            // The image is 1024 wide while the constructor is given 512; the assertion requires a
            // panorama to keep its own width.
            File.WriteAllBytes("SPECIALS/PANORAMA/pano.png", new Texture2D(1024, 256).EncodeToPNG());
            PRES_Texture2D pano = new PRES_Texture2D("SPECIALS/PANORAMA/pano.png", 512, PRES_Texture2D.ImageType.PANO);
            Assert.Equal(1024, pano.width);
            // getData and setData are non-public, so reflection writes the record and reads it
            // into a second texture, which must keep its width and name.
            byte[] saved = (byte[])typeof(PRES_Texture2D).GetMethod("getData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pano, null);
            PRES_Texture2D read = new PRES_Texture2D(false, true);
            typeof(PRES_Texture2D).GetMethod("setData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(read, new object[] { saved });
            Assert.Equal(1024, read.width);
            Assert.Equal("SPECIALS/PANORAMA/pano.png", read.name);
        }
    }

    [Fact]
    public void ClearStringCleansTheFileNameAndKeepsTheFolder()
    {
        // The folder part is kept, while the file part is lower-cased, spaces become underscores,
        // ß becomes sz and Ü becomes ue.
        Assert.Equal("OUTPUT/Player/grosze_ansicht_uebersicht", Zentrale.clearString("OUTPUT/Player/Große Ansicht Übersicht"));
    }

    [Fact]
    public void SymbolsSortByTheirPrefixGroups()
    {
        // Alphabetical order would be AL, G, SC, T, Z; PO_compare groups by prefix instead, as AL,
        // SC, Z, G, T.
        SortedList<string, int> list = new SortedList<string, int>(new PO_compare());
        foreach (string k in new[] { "T_a", "SC_b", "AL_c", "Z_d", "G_e" }) list.Add(k, 0);
        Assert.Equal(new[] { "AL_c", "SC_b", "Z_d", "G_e", "T_a" }, list.Keys.ToArray());
    }
}
