// Stand-ins for the sibling player's pieces that LoadTextFile.openFile calls (not their code):
// the legacy script reader, the emergency-exit switch and the menu script with its teleport.
// Written from their callers; the legacy scene format itself is that player's and is not here.
using System.Collections;
using UnityEngine;

public class LegacyLLS : MonoBehaviour
{
    /// <summary>No legacy reader here: the scene stays as it is.</summary>
    public IEnumerator readLegacyScript(string fileName, bool isUpdate)
    {
        Debug.Log("legacy scene " + fileName + " not read: no legacy reader");
        yield break;
    }
}

public class floatSwitch : MonoBehaviour
{
    public bool state;
    public void setState(bool b) { state = b; }
}

public class menuSkript : MonoBehaviour
{
    static menuSkript instance;

    /// <summary>The one menu script, made on first use.</summary>
    public static menuSkript getInstance()
    {
        if (!instance) instance = new GameObject("menuSkript").AddComponent<menuSkript>();
        return instance;
    }

    /// <summary>Puts the character at the named target; an empty name keeps it where it is.</summary>
    public void teleportCharacter(string target)
    {
        if (string.IsNullOrEmpty(target)) return;
        GameObject t = GameObject.Find(target), fpc = GameObject.Find("First Person Controller");
        if (t && fpc) fpc.transform.position = t.transform.position;
    }
}

namespace PlayerLib { static class Namespace { } }
namespace PortalPlayer { static class Namespace { } }
