/*
 * An options dialog that edits two persisted settings tables, one for the editor and one for the
 * player, and offers a licence page. Each setting is an object array holding a text key, a current
 * value (mostly an index) and a choice array; the menu widgets change the current value, and
 * getCurrent resolves it against the choices. On OK the menu applies mirror and shadow changes to
 * the ground, saves both tables and copies the chosen splash image. It then restarts the scene or
 * sets performance, depending on what changed, and stores the new values as reset points, which
 * Cancel restores. Awake must run before run and OpenFileWindow, because it creates the tables,
 * the file browser and the thumbnail.
 */
using UnityEngine;
using System.IO;
using System;
using System.Linq;
using System.Collections.Generic;

public class OptionsMenue : MenueWindow_abstract
{
    private EditorOptionSettings editor_settings;
    private EditorOptionSettings player_settings;
	private Dictionary<String, object[]> editorOptionsTable; 
    private FileSystemBrowser filebrowser;
    private bool showFilebrowser = false;
    private PRES_Texture2D splashThumb;
    bool shadow, lastshadow;
    /// <summary>
    /// The pending mirror choice; on OK it is compared with lastmirror to decide whether the ground
    /// shader must be swapped.
    /// </summary>
    public static bool mirror;
    private bool lastmirror;


    internal override void Awake()
    {
        base.Awake();
        editor_settings = new EditorOptionSettings("editorSettings");
        player_settings = new EditorOptionSettings("playerSettings");
        editorOptionsTable = editor_settings.settingsTable;
        filebrowser = new FileSystemBrowser();
        // The browser opens in the splash folder stored in the player table.
        filebrowser.currentDir = (string)player_settings.getCurrent("splashImageFolder");
        filebrowser.filePattern = "*.jpg";
        filebrowser.OK += new EventHandler<ClickArgs>(filebrowser_OK);
        splashThumb = new PRES_Texture2D(Application.dataPath + "/playerSplash.jpg", 256, PRES_Texture2D.ImageType.TEXTURE);
    }

    /// <summary>
    /// For a click of 1, e.String is split on '|' into folder and file name without extension; for
    /// example "C:/img|sunset" loads C:/img/sunset.jpg and stores "C:/img" as the splash folder.
    /// The browser closes on every call, whichever click was given.
    /// </summary>
    private void filebrowser_OK(object sender, ClickArgs e)
    {
        if (e.Click == 1 && e.String != "")
        {
            string[] paths = e.String.Split(new Char[] { '|' });
            splashThumb.replaceContent(paths[0] + "/" + paths[1] + ".jpg");
            player_settings.settingsTable["splashImageFolder"][1] = paths[0];
        }
		GUI.changed = true;
		showFilebrowser = false;
        
    }


    internal override void run(bool show, int mode, string _titel)
    {
        // The mirror state is read from the live ground shader each time the menu opens, so the
        // toggle starts out matching the scene.
        mirror = Zentrale.getGroundRenderer().sharedMaterial.shader == Shader.Find("Presenter/FX/Mirror_Ground");
        lastmirror = mirror;
        base.run(show, mode, _titel);
        bs = new string[] { Zentrale.getTextListEntry("option_editor"), Zentrale.getTextListEntry("option_player"), Zentrale.getTextListEntry("option_licence") };
    }



