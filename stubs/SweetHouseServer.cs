// Stand-in for the game's server: connection check, level update, feedback and support mail,
// done locally.
using System;
using System.Collections;
using UnityEngine;

public class SweetHouseServer : MonoBehaviour
{
    public static SweetHouseServer inst { get; private set; }

    public bool isOnline { get; private set; }

    void Awake()
    {
        inst = this;
    }

    public IEnumerator CheckConnect()
    {
        yield break;
    }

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
    }

    public void SendSupportMail(string title, string body, Action<string> onSuccess, Action onFail)
    {
    }
}
