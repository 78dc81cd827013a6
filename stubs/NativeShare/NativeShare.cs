// Stand-in for NativeShare (the native share-sheet plug-in): collects the files, subject and text; there is no share
// sheet on this platform, so Share checks the files and writes to the log what would have been shared, and the game loses
// and gets back the focus (OnApplicationFocus false, then true) as when a phone's share sheet opens and closes.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class NativeShare
{
    private readonly List<string> m_Files = new List<string>();
    private string m_Subject = string.Empty;
    private string m_Text = string.Empty;

    public NativeShare AddFile(string filePath)
    {
        if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
        {
            m_Files.Add(filePath);
        }
        else
        {
            Debug.LogWarning("NativeShare: file does not exist: " + filePath);
        }
        return this;
    }

    public NativeShare SetSubject(string subject)
    {
        m_Subject = subject ?? string.Empty;
        return this;
    }

    public NativeShare SetText(string text)
    {
        m_Text = text ?? string.Empty;
        return this;
    }

    public void Share()
    {
        if (m_Files.Count == 0 && m_Subject.Length == 0 && m_Text.Length == 0)
        {
            Debug.LogWarning("NativeShare: nothing to share");
            return;
        }
        Debug.Log("NativeShare: no share sheet on this platform; would share \"" + m_Subject + "\" \"" + m_Text + "\" with " + string.Join(", ", m_Files));
        EngineHost.SetFocus(false);
        EngineHost.SetFocus(true);
    }
}