    internal override void OpenFileWindow()
    {
        base.OpenFileWindow();
        
        GUILayout.BeginVertical();
        GUILayout.Space(5);

        // The default keeps table non-null in modes that show no settings.
        Dictionary<String, object[]> table = editor_settings.settingsTable;
        bool showSettings = false;
        bool showSplash = false;
        switch (mode)
        {
            case (int)btns.editor:
                table = editor_settings.settingsTable;
                showSettings = true;
                break;
            case (int)btns.player:
                table = player_settings.settingsTable;
                showSettings = true;
                break;
            case (int)btns.register:
                if (GUILayout.Button(Zentrale.TextList["clearLicense"]))
                {
                    StartCoroutine(zentrale.getRegisterBehavviour().clearLicense());
                }
                break;
            case (int)btns.about:
                break;
        }

        if (showSettings)
        {
            // Only an editor-table language change takes effect at once; run is called again so
            // the title and tab labels are rebuilt in the new language, and Cancel reverts it.
            if (MenuElements.slideButton(table["lang"]) && table.Equals(editor_settings.settingsTable))
            {
                zentrale.setLanguage((int)table["lang"][1]);
				run(true, mode, Zentrale.getTextListEntry("menuetitel_options"));
            }
            MenuElements.slideButton(table["size"]);
            MenuElements.slideButton(table["aspect"]);
            MenuElements.slideButton(table["perf"]);
            // Mirror and shadow exclude each other: turning mirror on clears shadow, and the
            // shadow toggle below, if on, clears mirror again.
            if (Zentrale.loadLastSceneOnStart)
            {
                mirror = GUILayout.Toggle(mirror, Zentrale.getTextListEntry("mirror"));
                if (mirror)
                    table["shadow"][1] = false;
            }
            table["shadow"][1] = GUILayout.Toggle((bool)table["shadow"][1], Zentrale.getTextListEntry("shadow"));
            if ((bool)table["shadow"][1])
                mirror = false;
            // The splash controls appear only for the player table.
            showSplash = !table.Equals(editor_settings.settingsTable);
        }

        if (showSplash)
        {
            GUILayout.Space(20);
            GUILayout.BeginHorizontal();
            if (GUILayout.Button(Zentrale.getTextListEntry("splashImage")))
            {
                showFilebrowser = !showFilebrowser;
                GUI.changed = true;
            }
            if (showFilebrowser)
            {
                filebrowser.run(skin, 150, 200);
            }
            else
            {
                GUILayout.Space(20);
                // The shared box style's background is swapped for the thumbnail and then
                // restored, so other boxes are drawn unchanged. Height is 128 divided by the
                // aspect ratio, e.g. a ratio of 2 gives 64.
                Texture2D tex = skin.box.normal.background;
                skin.box.normal.background = splashThumb;
                GUILayout.Box("", GUILayout.Height(128 / splashThumb.ImgAspectRatio), GUILayout.Width(128));
                skin.box.normal.background = tex;
            }
            GUILayout.EndHorizontal();
            MenuElements.slideButton(table["splashDuration"]);
        }

        GUILayout.Space(5);
        GUILayout.EndVertical();
        GUILayout.BeginHorizontal();
        if (GUILayout.Button(Zentrale.getTextListEntry("ok_options")))
        {
            // The shader and the reflection component are switched only when the mirror choice
            // changed, and the scene is then marked unsaved.
            if (mirror != lastmirror)
            {
                lastmirror = mirror;
                Zentrale.getGroundRenderer().sharedMaterial.shader = mirror ? Shader.Find("Presenter/FX/Mirror_Ground") : Shader.Find("Presenter/Diffuse");
                Zentrale.getGroundRenderer().GetComponent<MirrorReflection>().enabled = mirror;
                if (Zentrale.loadLastSceneOnStart)
                    Zentrale.IsSaved = false;
            }
            // changed compares against the reset values, so these checks must run before
            // setResetvalues is called.
            if (editor_settings.changed("shadow"))
            {
                Zentrale.setShadow((bool)editor_settings.getCurrent("shadow"));
            }
            close();
            editor_settings.Save();
            Zentrale.Option_settings = editor_settings;
            player_settings.Save();
            try
            {
                // Any exception from the copy is swallowed, so the menu still finishes closing
                // when the copy fails.
                File.Copy(splashThumb.fiOrig.FullName, Application.dataPath + "/playerSplash.jpg", true);
            }
            catch { }
            // A size or aspect change restarts the scene; a performance change is applied directly
            // only when no restart happens.
            if (editor_settings.changed("size") || editor_settings.changed("aspect"))
            {
               zentrale.restartScene();
            }
            else
            if (editor_settings.changed("perf"))
                zentrale.getFPSBehaviour().setPerformance((int)editor_settings.getCurrent("perf"));
            // The saved values become the new baseline for changed and reset.
            editor_settings.setResetvalues();
            player_settings.setResetvalues();
        }
        if (GUILayout.Button(Zentrale.getTextListEntry("cancel_options")))
        {
            editor_settings.reset();
            player_settings.reset();
            // The thumbnail is reloaded from the stored copy, discarding an unconfirmed pick.
            splashThumb.replaceContent(Application.dataPath + "/playerSplash.jpg");
            // The language was applied live, so the restored value must be applied again.
            zentrale.setLanguage((int)editor_settings.settingsTable["lang"][1]);
            close();
            
        }

        GUILayout.EndHorizontal();

        

    }

