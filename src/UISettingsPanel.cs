/*
 * Settings panel that copies GameSave audio and fullscreen flags into toggles on show and writes
 * toggle changes back. The mute flags are inverted, so a checked toggle means sound on. It also
 * forwards reset, language and login/logout buttons, and a debug handler that jumps to a level.
 */
using UnityEngine;
using UnityEngine.UI;


public class UISettingsPanel : UIBasePanel
{
    public Toggle musicToggle;
    public Toggle sfxToggle;
    public Toggle fullscreenToggle;

    protected override void OnShow()
    {
        base.OnShow();
        musicToggle.isOn = !GameSave.inst.musicMute;
        sfxToggle.isOn = !GameSave.inst.sfxMute;

        // The fullscreen toggle is optional and is skipped when unassigned.
        if (fullscreenToggle)
            fullscreenToggle.isOn = GameSave.inst.fullScreen;
    }

    public void ToggleMusic(bool value)
    {
        GameSave.inst.musicMute = !value;
    }

    public void ToggleSfx(bool value)
    {
        GameSave.inst.sfxMute = !value;
    }

    public void ToggleFullscreen(bool value)
    {
        GameSave.inst.fullScreen = value;
    }

    public static void sToggleFullscreen(bool value)
    {
        // Does nothing when the requested mode already matches.
        if (Screen.fullScreen == value) return;
        var fr = Screen.currentResolution;
        // When leaving fullscreen, scans resolutions from last to first for one smaller in both
        // dimensions with exactly equal aspect: from 1920x1080 it could pick 1600x900. If none
        // matches, the current resolution is kept.
        if (!value)
        {
            var fa = (float)fr.width / fr.height;
            var res = Screen.resolutions;
            for (var i = res.Length - 1; i >= 0; i--)
            {
                Resolution r = res[i];
                if (r.width >= fr.width || r.height >= fr.height) continue;
                var ra = (float)r.width / r.height;
                if (fa != ra) continue;
                fr = r;
                break;
            }
        }

        Screen.SetResolution(fr.width, fr.height, value);
    }

    public void ResetSave()
    {
        // The mobile full-version flag is cleared along with the save, then the map is reloaded.
        UnlockMobile.mobileIsFullVersion = false;
        GameSave.inst.ResetSave();
        GameController.GotoMap();
    }
    public void ChangeLanguage()
    {
        GameController.ChangeLanguage();
    }

    public void OnClickLogin()
    {
        SocialManager.inst.Login();
    }

    public void OnClickLogout()
    {
        SocialManager.inst.Logout();
    }

    public void Editor_OnEndEditCurrLevel(string text)
    {
        // int.Parse throws on non-numeric input; the jump also grants 99999 premium currency and
        // resets MapUI statics before reloading the map.
        GameSave.inst.Debug_SetCurrLevel(int.Parse(text));
        GameSave.inst.AddPrem(99999);
        MapUI.ResetStatic();

        GameController.GotoMap();
    }
}
