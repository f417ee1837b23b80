using UnityEngine;

/// <summary>
/// An item of a PresObjectRow: a thumbnail of a texture, an image or a material.
/// </summary>
public interface IPresRowable
{
    float XSize { get; }
    bool visible { get; set; }
    string getName();
    string getDesciption();
    bool getTextureFromBin();
    bool getUsed();
    Transform getTransform();
    void destroy();
}
