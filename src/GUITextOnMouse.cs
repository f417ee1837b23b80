/*
 * Creates a game object carrying a GUIText component and registers a handler on the Zentrale main
 * loop event.
 */
using UnityEngine;
using PlayerLib;
using System;

public class GUITextOnMouse : GameObject {
    GUIText guiText;

    public GUITextOnMouse() {
        guiText = AddComponent<GUIText>();
        Zentrale.mainloop += new EventHandler(Zentrale_mainloop);
    }

    void Zentrale_mainloop(object sender, EventArgs e) {
    }

}
