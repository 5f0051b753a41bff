// Stand-in for the sign-in and friends service: no sign-in server can be had here.
using System;
using System.Collections;
using UnityEngine;

public class SocialManager : MonoBehaviour
{
    public static SocialManager inst { get; private set; }

    public class SocialUserData
    {
        public string name;
        public Sprite photo;
        public int level;
    }

    public bool IsLoggedIn { get; private set; }

    public event Action OnLogin;
    public event Action OnLogout;

    void Awake()
    {
        inst = this;
    }

    public IEnumerator Init()
    {
        yield break;
    }

    public void Login()
    {
        IsLoggedIn = true;
        if (OnLogin != null) OnLogin();
    }

    public void Logout()
    {
        IsLoggedIn = false;
        if (OnLogout != null) OnLogout();
    }

    public SocialUserData GetPlayerData(int level)
    {
        return null;
    }
}
