// Stand-in for the game's server: no server can be had here. The connection check answers from
// the offline setting; each feedback or support mail is written to a file in the outbox folder
// under Application.persistentDataPath. Offline, nothing answers a mail.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class SweetHouseServer : MonoBehaviour
{
    public static SweetHouseServer inst { get; private set; }

    public bool offline;

    public bool isOnline { get; private set; }

    void Awake()
    {
        inst = this;
    }

    public IEnumerator CheckConnect()
    {
        yield return null;
        isOnline = !offline;
    }

    // No level update is published here.
    public IEnumerator LoadUpdate()
    {
        yield break;
    }

    public IEnumerator Init()
    {
        yield break;
    }

    public void SendFeedbackMail(string title, string body, Action<string> onSuccess, Action onFail)
    {
        if (!offline) StartCoroutine(Mail("feedback", title, body, onSuccess));
    }

    public void SendSupportMail(string title, string body, Action<string> onSuccess, Action onFail)
    {
        if (!offline) StartCoroutine(Mail("support", title, body, onSuccess));
    }

    // The answer comes a frame after the send, as a server's would.
    IEnumerator Mail(string kind, string title, string body, Action<string> onSuccess)
    {
        yield return null;
        var dir = Path.Combine(Application.persistentDataPath, "outbox");
        Directory.CreateDirectory(dir);
        var file = Path.Combine(dir, kind + "_" + DateTime.Now.Ticks + ".txt");
        File.WriteAllText(file, title + "\n" + body);
        onSuccess(file);
    }
}
