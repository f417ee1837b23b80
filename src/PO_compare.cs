/*
 * Compares strings case-insensitively after marking some name prefixes with a leading digit, so
 * names starting AL, SC, Z_, ME and G_, and SO names containing TZFL, sort in that order among
 * themselves; reverse swaps the arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// PO_compare
/// </summary>
/// <remarks>
/// 15.02.2012: recreated
/// </remarks>
public class PO_compare : IComparer<string>
{
    private bool reverse =false;
    public PO_compare() {  }
    public PO_compare(bool reverse) { this.reverse=reverse;}
    /// <summary>
    /// prepareStr rewrites only these local parameters, so the caller's strings stay unchanged.
    /// </summary>
    int IComparer<string>.Compare(string a, string b)
    {
        prepareStr(ref a);
        prepareStr(ref b);

        if (!reverse)
            return new CaseInsensitiveComparer().Compare(a, b);
        else
            return new CaseInsensitiveComparer().Compare(b, a);


    }

    /// <summary>
    /// Only strings longer than two characters get a prefix; shorter ones are logged and compared
    /// as they are. For example, "SOTZFL1" becomes "5SOTZFL1", while "SOABC" stays unchanged.
    /// </summary>
    private void prepareStr(ref string s)
    {
        if (s.Length > 2)
        {
            switch (s.Substring(0, 2))
            {
                case "AL":
                    s = "0" + s;
                    break;

                case "SC":
                    s = "1" + s;
                    break;

                case "Z_":
                    s = "2" + s;
                    break;

                case "ME":
                    s = "3" + s;
                    break;

                case "G_":
                    s = "4" + s;
                    break;

                case "SO":
                    if (s.Contains("TZFL"))
                        s = "5" + s;
                    break;
            }
        }
        else UnityEngine.Debug.Log("string in PO_compare <2 " + s);
    }
}
