using System.Collections;
using UnityEngine;

/// <summary>
/// The text line of the program: keeps the text that addText and setText give it and shows it on
/// screen from a component on a level-1 object.
/// </summary>
public class Textout : MonoBehaviour
{
    public enum Mode { Editor }
    public enum Modes { ALLCAMS }

    /// <summary>The menu shows its viewpoints button in the editor mode.</summary>
    public static Mode currentMode = Mode.Editor;
    /// <summary>Where the text shows.</summary>
    public static Modes shownOn = Modes.ALLCAMS;
    /// <summary>The colour behind the text.</summary>
    public static Color bgrColor = new Color(0.16f, 0.16f, 0.2f, 1f);

    private static string text = "";

    public static string getText()
    {
        return text;
    }

    public static void addText(string s)
    {
        text += s;
    }

    public static void setText(string s)
    {
        text = s;
    }

    public static Color getBgrColor()
    {
        return bgrColor;
    }

    public static void setMode(Modes m)
    {
        shownOn = m;
    }

    /// <summary>Waits until the download is done, showing its progress.</summary>
    public static IEnumerator downloadState(WWW www)
    {
        while (!www.isDone)
        {
            setText("loading " + (int)(www.progress * 100) + "%");
            yield return 0;
        }
    }

    void OnGUI()
    {
        if (text != "")
            GUI.Label(new Rect(10, 40, Screen.width - 20, Screen.height - 50), text);
    }
}
