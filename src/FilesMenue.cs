/*
 * Drives a file dialog whose mode selects one of several actions: opening or saving a scene,
 * building a player, taking a screenshot or panorama, importing or exporting a style, or picking
 * texture, image or material sets. A settings table with one row per mode supplies the browser's
 * folder, default name, file pattern, button text and toggle. setOK runs the chosen action through
 * zentrale, writes the choice back into that row and saves the table. Choices reach setOK from the
 * browser's OK event, the extra buttons, the recent-files list or a silent run that skips the
 * window.
 */
using System;
using UnityEngine;
using PlayerLib;
using System.Collections;

/// <summary>
/// <para>Settings for the file menue.</para>
/// </summary>
public class FilesMenue : MenueWindow_abstract
{
    /// <summary>
    /// Folder of the current choice; together with stringToEdit it forms the path passed to the
    /// action.
    /// </summary>
    string location_browser;
    Vector2 scrollPosition;
    int index;
    string stringToEdit;
    /// <summary>
    /// Rows are indexed by mode. The columns are the OK-button text key, the toggle state (null
    /// when the mode has no toggle), the toggle label key, the file pattern, the folder and the
    /// file name. It refers to the settings object's table, so edits here change the array
    /// getSettings returns.
    /// </summary>
    object[][] modesTable;
    public FileMenueSettings settings;
    /// <summary>
    /// Toggle state of the current choice, passed to the actions that take one.
    /// </summary>
    bool toggle;
    FileSystemBrowser filebrowser;

    /// <summary>
    /// Overwritten in Awake with the stored folders of modes 7 and 8.
    /// </summary>
    public static string UserTexturePath = Zentrale.UserTexturePath;
    public static string UserImagePath = Zentrale.UserImagePath;

    /// <summary>
    /// Static, so the recent-files list stays expanded or collapsed across instances.
    /// </summary>
    static bool showRecOF = false;
    /// <summary>
    /// Starts at -1, which matches no mode, so the first OpenFileWindow configures the browser.
    /// </summary>
    int lastMode = -1;

    /// <summary>
    /// <para>Create file menue settings.</para>
    /// </summary>
    internal override void Awake()
    {
        base.Awake();
        filebrowser = new FileSystemBrowser();

        settings = new FileMenueSettings("menuSettings");
        if (settings == null) settings = new FileMenueSettings();

        modesTable = settings.settingsTable;
        filebrowser.OK += new EventHandler<ClickArgs>(filebrowser_OK);

        // The static folder paths follow the folders kept in the texture (7) and image (8) rows.
        UserTexturePath = modesTable[7][4] as string;
        UserImagePath = modesTable[8][4] as string;

    }

    /// <summary>
    /// <para>Get string to edit.</para>
    /// </summary>
    void filebrowser_OK(object sender, ClickArgs e)
    {
        // An empty result closes the window without running any action.
        if (e.String == "") { close(); return; }

        // The string holds folder and name split by '|'. For example, "scenes|demo" gives folder
        // "scenes" and name "demo". Recent-files entries use the same form.
        string[] s = e.String.Split(new char[] { '|' });
        location_browser = s[0];
        stringToEdit = s[1];
        toggle = e.Bool;
        setOK();
    }

    /// <summary>
    /// <para>Create menue.</para>
    /// </summary>
    /// <param name="show">Show or hide the fileWindow.</param>
    /// <param name="mode">Which mode is shown.</param>
    /// <param name="_titel">Mode window title.</param>
    internal override void run(bool show, int mode, string _titel)
    {
        // This title marker replays the mode's stored folder, name and toggle at once, without
        // showing the window. A mode whose toggle is null keeps the current toggle.
        if (_titel == "§silentMode§")
        {
            location_browser = modesTable[mode][4] as string;
            stringToEdit = modesTable[mode][5] as string;
            if (modesTable[mode][1] != null) toggle = (bool)modesTable[mode][1];
            // mode and lastMode are set here because base.run is skipped, and setOK switches on
            // mode.
            this.mode = mode;
            lastMode = mode;
            setOK();
        }
        else
        {
            base.run(show, mode, _titel);
            setMenuetitle(Zentrale.TextList["_loadedFile"]);
            setFileBrowser();
        }
    }

