using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the program as the start does, in a fresh folder of its own: levels built by the start,
/// the stand-in engine's frames, the GUI's clicks. Licensed runs begin behind the licence check:
/// after Zentrale.checkRegister has refused, it sets up what that method sets up for a licensed
/// run (isPlayer false, the folders, PresEditmode).
/// </summary>
public class Harness : IDisposable
{
    public readonly string Home;
    public readonly StringWriter Log = new StringWriter();
    readonly TextWriter stdout = Console.Out;
    readonly bool licensed;
    Zentrale licensedZentrale;

    /// <summary>Keeps the folder after Dispose, for a next start in it.</summary>
    public bool Keep;

    /// <summary>Starts the program in a new folder, or again in the folder of an earlier run.</summary>
    public Harness(bool licensed = false, string home = null)
    {
        this.licensed = licensed;
        Home = home ?? Path.Combine(Path.GetTempPath(), "presenter-test-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        if (home == null) CopyDir(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"), Path.Combine(Home, "Data"));
        Environment.CurrentDirectory = Home;
        Console.SetOut(Log);
        Zentrale.loadLastSceneOnStart = false;
        Zentrale.IsSaved = true;
        Zentrale.loadERROR = 0;
        Zentrale.inEditMode = false;
        Zentrale.guiIsActive = false;
        EditorMenue.status = "";
        ColorTable.destroyMaterials();
        Textout.setText("");
        typeof(Zentrale).Assembly.GetType("LoadTextFile").GetField("finStr", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "");
        preStart.showSplash = true;
        Engine.Reset(Path.Combine(Home, "Data"));
        Engine.LevelBuilder = Levels.Build;
        Levels.Build(0);
        Frames(400, () => Zentrale.getInstance() != null && Menu != null);
        Frames(5);
    }

    public Zentrale Z { get { return Zentrale.getInstance(); } }
    public EditorMenue Menu { get { return Z == null ? null : Z.GetComponent<EditorMenue>(); } }
    public T Field<T>(object o, string name)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            if (f != null) return (T)f.GetValue(o);
        }
        throw new MissingFieldException(name);
    }

    /// <summary>Runs frames until the condition holds (or n frames), keeping the test's folder.</summary>
    public void Frames(int n, Func<bool> until = null)
    {
        for (int i = 0; i < n && !Engine.HasQuit; i++)
        {
            if (until != null && until()) return;
            Engine.Frame();
            AfterFrame();
        }
    }
    public void Seconds(float s) { Frames((int)Math.Ceiling(s / Engine.FrameTime)); }

    void AfterFrame()
    {
        Zentrale z = Z;
        if (z == null || !z.isInitialized) return;
        if (Environment.CurrentDirectory.TrimEnd('/') != Home) { Environment.CurrentDirectory = Home; Zentrale.homedir = Home; }
        if (!licensed || z == licensedZentrale || z.GetComponent<EditorMenue>() == null) return;
        licensedZentrale = z;
        Zentrale.isPlayer = false;
        typeof(Zentrale).GetMethod("checkFolder", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(z, null);
        typeof(Zentrale).GetField("previewBehaviour", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(z, z.gameObject.AddComponent<PresEditmode>());
    }

    /// <summary>Presses the nth control drawn with this text; false when none showed in 30 frames.</summary>
    public bool Click(string text, int nth = 1)
    {
        GUI.Click(text, nth);
        Frames(30, () => !GUI.ClickPending);
        if (GUI.ClickPending) { GUI.CancelClick(); return false; }
        Frames(1);
        return true;
    }

    public string[] Screen() { return GUI.LastFrame.Select(c => c.Text).ToArray(); }

    public void Dispose()
    {
        Console.SetOut(stdout);
        Engine.Reset(Path.Combine(Home, "Data"));
        Environment.CurrentDirectory = Path.GetTempPath();
        if (!Keep) try { Directory.Delete(Home, true); } catch (IOException) { }
    }

    public static void CopyDir(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
        foreach (string d in Directory.GetDirectories(from)) CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
    }
}
