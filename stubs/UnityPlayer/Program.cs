// Stand-in for Unity's player executable (not Unity's code): sets the data folder beside the
// executable, builds level 0, runs frames and reads the user's commands, one a line, from
// standard input. End of input quits.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    const string Help = "commands: click TEXT[#N] | type TEXT | key NAME | hold NAME | release NAME | mouse X Y | down | up | wait SECONDS | screen | quit";

    public static int Main(string[] args)
    {
        string home = AppDomain.CurrentDomain.BaseDirectory;
        Environment.CurrentDirectory = home;
        Engine.Reset(Path.Combine(home, "Data"));
        Engine.LevelBuilder = Levels.Build;
        Levels.Build(0);
        // The splash, then level 1 until its menu shows.
        while ((Zentrale.getInstance() == null || Zentrale.getInstance().getMenue() == null) && Engine.FrameCount < 3000 && !Engine.HasQuit) Engine.Frame();
        Engine.RunFrames(2);

        string line;
        while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "") continue;
            Console.WriteLine("> " + line);
            Run(line);
        }
        if (!Engine.HasQuit)
        {
            Application.Quit();
            Engine.RunFrames(1);
        }
        return 0;
    }

    static void Run(string line)
    {
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1);
        KeyCode key;
        switch (cmd)
        {
            case "click":
                int hash = arg.LastIndexOf('#'), nth;
                if (hash > 0 && int.TryParse(arg.Substring(hash + 1), out nth)) arg = arg.Substring(0, hash); else nth = 1;
                GUI.Click(arg, nth);
                // A click stays pending until a GUI control with that text takes it: the Nth such
                // control when the text ends in #N, else the first. After 30 frames the click is
                // cancelled and reported.
                for (int i = 0; i < 30 && GUI.ClickPending && !Engine.HasQuit; i++) Engine.Frame();
                if (GUI.ClickPending) { GUI.CancelClick(); Console.WriteLine("no control: " + arg); }
                else Engine.Frame();
                break;
            case "type": GUI.Type(arg); Engine.Frame(); break;
            case "key": if (Key(arg, out key)) { Input.Press(key); Engine.Frame(); } break;
            case "hold": if (Key(arg, out key)) { Input.Hold(key); Engine.Frame(); } break;
            case "release": if (Key(arg, out key)) { Input.Release(key); Engine.Frame(); } break;
            case "mouse":
                string[] xy = arg.Split(' ');
                Input.MoveMouse(float.Parse(xy[0]), float.Parse(xy[1]));
                Engine.Frame();
                break;
            case "down": Input.MouseButton(0, true); Engine.Frame(); break;
            case "up": Input.MouseButton(0, false); Engine.Frame(); break;
            case "wait": Engine.RunSeconds(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
            case "screen":
                Console.WriteLine("--- screen ---");
                foreach (GUIControl c in GUI.LastFrame) Console.WriteLine(c);
                Console.WriteLine("text: " + Textout.getText().Trim().Replace("\n", "\n      "));
                Camera cam = Camera.main;
                if (cam != null) Console.WriteLine("camera: at " + cam.transform.position + ", looking " + cam.transform.eulerAngles);
                Console.WriteLine("--------------");
                break;
            case "quit":
                Application.Quit();
                Engine.Frame();
                if (!Engine.HasQuit) Console.WriteLine("quit cancelled");
                break;
            default: Console.WriteLine(Help); break;
        }
    }

    static bool Key(string name, out KeyCode key)
    {
        if (Enum.TryParse(name, true, out key)) return true;
        Console.WriteLine("unknown key: " + name);
        return false;
    }
}
