using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// A row of thumbnails in the preview: the images of a folder, or the items added to it (intern
/// textures, the images the scene uses, intern materials) when its folder is a "§" marker. An
/// empty folder hides the row.
/// </summary>
public class PresObjectRow : GameObject
{
    private List<IPresRowable> fileItems = new List<IPresRowable>();
    private List<IPresRowable> addedItems = new List<IPresRowable>();
    private bool showAdded;
    private const float gap = 1f;

    public PresObjectRow(Transform parent, string name, float y) : base(name)
    {
        transform.parent = parent;
        transform.localPosition = new Vector3(0, y, 0);
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    public IEnumerator createImgPlanes(string folder, bool subdir)
    {
        // A thumbnail whose texture a material uses stays (hidden), since its texture goes with it.
        foreach (IPresRowable item in fileItems)
        {
            if (item.getUsed()) item.visible = false;
            else item.destroy();
        }
        fileItems.Clear();
        showAdded = folder.StartsWith("§");
        transform.localPosition = new Vector3(0, transform.localPosition.y, 0);
        layout();
        if (folder == "" || showAdded || !Directory.Exists(folder)) yield break;

        string[] files = Directory.GetFiles(folder, "*.??g", subdir ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
        foreach (string file in files.OrderBy(f => f))
        {
            fileItems.Add(new PresImagePlane(this, file));
            layout();
            yield return 0;
        }
        Debug.Log("row " + name + ": " + string.Join(", ", fileItems.Select(i => i.getDesciption()).ToArray()));
    }

    /// <summary>Shows the visible items side by side and hides the others.</summary>
    private void layout()
    {
        float x = 0;
        foreach (IPresRowable item in addedItems) item.visible = false;
        foreach (IPresRowable item in showAdded ? addedItems : fileItems)
        {
            item.visible = true;
            float w = item.XSize > 0 ? item.XSize * 10f : 10f;
            item.getTransform().localPosition = new Vector3(x - w / 2, 0, 0);
            x -= w + gap;
        }
    }

    public void translateX(float dx)
    {
        transform.localPosition += new Vector3(dx * 10f, 0, 0);
    }

    /// <summary>
    /// Adds a texture or a material. A texture whose name the row already shows from another
    /// object is not added again: that item is handed back.
    /// </summary>
    public object addItem(object item)
    {
        PRES_Texture2D tex = item as PRES_Texture2D;
        if (tex != null)
        {
            foreach (IPresRowable r in addedItems.Concat(fileItems))
                if (r is PresImagePlane && r.getName() == tex.name)
                    return ((PresImagePlane)r).getTexture() == tex ? null : r;
            addedItems.Add(new PresImagePlane(this, tex));
        }
        else
            addedItems.Add(new PresMaterialPlane(this, item));
        layout();
        return null;
    }

    /// <summary>Removes the images that came from a scene file.</summary>
    public void removeInterntextures()
    {
        foreach (IPresRowable r in addedItems.Where(i => i.getTextureFromBin()).ToArray())
        {
            addedItems.Remove(r);
            r.destroy();
        }
        layout();
    }
}
