using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// The licence check. checkLizense reads the licence file in the program's folder and asks the
/// licence server to confirm its first line; only that confirmation makes getOK true. Without the
/// file, without an answer or with any other answer the program runs as a player.
/// </summary>
public class Register : MonoBehaviour
{
    public const string LicenseFile = "presenter.license";

    /// <summary>Address of the licence server; it points at this machine.</summary>
    public string licenseServer = "http://127.0.0.1:8370/";

    private bool ok = false;

    public IEnumerator checkLizense()
    {
        ok = false;
        if (!File.Exists(LicenseFile))
        {
            Debug.Log("no licence file: player");
            yield break;
        }
        string[] lines = File.ReadAllLines(LicenseFile);
        string key = lines.Length > 0 ? lines[0].Trim() : "";
        WWW www = new WWW(licenseServer + "check?licence=" + Uri.EscapeDataString(key));
        yield return www;
        // The server confirms a licence by answering "confirmed" followed by the licence line.
        ok = key != "" && www.error == null && www.text.Trim() == "confirmed " + key;
        Debug.Log(ok ? "licence confirmed" : "licence refused: player " + www.error);
    }

    public bool getOK()
    {
        return ok;
    }

    /// <summary>Removes the local licence file, so the next start is a player.</summary>
    public IEnumerator clearLicense()
    {
        if (File.Exists(LicenseFile)) File.Delete(LicenseFile);
        ok = false;
        Debug.Log("licence cleared");
        yield return 0;
    }
}
