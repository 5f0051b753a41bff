// Stand-in for the sign-in and friends service: no such service can be had here. The player
// signs in as the machine's user; friends come from the local file friends.csv under
// Application.persistentDataPath, one "name;level" a line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SocialManager : MonoBehaviour
{
    public static SocialManager inst { get; private set; }

    public class SocialUserData
    {
        public Sprite photo;
        public int level;
    }

    public bool IsLoggedIn { get; private set; }

    public event Action OnLogin;
    public event Action OnLogout;

    List<SocialUserData> _friends = new List<SocialUserData>();

    void Awake()
    {
        inst = this;
    }

    public IEnumerator Init()
    {
        var path = Path.Combine(Application.persistentDataPath, "friends.csv");
        _friends.Clear();
        if (File.Exists(path))
        {
            foreach (var cells in Array.ConvertAll(File.ReadAllLines(path), l => l.Split(';')))
                _friends.Add(new SocialUserData { photo = new Sprite(cells[0]), level = int.Parse(cells[1]) });
        }
        yield break;
    }

    public void Login()
    {
        IsLoggedIn = true;
        UsersController.SetUser(Environment.UserName);
        if (OnLogin != null) OnLogin();
    }

    public void Logout()
    {
        IsLoggedIn = false;
        UsersController.SetUser(string.Empty);
        if (OnLogout != null) OnLogout();
    }

    // The friend who stands at that map level, while signed in.
    public SocialUserData GetPlayerData(int level)
    {
        return IsLoggedIn ? _friends.Find(f => f.level == level) : null;
    }
}
