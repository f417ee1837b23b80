using UnityEngine;

/// <summary>
/// An item of a PresObjectRow: a thumbnail of a texture, an image or a material.
/// </summary>
public interface IPresRowable
{
    float XSize { get; }
    float XPosition { get; set; }
    bool visible { get; set; }
    string getName();
    string getDesciption();
    bool getUsed();
    bool getTextureFromBin();
    Transform getTransform();
    void destroy();
}
