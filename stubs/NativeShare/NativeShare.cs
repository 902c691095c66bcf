// Stand-in for the NativeShare plugin (the system share sheet): nothing is shown; each share is logged and the
// last one is kept in NativeShare.LastShare.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
    public static NativeShare LastShare;

    public string subject = string.Empty;
    public string text = string.Empty;
    public readonly List<string> files = new List<string>();

    public NativeShare AddFile(string filePath, string mime = null)
    {
        files.Add(filePath);
        return this;
    }

    public NativeShare SetSubject(string subject)
    {
        this.subject = subject;
        return this;
    }

    public NativeShare SetText(string text)
    {
        this.text = text;
        return this;
    }

    public void Share()
    {
        LastShare = this;
        Debug.Log("[Share] " + subject + " | " + text + " | " + string.Join(", ", files));
    }
}
