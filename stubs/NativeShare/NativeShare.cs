// Stand-in for the NativeShare plugin (its global NativeShare class): Share logs what would be shared;
// no other app is installed on the stand-in, so no share target exists.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shares files and text through the system's share sheet.
/// </summary>
public class NativeShare
{
    private readonly List<string> _files = new List<string>();
    private string _subject = string.Empty;
    private string _text = string.Empty;
    private string _title = string.Empty;
    private string _targetPackage;
    private string _targetClass;

    public NativeShare AddFile(string filePath, string mime = null)
    {
        if (!string.IsNullOrEmpty(filePath))
        {
            _files.Add(filePath + (mime != null ? " (" + mime + ")" : string.Empty));
        }
        return this;
    }

    public NativeShare SetSubject(string subject)
    {
        _subject = subject ?? string.Empty;
        return this;
    }

    public NativeShare SetText(string text)
    {
        _text = text ?? string.Empty;
        return this;
    }

    public NativeShare SetTitle(string title)
    {
        _title = title ?? string.Empty;
        return this;
    }

    public NativeShare SetTarget(string androidPackageName, string androidClassName = null)
    {
        _targetPackage = androidPackageName;
        _targetClass = androidClassName;
        return this;
    }

    public static bool TargetExists(string androidPackageName)
    {
        return false;
    }

    public void Share()
    {
        Debug.Log("[NativeShare] Share " + string.Format("files: [{0}], subject: \"{1}\", text: \"{2}\", title: \"{3}\", target: {4}",
            string.Join(", ", _files), _subject, _text, _title,
            _targetPackage != null ? _targetPackage + (_targetClass != null ? "/" + _targetClass : string.Empty) : "share sheet"));
    }
}
