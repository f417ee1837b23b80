/// \defgroup Messages
/// \ingroup editor gui
/// Message popUps like the safe change to file popup
//@{ 
using UnityEngine;

public class Message : MenueWindow_abstract
{


    string messgString = "xxx";



    /// <summary>
    /// The base class stores show, mode and title first. Then the mode picks the message: modes 0
    /// and 1 ask whether to save changes to the loaded file, and mode 2 asks whether to install an
    /// update. Any other mode keeps the previous text, which starts as "xxx".
    /// </summary>
    internal override void run(bool show, int mode, string _titel)
    {
        base.run(show, mode, _titel);
        switch (mode)
        {
            case 0:
                {

                    messgString = "Änderungen an\n" + Zentrale.TextList["_loadedFile"] + "\nspeichern?";
                }
                break;
            case 1:
                {
                    messgString = "Änderungen an\n" + Zentrale.TextList["_loadedFile"] + "\nspeichern?";
                }
                break;
            case 2:
                {
                    messgString = "Ein wichtiges Update ist verfügbar\n\njetzt installieren?";
                }
                break;
            case 3: //not used!
                {

                }
                break;
            case 4:// not used!
                {
                }
                break;

        }
    }


    /// <summary>
    /// The base call draws tabs only when bs is set. Each button stores its code in args.Click (yes
    /// 1, no 2, cancel 0) before close hides the window and passes args to the buttonClickedEvent
    /// subscribers.
    /// </summary>
    internal override void OpenFileWindow()
    {
        base.OpenFileWindow();
        GUILayout.BeginVertical();
        GUILayout.Box(messgString);
        GUILayout.Space(5.0f);
        GUILayout.EndVertical();
        GUILayout.BeginHorizontal();
        if (GUILayout.Button(Zentrale.TextList["yes"]))
        {
            args.Click = 1;
            close();
        }
        if (GUILayout.Button(Zentrale.TextList["no"]))
        {
            args.Click = 2;
            close();
        }
        if (GUILayout.Button(Zentrale.TextList["cancel"]))
        {
            args.Click = 0;
            close();
        }

        GUILayout.EndHorizontal();

    }
}
//@}
