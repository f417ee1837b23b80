using UnityEngine;

/// <summary>
/// MB_showNameOnOver
/// The object shows its name on the status bar on mouse over event
/// </summary>
/// <remarks>
/// 15.02.2012: recreated
/// </remarks>
public class MB_showNameOnOver : MonoBehaviour
{


    private string _name;

    void Awake()
    {
        _name = ((IPresRowable)gameObject).getDesciption();
        if (_name.Contains("§internal§"))
        {
            // Such descriptions must contain "&". For example, "Pump&§internal§" becomes "Pump
            // -internal only".
            _name = _name.Substring(0, _name.LastIndexOf("&")) + " -internal only";
        }
        _name = _name.Replace("§", "");
    }




    /// <summary>
    /// Sets the text which will be shown, when the gameObject is per MouseOver selected
    /// </summary>
    /// <param name="s">S.</param>
    public void setTextToShow(string s)
    {
        // If this is called before Awake, the description overwrites this text.
        _name = s;
    }

    /// <summary>
    /// Raises the mouse over event.
    /// </summary>
    void OnMouseOver()
    {
        EditorMenue.status = _name;
    }

    /// <summary>
    /// Raises the mouse exit event.
    /// </summary>
    void OnMouseExit()
    {
        // Leaving the object clears the status bar text.
        EditorMenue.status = "";
    }
}
