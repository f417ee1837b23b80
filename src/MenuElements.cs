using UnityEngine;
using System;

/// <summary>
/// MenuElements
/// collection of GUI elements wich can be used in the menu
/// </summary>
/// <remarks>
/// 15.02.2012: recreated
/// </remarks>
public class MenuElements
{
    static Texture arrowLeft;
    static Texture arrowRight;
 
    /// <summary>
    /// Sliders the with static label.
    /// </summary>
    /// <returns>The with static label.</returns>
    /// <param name="sliderValue">Slider value.</param>
    /// <param name="sliderMinValue">Slider minimum value.</param>
    /// <param name="sliderMaxValue">Slider max value.</param>
    /// <param name="labelText">Label text.</param>
    public static float LabelSlider(float sliderValue, float sliderMinValue, float sliderMaxValue, string labelText)
    {
       
        GUILayout.Label(labelText +": "+ sliderValue.ToString() );
        // The slider is named after its label so it can be focused by name, and equal labels share
        // one name.
        GUI.SetNextControlName(labelText);
        sliderValue = GUILayout.HorizontalSlider(sliderValue, sliderMinValue, sliderMaxValue);
        GUILayout.Space(5);

        return sliderValue;
    }

    /// <summary>
    /// Creates a submenu
    /// </summary>
    /// <returns>The menu.</returns>
    /// <param name="labels">Labels.</param>
    /// <param name="defVal">Def value.</param>
    /// <param name="space">Space.</param>
    public static int subMenu(string[] labels, int defVal, float space)
    {
        // The grid starts with no selection on each call, so it returns -1 except in the pass
        // where a row is clicked.
        int check = -1;
        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();
        GUILayout.Space(space);
        check = GUILayout.SelectionGrid(check, labels, 1);
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();


        return check;
    }

    /// <summary>
    /// Creats a  Value button, showing description on the leftside and the value on the right side (within the button)
    /// </summary>
    /// <returns><c>true</c>, if button was clicked, <c>false</c> otherwise.</returns>
    /// <param name="label">Label.</param>
    /// <param name="value">Value.</param>
    public static bool ValueButton(string label, string value)
    {

        bool ret = false;

        GUILayout.BeginHorizontal();
        GUILayout.Label(label);
        // This is true only in the pass where the button is clicked.
        ret = GUILayout.Button(value);

        GUILayout.EndHorizontal();

        return ret;

    }


    /// <summary>
    /// Gets the arrow left.
    /// </summary>
    /// <value>The arrow left.</value>
    public static Texture ArrowLeft
    {
        get
        {
            // The texture is loaded once and cached. A failed load leaves null, and it retries on
            // the next access.
            if (arrowLeft == null)
                arrowLeft = Resources.Load("Icons/arrowLeft") as Texture;
            return arrowLeft;
        }
    }


    /// <summary>
    /// Gets the arrow right.
    /// </summary>
    /// <value>The arrow right.</value>
    public static Texture ArrowRight
    {
        get
        {
            if (arrowRight == null)
                arrowRight = Resources.Load("Icons/arrowRight") as Texture;
            return arrowRight;
        }
    }

    /// <summary>
    /// Sliders the button for a multitude of expanded menu options.
    /// </summary>
    /// <returns><c>true</c>, if button was clicked, <c>false</c> otherwise.</returns>
    /// <param name="o">An object var conating the 1: the text which will be split into several options and 2: the inital value of the array</param>
    public static bool slideButton(object[] o)
    {
        //splitte <value>\<drag0|drag1|drag2>
        string[] s = Zentrale.getTextListEntry((string)o[0]).Split(new char[] { '\\' });
        string text = s[0];
        if (s.Length < 2)
            return false;

        // o[1] must hold a boxed int from 0 to the option count minus 1, and it is updated in
        // place.
        int val = (int)o[1];

        // With "Mode\low|mid|high" and o[1]=1, "mid" shows. Right changes it to "high", and
        // further clicks stay there.
        string[] w = s[1].Split(new char[] { '|' });
        bool change = false;

        GUILayout.Space(5);
        GUILayout.BeginHorizontal();
        GUILayout.Box(text, GUILayout.Width(120));
        GUILayout.Space(10);
        GUILayout.Label((string)w[val], GUILayout.Width(120));
        
        GUILayout.Space(5);
        // The skin needs at least one custom style for the arrow buttons.
        if (GUILayout.Button(ArrowLeft, GUI.skin.customStyles[0], GUILayout.Width(23), GUILayout.Height(23)))
        {

            if (val > 0)
                --val;
        }

        if (GUILayout.Button(ArrowRight, GUI.skin.customStyles[0], GUILayout.Width(23), GUILayout.Height(23)))
        {

            if (val < w.Length - 1)
                ++val;
        }
        GUILayout.EndHorizontal();
        // This returns true only in the pass where an arrow moved the index.
        if ((int)o[1] != val)
        {
            o[1] = val;
            change = true;
        }
        return change;
    }

}