    internal override void OpenFileWindow()
    {
        // The browser is reconfigured only when the mode changed, so its state is not reset on
        // every redraw of the same mode.
        if (mode != lastMode)
        {
            setFileBrowser();
            lastMode = mode;
        }

        base.OpenFileWindow();

        // Modes 7 and up (image and material sets) draw this style in a dimmer text colour.
        if (mode >= 7) skin.customStyles[1].normal.textColor = new Color(1f, 1f, 1f, 0.4f);
        else skin.customStyles[1].normal.textColor = new Color(1f, 1f, 1f, 0.8f);

        GUIContent gc = new GUIContent(dirTexture_special);
        if (mode == 7)
        {
            gc.text = Zentrale.getTextListEntry("internTex");
            if (GUILayout.Button(gc, skin.customStyles[0]))
            {
                // Marker names starting with '§' stand for built-in sets instead of a file; the
                // browser's folder is cleared to match, and the mode keeps its own folder.
                stringToEdit = "§internTex";
                location_browser = modesTable[mode][4] as string;
                filebrowser.setCurrentDirectory("");
                setOK();
            }
            gc.text = Zentrale.getTextListEntry("UserImages");
            if (GUILayout.Button(gc, skin.customStyles[0]))
            {
                // This only moves the browser to the user texture folder; the choice itself is
                // made with the browser's OK.
                string s = Zentrale.UserTexturePath;
                filebrowser.setCurrentDirectory(s);
            }
            GUILayout.Space(5);
        }
        else if (mode == 8)
        {
            // As in mode 7, one button selects a built-in set directly, and the others only move
            // the browser to a user folder.
            gc.text = Zentrale.getTextListEntry("UsedImages");
            if (GUILayout.Button(gc, skin.customStyles[0]))
            {
                stringToEdit = "§UsedImages";
                location_browser = modesTable[mode][4] as string;
                filebrowser.setCurrentDirectory("");
                setOK();
            }
            gc.text = Zentrale.getTextListEntry("UserLogos");
            if (GUILayout.Button(gc, skin.customStyles[0]))
            {
                string s = Zentrale.UserImagePath;
                filebrowser.setCurrentDirectory(s);
            }
            gc.text = Zentrale.getTextListEntry("UserSkyboxes");
            if (GUILayout.Button(gc, skin.customStyles[0]))
            {
                string s = Zentrale.UserSkyboxPath;
                filebrowser.setCurrentDirectory(s);
            }
            gc.text = Zentrale.getTextListEntry("UserPanos");
            if (GUILayout.Button(gc, skin.customStyles[0]))
            {
                string s = Zentrale.UserPanoImgPath;
                filebrowser.setCurrentDirectory(s);
            }
            gc.text = Zentrale.getTextListEntry("UserCutOffs");
            if (GUILayout.Button(gc, skin.customStyles[0]))
            {
                string s = Zentrale.UserCutOffPath;
                filebrowser.setCurrentDirectory(s);
            }
            gc.text = Zentrale.getTextListEntry("UserMovedImages");
            if (GUILayout.Button(gc, skin.customStyles[0]))
            {
                string s = Zentrale.UserMovedImgPath;
                filebrowser.setCurrentDirectory(s);
            }
            GUILayout.Space(5);
        }

        if (mode == 0)
        {
            showRecOF = GUILayout.Toggle(showRecOF, Zentrale.getTextListEntry("recentlyFiles"), skin.box, GUILayout.Width(207));
            if (showRecOF)
            {
                ArrayList al = settings.getRecentlyOpenFiles();
                // A copy is walked, since a click moves its entry to the front of the list.
                foreach (string s in al.ToArray())
                {
                    // Only the name part after '|' is shown; a click replays the whole entry
                    // through filebrowser_OK.
                    if (GUILayout.Button(s.Split(new char[] { '|' })[1], skin.customStyles[0]))
                    { ClickArgs e = new ClickArgs(); e.String = s; filebrowser_OK(null, e);}
                }
                GUILayout.Space(5);
                GUILayout.Box("", GUILayout.Width(207), GUILayout.Height(1.5f));
            }
            GUILayout.Space(5);
        }

        // An empty folder hides the browser.
        if (location_browser != "")
        {
            // Directory-only modes use a narrower browser.
            if (mode >= 7) filebrowser.run(skin, 200, 240);
            else filebrowser.run(skin, 260, 240);
        }
    }

