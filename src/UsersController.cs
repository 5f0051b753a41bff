/*
 * The name starts empty; every SetUser call stores it and raises OnChangeUserEvent for any
 * subscribers, even when unchanged.
 */
using System;

/// <summary>
/// The signed-in player's name.
/// </summary>
public static class UsersController
{
    public static string currentUserName = string.Empty;

    public static event Action<string> OnChangeUserEvent;

    public static void SetUser(string userName)
    {
        currentUserName = userName;
        if (OnChangeUserEvent != null) OnChangeUserEvent(userName);
    }
}