    private void setShadowAndMirror(Dictionary<string, object[]> table)
    {
        bool shadow = (bool)table["shadow"][1];
        shadow = mirror ? false : shadow;
        mirror = !shadow && mirror;
    }
    private void setShadowAndMirror()
    {
    }


    /// <summary>
    /// A settings file keyed by name; getSettings and setSettings expose the table as the object
    /// that ASettings handles.
    /// </summary>
    public class EditorOptionSettings : ASettings
    {
        public Dictionary<string, object[]> settingsTable;
        private Dictionary<string, object> resetvalues;
        protected static int VERSION = 14;

        public EditorOptionSettings() { }
        public EditorOptionSettings(string _filename)
            : base(_filename, VERSION)
        {
            // Defaults are built only when settingsTable is still null after the base constructor.
            if (settingsTable == null)
            {
                settingsTable = new Dictionary<string, object[]>();
                buildSettinDic();
            }
            resetvalues = new Dictionary<string, object>(settingsTable.Count);
            setResetvalues();

        }

        private void buildSettinDic()
        {

            // Entry layout: [0] text key, [1] current value, [2] choices. For size, a 1920-wide
            // screen and index 1 give 1920 / 1.5 = 1280.
            settingsTable.Add("lang", new object[] { "o_language", 0, new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 } });
            // Indices 3 and 4 both give full width; isFullscreen treats only index 4 as
            // fullscreen.
            settingsTable.Add("size", new object[] { "o_appSize", 1, new int[] { (int)(Screen.currentResolution.width / 2f), (int)(Screen.currentResolution.width / 1.5f), (int)(Screen.currentResolution.width / 1.2f), Screen.currentResolution.width, Screen.currentResolution.width } });
            settingsTable.Add("aspect", new object[] { "o_appAspect", 2, new float[] { 0.7f, 1.25f, 1.6f, 1.7777777777f } });
            settingsTable.Add("perf", new object[] { "o_performance", 0, new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 } });
            settingsTable.Add("splashDuration", new object[] { "o_splashDuration", 2, new float[] { 0, 1, 2, 4, 6, 9 } });
            // The folder path is stored directly in [1]; [2] is not an array, so getCurrent
            // returns the path.
            settingsTable.Add("splashImageFolder", new object[] { "splashImage", Zentrale.UserImagePath, "" });
            settingsTable.Add("shadow", new object[] { "shadow",false, "", "" });
        }

        /// <summary>
        /// Int and float choice arrays are indexed by [1]; for example, splashDuration at index 3
        /// returns 4f. Other entries return [1] itself.
        /// </summary>
        public object getCurrent(string key)
        {
            if (settingsTable[key][2].GetType().Equals(typeof(int[])))
                return (((int[])(settingsTable[key][2]))[(int)settingsTable[key][1]]);
            if (settingsTable[key][2].GetType().Equals(typeof(float[])))
                return (((float[])(settingsTable[key][2]))[(int)settingsTable[key][1]]);
            return settingsTable[key][1];

        }

        protected override object getSettings()
        {

            return settingsTable;

        }

        protected override void setSettings(object o)
        {

            settingsTable = (Dictionary<string, object[]>)o;
        }

        public bool changed(string key)
        {
            // The static Equals compares boxed values by value, so an unchanged index such as 2
            // versus 2 is not reported as changed.
            return !Equals(resetvalues[key], settingsTable[key][1]);
        }

        public void setResetvalues()
        {
            foreach (KeyValuePair<string, object[]> table in settingsTable)
            {
                resetvalues[table.Key] = settingsTable[table.Key][1];
            }
        }

        internal void reset()
        {
            foreach (KeyValuePair<string, object[]> table in settingsTable)
            {
                // Only array elements are written, not dictionary entries, so enumerating
                // settingsTable while assigning is allowed.
                settingsTable[table.Key][1] = resetvalues[table.Key];
            }
        }

        internal bool isFullscreen()
        {
            return ((int)settingsTable["size"][1]).Equals(4);
        }



    }
}