    private void setFileBrowser()
    {
        // Copies the mode's row into the browser. The toggle label is looked up only for rows with
        // a toggle. Modes below 7 pick files, while 7 and up pick folders.
        filebrowser.setCurrentDirectory(modesTable[mode][4] as string);
        filebrowser.stringToEdit = modesTable[mode][5] as string;
        filebrowser.toggleText = modesTable[mode][1] == null ? "" : Zentrale.TextList[(string)modesTable[mode][2]];
        filebrowser.filePattern = modesTable[mode][3] as string;
        filebrowser.okButtonText = Zentrale.TextList[(string)modesTable[mode][0]];
        filebrowser.toggle = modesTable[mode][1] != null && (bool)modesTable[mode][1];
        filebrowser.mode = mode < 7 ? FileSystemBrowser.modes.FILES_AND_DIRECTORIES : FileSystemBrowser.modes.DIRECTORIES_ONLY;
    }

    private void setOK()
    {
        // Full path of the choice, made of the folder, pSep and the name; no extension is added
        // here.
        string i = location_browser + Zentrale.pSep + stringToEdit;
        close();
        switch (mode)
        {
            // Saving and opening keep each other in step: the other mode takes the same folder and
            // name. The player, screenshot, export-style and pano rows take the scene name as
            // their default name. For example, opening "scenes|demo" sets the name of rows 1, 2,
            // 3, 5 and 6 to "demo".
            case 1:
                zentrale.saveAs(i);
                settings.setRecentlyOpenFile(location_browser + "|" + stringToEdit);
                modesTable[0][5] = stringToEdit;
                modesTable[0][4] = location_browser;
                modesTable[2][5] = stringToEdit;
                modesTable[3][5] = stringToEdit;
                modesTable[5][5] = stringToEdit;
                modesTable[6][5] = stringToEdit;
                break;
            case 0:
                zentrale.openScene(i);
                settings.setRecentlyOpenFile(location_browser+"|"+stringToEdit );
                modesTable[1][5] = stringToEdit;
                modesTable[1][4] = location_browser;
                modesTable[2][5] = stringToEdit;
                modesTable[3][5] = stringToEdit;
                modesTable[5][5] = stringToEdit;
                modesTable[6][5] = stringToEdit;
                break;
            case 4:
                zentrale.importStyle(i, true);
                break;
            case 5:
                zentrale.exportStyle(i);
                break;
            case 2:
                zentrale.createPlayer(i, toggle);
                break;
            case 3:
                zentrale.screenshot(i, toggle);
                break;
            case 6:
                zentrale.pano(i, toggle);
                break;
            // Mode 7 fills preview row 0, and the status text tells built-in textures apart from a
            // user folder.
            case 7:
                zentrale.getPreviewBehaviour().setImgageRow(0, stringToEdit, toggle);
                if (stringToEdit == "§internTex") Zentrale.TextList["_currTextureType"] = Zentrale.TextList["internTex"];
                else Zentrale.TextList["_currTextureType"] = Zentrale.getTextListEntry("UserImages");
                break;
            case 8:
                zentrale.getPreviewBehaviour().setImgageRow(1, stringToEdit, toggle);
                string s1 = stringToEdit;
                // Labels are chosen by folder prefix and the first match wins, so the order of
                // these checks decides the label when one user folder lies inside another. A name
                // matching none stays as the raw path.
                if (stringToEdit == "§UsedImages") s1 = Zentrale.getTextListEntry("UsedImages");
                else if (stringToEdit.StartsWith(Zentrale.UserCutOffPath)) s1 = Zentrale.getTextListEntry("UserCutOffs");
                else if (stringToEdit.StartsWith(Zentrale.UserTexturePath)) s1 = Zentrale.getTextListEntry("UserImages");
                else if (stringToEdit.StartsWith(Zentrale.UserMovedImgPath)) s1 = Zentrale.getTextListEntry("UserMovedImages");
                else if (stringToEdit.StartsWith(Zentrale.UserSkyboxPath)) s1 = Zentrale.getTextListEntry("UserSkyboxes");
                else if (stringToEdit.StartsWith(Zentrale.UserPanoImgPath)) s1 = Zentrale.getTextListEntry("UserPanos");
                else if (stringToEdit.StartsWith(Zentrale.UserImagePath)) s1 = Zentrale.getTextListEntry("UserLogos");
                Zentrale.TextList["_currImageType"] = s1;
                break;
            case 9:
                // Materials always load the built-in set with the toggle off, whatever was chosen.
                zentrale.getPreviewBehaviour().setImgageRow(2, "§internMat", false);
                break;
        }
        // Every mode remembers its own last folder, name and toggle, and the settings are saved
        // after each action. A mode without a toggle keeps null there.
        modesTable[mode][5] = stringToEdit;
        modesTable[mode][4] = location_browser;
        if (modesTable[mode][1] != null) modesTable[mode][1] = toggle;
        settings.Save();
        args.Click = 1;
    }

