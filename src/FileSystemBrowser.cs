/*
 * An immediate-mode file and directory picker whose run method must be called from GUI code on
 * each pass. currentDir decides what is drawn: an empty string lists logical drives; otherwise
 * DirectoryBrowser shows an up button and the subdirectories, then FileBrowser lists the matching
 * files. Clicks update currentDir and stringToEdit. OK, Cancel or a double click on a file raise
 * the single OK event, with Click set to 1 or 0. mode hides drives and directories for FILES_ONLY
 * and makes file clicks do nothing for DIRECTORIES_ONLY.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;
public class FileSystemBrowser
{
    public enum modes { FILES_AND_DIRECTORIES, FILES_ONLY, DIRECTORIES_ONLY };
    public Texture2D fileTexture;
    Texture2D dirTexture;
    Texture2D dirUpTexture;
    Texture2D driveTexture;
    Texture2D dirTexture_special;
    public GUISkin skin;
    public GUIStyle fileStyle = new GUIStyle();
    public GUIStyle dirStyle = new GUIStyle();
    /// <summary>
    /// currentDir starts at the application data folder; filePattern is passed to GetFiles.
    /// </summary>
    public string currentDir = Application.dataPath, filePattern = "*.*", stringToEdit = "", toggleText = "";
    public bool toggle;
    public modes mode;
    string path = "", currdrive = "";
    /// <summary>
    /// Seconds since the last file click; it stops growing once it reaches 1.
    /// </summary>
    float dblClickTimer;
    public string okButtonText = "OK";

    /// <summary>
    /// A single args object is reused and overwritten on every OK or Cancel.
    /// </summary>
    MenueWindow_abstract.ClickArgs args = new MenueWindow_abstract.ClickArgs();

    /// <summary>
    /// Raised for both confirm and cancel. A handler must be attached before either happens, since
    /// invoking an event with no subscribers throws.
    /// </summary>
    public event EventHandler<MenueWindow_abstract.ClickArgs> OK;

    Vector2 scrollPosition = Vector2.zero;

    public FileSystemBrowser()
    {
        fileTexture = new Texture2D(4, 4);
        // Resources.Load returns null for a missing asset, and the button then shows no icon.
        dirTexture = Resources.Load("Icons/folder") as Texture2D;
        dirTexture_special = Resources.Load("Icons/folder_special") as Texture2D;
        dirUpTexture = Resources.Load("Icons/folder_up") as Texture2D;
        driveTexture = Resources.Load("Icons/drive") as Texture2D;
    }

    public void run(GUISkin _skin, float height, float width)
    {
        this.skin = _skin;
        GUILayout.BeginVertical();
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(width), GUILayout.Height(height));

        if (mode != modes.FILES_ONLY)
        {
            // An empty currentDir is how the browser returns to the drive list.
            if (currentDir != "")
            {
                DirectoryBrowser();
            }
            else
            {
                DriveBrowser();
            }
        }
        else if (mode == modes.FILES_ONLY)
        {
            FileBrowser(currentDir);
        } GUILayout.EndScrollView();

        stringToEdit = GUILayout.TextField(stringToEdit);

        GUILayout.BeginHorizontal();

        if (GUILayout.Button(okButtonText))
            setOK();
        // The cancel label is read from a text table, so the key "cancel" must exist there.
        if (GUILayout.Button(Zentrale.TextList["cancel"]))
            setCancel();


        GUILayout.EndHorizontal();
        if (toggleText.Length > 0)
            toggle = GUILayout.Toggle(toggle, toggleText);
        GUILayout.EndVertical();
    }

    void DriveBrowser()
    {
        string[] drives = Directory.GetLogicalDrives();
        foreach (string drive in drives)
        {
            // Uses skin.customStyles[0], so the skin needs at least one custom style. The click
            // only changes currentDir; its contents appear on the next pass.
            if (GUILayout.Button(new GUIContent("Drive " + drive, driveTexture), skin.customStyles[0]))
            {
                currentDir = drive;
            }
        }
    }
   
    bool DirectoryBrowser()
    {
        DirectoryInfo currentDirectory;
        // Walks up backslash-separated segments until one exists, e.g. a missing "C:\a\b\x"
        // becomes "C:\a\b".
        try { while (!Directory.Exists(currentDir) && currentDir.LastIndexOf("\\") > 0) { currentDir = currentDir.Remove(currentDir.LastIndexOf("\\")); setCurrentDirectory(currentDir); }
            currentDirectory = new DirectoryInfo(currentDir);
            // Listing here makes an inaccessible folder throw inside the try, so the catch shows
            // the message and the drive list.
            currentDirectory.GetDirectories();
            if (!Directory.Exists(currentDir) || currentDir == "" || currentDir == null)
            {
                DriveBrowser();
                    return false;
                }

        }
        catch (Exception)
        {
            GUILayout.Label(currentDir + " not accessible", skin.customStyles[0]);
            GUILayout.Space(5);
            DriveBrowser();
            return false;
        }

        GUILayout.BeginVertical();
        string s = currentDir;
        int i = currentDir.LastIndexOf("\\");

        if (i > 0)
        {
            // The label keeps the last segment with its separator, e.g. "C:\a\b" shows "\b".
            s = s.Remove(0, i);
        }
        GUIContent dir = new GUIContent(s, dirUpTexture);
        if (GUILayout.Button(dir, skin.customStyles[0]))
        {
            if (mode.Equals(modes.DIRECTORIES_ONLY))
            {
                // In directory mode the up button trims the last segment on either separator and
                // selects the result. Other modes go to the parent folder, and at a root the empty
                // string switches to the drive list.
                if (currentDir.Contains("\\") || currentDir.Contains("/"))
                {
                    currentDir = currentDir.Remove(currentDir.LastIndexOfAny(new char[] { '\\', '/' }));
                }
                stringToEdit = currentDir;
            }
            else if (currentDirectory.Parent != null)
                currentDir = currentDirectory.Parent.FullName;
            else
            {
                currentDir = "";
                // Closes the vertical group before the early return so the GUILayout groups stay
                // balanced.
                GUILayout.EndVertical();
                return false;
            }

        }
        GUILayout.Space(5);
        DirectoryInfo D;
        DirectoryInfo[] di = currentDirectory.GetDirectories();
        string d;
        for (int j = 0, m = di.Length; j < m; j++)
        {
            D = di[j];
            // Skips entries that no longer exist between listing and drawing.
            if (!Directory.Exists(D.FullName))
            {
                continue;
            }
            d = D.Name;
            if (GUILayout.Button(new GUIContent(d, dirTexture), skin.customStyles[0]))
            {
                // Descends by appending with a backslash. In directory mode the full path becomes
                // the selection, otherwise only the folder name.
                currentDir += "\\" + d;
                if (mode.Equals(modes.DIRECTORIES_ONLY))
                    stringToEdit = currentDir;
                else
                    stringToEdit = d;
            }
        }
        GUILayout.Space(5);

        GUILayout.EndVertical();
        if (currentDir != null)
        {
            FileBrowser(currentDir);
        }

        return true;
    }

    void FileBrowser(string location)
    {
        DirectoryInfo currentDirectory = new DirectoryInfo(location);
        FileInfo[] files;
        try { files = currentDirectory.GetFiles(filePattern); }
        catch (Exception)
        {
            GUILayout.Label(location + " not accessible", skin.customStyles[0]);
            return;
        }

        GUILayout.BeginVertical();

        foreach (FileInfo fi in files)
        {
            string file = Path.GetFileNameWithoutExtension(fi.Name);
            // Buttons show names without their extension.
            if (GUILayout.Button(file, skin.customStyles[1]))
            {
                if (mode.Equals(modes.DIRECTORIES_ONLY))
                    continue;
                // A second click on the same name within 1 s confirms. A first click restarts the
                // timer.
                if (stringToEdit == file && dblClickTimer < 1) //doubleclickfunction
                    setOK();
                else
                    dblClickTimer = 0;
                path = fi.FullName;
                stringToEdit = file;
            }
        }
        if (dblClickTimer < 1)
            dblClickTimer += Time.deltaTime;

        GUILayout.EndVertical();
    }
    void setOK()
    {
        // Combines folder and name, e.g. "C:\data" and "scene1" give "C:\data|scene1".
        args.String = currentDir + "|" + stringToEdit;
        args.Bool = toggle;
        args.Click = 1;
        OK(this, args);
    }

    void setCancel()
    {
        // Cancel leaves Bool at its last value.
        args.String = "";
        args.Click = 0;
        OK(this, args);
    }
    internal void setCurrentDirectory(string p)
    {
        // In directory mode the new path also becomes the selection.
        currentDir = p;
        if (mode.Equals(modes.DIRECTORIES_ONLY))
            stringToEdit = p;
    }
}
