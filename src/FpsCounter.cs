/*
 * Writes the frame rate into this object's GUIText, only when running in the editor.
 */
using System;
using UnityEngine;

[Serializable]
public class FpsCounter : MonoBehaviour
{
    public void Update()
    {
        if (Application.isEditor)
        {
            GUIText component = GetComponent<GUIText>();
            // A smoothed frame time of 0.02 seconds shows 50.
            component.text = (1 / Time.smoothDeltaTime).ToString();
        }
    }
}
