/*
 * Calls the presenter symbol object's OnRenderObject at most once per frame: Update clears the
 * flag, and the first render callback sets it.
 */
using UnityEngine;

public class MB_SymbolObjectRendererBehav : MonoBehaviour
{
    bool rendered = false;
    int renderCount = 0;

    void Awake()
    {

    }

    void Update()
    {
        rendered = false;
    }

    void OnRenderObject(int queueIndex)
    {
        if (rendered)
            return;

        ((PresenterSymbolObject)gameObject).OnRenderObject();

        rendered = true;
    }

}
