/// \defgroup editor menue window control
/// \ingroup editor gui
/// Editormnue open file window
//@{ 
using System;
using UnityEngine;

/// <summary>
/// MenueWindow_abstract
/// abstract class for the fileNameWindow and the popUpWindow
/// </summary>
/// <remarks>
/// 15.02.2012: recreated
/// </remarks>
public abstract partial class MenueWindow_abstract : MonoBehaviour
{

    /// <summary>
    /// This is the result handed to buttonClickedEvent: Click holds the chosen button code, String
    /// a path and Bool a flag.
    /// </summary>
    public class ClickArgs : EventArgs
    {
        int clickInt;
        string path;
        bool b;
        public int Click
        {
            get
            {
                return clickInt;
            }
            set
            {
                clickInt = value;
            }
        }

        public string String
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }

        public bool Bool
        {
            get
            {
                return b; 
            }
            set
            {
                b = value;
            }
        }

    }

    public Rect winRect;

    // GUIStyles for our file and dir
    public GUIStyle fileStyle;
    public GUIStyle dirStyle;

    public Texture2D fileTexture;
    public Texture2D dirTexture;
    public Texture2D dirTexture_special;

    public GUISkin skin;
    public Zentrale zentrale;
    public int mode;
    bool show;

    public string titel;
    internal string menuetitle;

    public event EventHandler<ClickArgs> buttonClickedEvent;
    internal ClickArgs args;
   
    internal int selected;
    internal string[] bs;
    public event EventHandler guiChanged;

    internal virtual void Awake()
    {
        show = false;
        zentrale = Zentrale.getInstance();
        args = new ClickArgs();
    }

    /// <summary>
    /// The tabs of a window with captions in bs; OptionsMenue's are the first three.
    /// </summary>
    public enum btns { editor, player, register, about }

    /// <summary>
    /// Shows or hides the window in the given mode with its title.
    /// </summary>
    internal virtual void run(bool show, int mode, string _titel)
    {
        this.show = show;
        this.mode = mode;
        titel = _titel;
        setMenuetitle(_titel);
        if (winRect.width == 0)
            winRect = new Rect(Screen.width / 2 - 150, 40, 300, 300);
        if (show)
            zentrale.guiActive(true);
    }

    /// <summary>
    /// Draws the tabs, when the window has captions in bs; a click on one selects its mode.
    /// </summary>
    internal virtual void OpenFileWindow()
    {
        if (bs == null)
            return;
        selected = GUILayout.SelectionGrid(mode, bs, bs.Length);
        mode = selected;
    }

    void DoMyWindow(int windowID)
    {
        OpenFileWindow();
    }
    /// <summary>
    /// Setmenuetitle of the window
    /// </summary>
    /// <param name="s">title</param>
    internal void setMenuetitle(string s)
    {
        menuetitle = s;
    }
    /// <summary>
    /// Called each GUI cycle
    /// draws the menue
    /// </summary>
    void OnGUI()
    {

        // Hidden windows draw nothing, and Awake starts the window hidden.
        if (!show)
            return;
        GUI.skin = skin;
      
        // The returned rect is kept so a dragged window stays moved. Every subclass uses window ID
        // 2, and Unity needs distinct IDs for windows drawn together.
        winRect = GUILayout.Window(2, winRect, DoMyWindow, menuetitle, GUI.skin.GetStyle("window"));



    }
   /// <summary>
   /// Closes the window.
   /// </summary>
    internal virtual void close()
    {
        // The window is hidden before the event is raised, so handlers see it already closed.
        zentrale.guiActive(false);
        show = false;
        // With no subscribers, closing only hides the window.
        if (buttonClickedEvent != null)
            buttonClickedEvent.Invoke(this, args);

    }
}

//@}
