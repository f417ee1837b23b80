/*
 * Draws the top menu bar with immediate-mode GUI on every OnGUI call. It holds the submenu choice
 * in subMenueIndex and the selected asset category in buttonClick. Buttons forward to
 * Zentrale.filedialog and optiondialog with numeric modes. Start must run before OnGUI, because it
 * sets the zentrale, fpcScr and buttonstyle fields that OnGUI uses.
 */
using System;
using UnityEngine;

public class EditorMenue : MonoBehaviour ,IMenue
{
    GameObject fpc;
    FPSWalker fpcScr;
    Zentrale zentrale;

    public Boolean invisible;
    public Rect winRect;
    private Vector2 scrollPosition;
    public GUISkin skin;
    /// <summary>
    /// Index 0 styles the category button that matches buttonClick, and index 1 styles the other
    /// category buttons.
    /// </summary>
    private GUIStyle[] buttonstyle;
    private Boolean player;
    private bool effects = false;
    private Boolean inEditMode;
    private bool video;
    /// <summary>
    /// -1 shows no submenu. 0 and 2 show the file menus for Editor mode and for other modes. 1
    /// shows the publish menu. 10 is the shared tail reached by goto.
    /// </summary>
    private int subMenueIndex = -1;
    /// <summary>
    /// When non-empty, this replaces the loaded-scene label shown in edit mode.
    /// </summary>
    public static String status = "";
    /// <summary>
    /// Starts at 0, which marks the internMat button. The three category buttons set it to 0, 1 or
    /// 2.
    /// </summary>
    int buttonClick;


    // Use this for initialization
    public void Start()
    {
        zentrale = Zentrale.getInstance();
        fpcScr = zentrale.getFPSBehaviour();
        player = Zentrale.isPlayer;
        // The skin must be assigned before Start and needs at least three custom styles.
        buttonstyle = new GUIStyle[] { skin.customStyles[2], skin.button };
        
    }

    public void OnGUI()
    {
        // Returning here also skips subMenue, so no submenu is drawn while invisible.
        if (invisible)
        {
            return;
        }
        GUI.skin = skin;
        GUILayout.BeginHorizontal();

        if (Zentrale.isPlayer && GUILayout.Button(Zentrale.getTextListEntry("exit")))
        {
            Application.Quit();
        }

        if (!Zentrale.isPlayer && GUILayout.Button(Zentrale.TextList["file"]))
        {
            // Clicking File again closes any open submenu. For example, from -1 it opens menu 0 in
            // Editor mode or menu 2 otherwise, and from 1 it goes back to -1.
            if (Textout.currentMode == Textout.Mode.Editor)
            {
                subMenueIndex = subMenueIndex != -1 ? -1 : 0;
            }
            else
            {
                subMenueIndex = subMenueIndex != -1 ? -1 : 2;
            }
            
        }
        if (Textout.currentMode == Textout.Mode.Editor)
        {
            // Drawn at a fixed rectangle in the top-right corner, outside the horizontal layout.
            Rect r = new Rect(Screen.width - 100, 0, 100, 20);
            if (GUI.Button(r, Zentrale.getTextListEntry("viewpoints")))
            {
                fpcScr.setNextViewPoint();
            }

            if (!player)
            {


                // Toggles edit mode and closes any open submenu.
                if (GUILayout.Button(Zentrale.TextList["editmode"]))
                {
                    setEditMode(!inEditMode);
                    subMenueIndex = -1;
                    if (buttonClick < 0)
                    {
                        zentrale.filedialog("§silentMode§", 7);
                        buttonClick = 1;
                    }
                }

                if (inEditMode)
                {
                    
                        // The first click on a category selects it and calls filedialog with
                        // "§silentMode§". A second click on the selected category passes the
                        // "show" text instead. For example, with buttonClick at 0, clicking this
                        // calls mode 7 silently and sets buttonClick to 1.
                        if (GUILayout.Button(Zentrale.TextList["_currTextureType"], buttonstyle[buttonClick == 1 ? 0 : 1]))
                        {
                            if (buttonClick != 1)
                            {
                                zentrale.filedialog("§silentMode§", 7);
                                buttonClick = 1;

                            }
                            else
                            {
                                zentrale.filedialog(Zentrale.TextList["show"], 7);
                            }
                        }
                        if (GUILayout.Button(Zentrale.TextList["_currImageType"], buttonstyle[buttonClick == 2 ? 0 : 1]))
                        {
                            if (buttonClick != 2)
                            {
                                zentrale.filedialog("§silentMode§", 8);
                                buttonClick = 2;
                            }
                            else
                            {
                                zentrale.filedialog(Zentrale.TextList["show"], 8);
                            }
                        }
                        // Unlike the other two categories, clicking this one again while it is
                        // selected does nothing.
                        if (GUILayout.Button(Zentrale.TextList["internMat"], buttonstyle[buttonClick == 0 ? 0 : 1]))
                        {
                            if (buttonClick != 0)
                            {
                                zentrale.filedialog("§silentMode§", 9);
                                buttonClick = 0;
                            }
                        }
                    
                    if (status != "")
                    {
                        GUILayout.Box(status);
                    }
                    else
                    {
                        GUILayout.Box("Szene: " + Zentrale.TextList["_loadedFile"]);
                    }
                }
                
            }
        }

        GUILayout.EndHorizontal();

        subMenue();

    }