    /// <summary>
    /// <para>Return last opened scene.</para>
    /// </summary>
    /// <returns>Last opened scene.</returns>
    internal string getLastOpen()
    {
        // Path of the last opened or saved scene, since both modes write row 0's folder and name.
        // Before any scene is chosen the name is "", giving just the folder, the separator and
        // ".prs".
        return (string)modesTable[0][4] + Zentrale.pSep + (string)modesTable[0][5]+".prs";
    }

    /// <summary>
    /// <para>Class to save FileMenue settings.</para>
    /// </summary>
    public class FileMenueSettings : ASettings
    {
        /// <summary>
        /// Passed to the base together with the file name.
        /// </summary>
        protected static int VERSION = 2;
        /// <summary>
        /// Static and shared by every settings object. It also sits in row 10, column 6, so it is
        /// part of the table that getSettings returns.
        /// </summary>
        private static ArrayList recentlyOpenFiles = new ArrayList(4);

        public object[][] settingsTable = new object[][]{new object[]{"open", null, "", "*.prs", "scenes", ""},
                                                        new object[]{"save", null, "", "*.prs", "scenes", "newProject"},
                                                        new object[]{"player", false, "email", "*.exe", "OUTPUT/player", "newPlayer"},
                                                        new object[]{"screenshot", true, "open", "*.png", "OUTPUT/screenshots", "image"},
                                                        new object[]{"importStyle", null, "", "*.bin", "OUTPUT/styles", ""},
                                                        new object[]{"exportStyle", null, "", "*.bin", "OUTPUT/styles", "newStyle"},
                                                        new object[]{"pano", true, "open", "*.png", "OUTPUT/panos", "newPano"},
                                                        new object[]{"show", false, "subDir", "*.??g", Zentrale.UserTexturePath, "§internTex"},
                                                        new object[]{"show", false, "subDir", "*.??g", Zentrale.UserImagePath,Zentrale.UserImagePath},
                                                        new object[]{"show", null, "", "*.mat", "§internMat", "§internMat"},
                                                        new object[]{"recentlyOpenFiles", null, "", "*.prs", "", "", recentlyOpenFiles}
                                                        };

        public FileMenueSettings() { }

        public FileMenueSettings(string _filename)
            : base(_filename,VERSION)
        {
        }

        /// <summary>
        /// Notes recently open files
        /// </summary>
        public void setRecentlyOpenFile(string s)
        {
            // Moves an existing entry to the front or adds a new one there, then drops the oldest
            // beyond five. Entries stay unique, so LastIndexOf finds the only copy. For example,
            // [a,b,c,d,e] plus c gives [c,a,b,d,e], and [a,b,c,d,e] plus f gives [f,a,b,c,d].
            if (recentlyOpenFiles.Contains(s)) recentlyOpenFiles.RemoveAt(recentlyOpenFiles.LastIndexOf(s));
            recentlyOpenFiles.Insert(0, s);
            if (recentlyOpenFiles.Count > 5) recentlyOpenFiles.RemoveAt(recentlyOpenFiles.Count - 1);
        }

        /// <summary>
        /// Returns the live list, not a copy, which is why the caller walks a copy while clicks
        /// reorder it.
        /// </summary>
        public ArrayList getRecentlyOpenFiles() { return recentlyOpenFiles; }

        protected override object getSettings()
        {
            return settingsTable;
        }

        protected override void setSettings(object o)
        {
            settingsTable = (object[][])o;
            // After loading, the static list is rebound to the loaded row 10, so both keep
            // referring to the same list.
            recentlyOpenFiles = (ArrayList)settingsTable[10][6];
        }
    }
}
