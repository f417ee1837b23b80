using UnityEngine;
using System;


public class MenuOnMouse : MonoBehaviour
{
    private bool active = false;
    private int retInt =-1;

    /// <summary>
    /// Draws a menu onMouse pos
    /// integer -1 till an int is returned after about 0.5 s to see the menu
    /// </summary>
    /// <returns>The value of the chosen menuepoint</returns>
    public int draw()
    {
        // Returns the choice from the latest OnGUI pass. It is -1 until a cell is clicked, then
        // that cell's index.
        active = true;
        return retInt;
    }


    void OnGUI()
    {
        Debug.Log("GUI");
        // Mouse y counts from the bottom of the screen, GUI y from the top.
        retInt = GUI.SelectionGrid(new Rect(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 100, 200),retInt, new String[] { "111","2222","333§§"}, 2);
        active = false;
    }
}
