using UnityEngine;

/// <summary>
/// The menu Zentrale shows: EditorMenue for the editor and the player run, PlayerMenue as the
/// minimal one.
/// </summary>
public interface IMenue
{
    void makeInvisible(bool b);
    void setSkin(GUISkin skin);
}