    /// <summary>
    /// Keeps the local and global edit flags in step and enables or disables the preview behaviour,
    /// which must exist.
    /// </summary>
    public void setEditMode(Boolean b)
    {
        inEditMode = b;
        Zentrale.inEditMode = b;
        zentrale.getPreviewBehaviour().enable(b);
  
    }

    private void subMenue()
    {
        // Cases 0 and 2 open a vertical group and jump to case 10, which adds Option and Exit and
        // closes that group. Case 1 closes its own group.
        switch (subMenueIndex)
        {
            case 0:
                GUILayout.BeginVertical();

                if (GUILayout.Button(Zentrale.TextList["open"]))
                {
                    zentrale.filedialog(Zentrale.TextList["open"], 0);

                }
                if (GUILayout.Button(Zentrale.TextList["saveAs"]))
                {
                    zentrale.filedialog(Zentrale.TextList["save"], 1);
                }

                if (GUILayout.Button(Zentrale.TextList["importStyle"]))
                {
                    zentrale.filedialog(Zentrale.TextList["importStyle"], 4);
                }
                if (GUILayout.Button(Zentrale.TextList["exportStyle"]))
                {
                    zentrale.filedialog(Zentrale.TextList["exportStyle"], 5);
                }

                if (GUILayout.Button(Zentrale.TextList["publish"]))
                {
                    // The publish menu appears on the next OnGUI call. This call still finishes
                    // drawing the case 10 tail.
                    subMenueIndex = 1;
                }

                goto case 10;
            case 1:
                GUILayout.BeginVertical();

                if (GUILayout.Button(Zentrale.TextList["player"]))
                {
                    zentrale.filedialog(Zentrale.TextList["player"], 2);
                }
                if (GUILayout.Button(Zentrale.TextList["screenshot"]))
                {
                    zentrale.filedialog(Zentrale.TextList["screenshot"], 3);
                }
                if (GUILayout.Button(Zentrale.TextList["pano"]))
                {
                    
                    zentrale.filedialog(Zentrale.TextList["pano"], 6);
                }
                if (GUILayout.Button(Zentrale.TextList["back"]))
                {
                    // Returns to the Editor-mode file menu.
                    subMenueIndex = 0;
                }

                GUILayout.EndVertical();
                break;
            case 2:
                GUILayout.BeginVertical();

                if (GUILayout.Button(Zentrale.TextList["open"]))
                {
                    zentrale.filedialog(Zentrale.TextList["open"], 0);
                }
                goto case 10;
            case 10:

                GUILayout.Space(10);

                if (GUILayout.Button(Zentrale.getTextListEntry("option")))
                {
                    zentrale.optiondialog(Zentrale.getTextListEntry("option"), 0);
                }
                if (GUILayout.Button(Zentrale.getTextListEntry("exit")))
                {
                    Application.Quit();
                    
                }

                GUILayout.EndVertical();

                break;
            default:
                break;
        }
    }
    public void hideSubmenue()
    {
        subMenueIndex = -1;
    }

    public void makeInvisible(Boolean b)
    {
        invisible = b;
    }

    public void setSkin(GUISkin _skin)
    {
        skin = _skin;
    }
}
