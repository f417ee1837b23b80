using System;
using UnityEngine;

[Serializable]
public class FpsCounter : MonoBehaviour
{
    public FpsCounter()
    {
    }

    public void Update()
    {
        // Updates the label only in the editor; player builds leave its text unchanged.
        if (Application.isEditor)
        {
            GUIText component = base.GetComponent(typeof(GUIText)) as GUIText;
            // Inverts smoothed frame time: 0.02 seconds per frame shows as 50.
            component.text = (1 / Time.smoothDeltaTime).ToString();
        }
    }

    public void Main()
    {
    }
}
