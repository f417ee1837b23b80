/*
 * Full-screen flash overlay. The flash overloads set blend as a start alpha. Update eases blend
 * toward zero and copies it into the material color. While inWork is true, OnGUI draws the texture
 * over the whole screen with that material.
 */
using UnityEngine;
using System.Collections;

public class CamFlash : MonoBehaviour
{
    Material mat;
    public Texture2D texture;
    public Color flashColor = Color.gray;
    public float blend;
    public bool inWork = true;
    float curvel = 1f;
    public float sTime = 0.5f;

    void Awake()
    {
        mat = new Material(Shader.Find("FX/camFlash"));

        // Without an assigned texture, one is loaded from Resources.
        if (texture == null)
            texture = Resources.Load("16pixWhite", typeof(Texture2D)) as Texture2D;
        mat.mainTexture = texture;
    }
    public void flash()
    {
        blend = 1f;
    }
    public void flash(float startAlpha)
    {
        blend = startAlpha;
    }

    public void flash(float startAlpha, float length)
    {
        sTime = length;
        blend = startAlpha;
    }

    public void flash(Color color, float length)
    {
        flashColor = color;
        sTime = length;
        blend = 1f;
    }

    IEnumerator doFlash(float startAlpha, float length)
    {
        yield return new WaitForEndOfFrame();
        sTime = length;
        blend = startAlpha;
    }

    void Update()
    {
        // Once blend falls to 0.001 or below, inWork turns false and OnGUI stops drawing.
        if (blend > 0.001)
        {
            flashColor.a = blend;

            // The smoothing time shrinks with blend: with sTime 0.5 and blend 0.4 it is 0.2.
            // curvel carries the velocity between frames.
            blend = Mathf.SmoothDamp(blend, 0, ref curvel, sTime * Mathf.Min(1f, blend));
            mat.color = flashColor;
            mat.SetColor("_Emission", flashColor);
            inWork = true;
        }
        else
            inWork = false;
    }

    void OnGUI()
    {
        if (!inWork)
            return;
        GUI.depth = 3;

        if (Event.current.type.Equals(EventType.Repaint))
        {
            Rect rect = new Rect(0, 0, Screen.width, Screen.height);
            // The screen rect is drawn through mat, so its color and alpha tint the texture.
            Graphics.DrawTexture(rect, texture, mat);
        }
    }
}
