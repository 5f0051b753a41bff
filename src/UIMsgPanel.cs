/*
 * Message panel singleton that sets its title and body through a Localize term when the label has
 * one, otherwise as raw text. It runs an optional callback once hiding completes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIMsgPanel : UIBasePanel
{
    public Text _msgText;
    public Text _tileText;
        
    private string _tile;
    private string _msg;
    private Action _callback;
        
    protected override void Awake()
    {
        base.Awake();
        inst = this;
    }

    public void Set(string tile, string msg, Action callback = null)
    {
        _tile = tile;
        _msg = msg;
        _callback = callback;

        SetLocalizeTerm(_tileText, _tile);
        SetLocalizeTerm(_msgText, _msg);
    }

    public static UIMsgPanel inst { get; private set; }

    public void ShowMsg(string tile, string msg, Action callback)
    {
        Show();
        Set(tile, msg, callback);
    }

    /// <summary>
    /// The callback is not cleared, so another hide without a new Set runs it again.
    /// </summary>
    protected override void OnHideComplete()
    {
        base.OnHideComplete();
        if(_callback != null)
            _callback();
    }

    /// <summary>
    /// A null label is skipped.
    /// </summary>
    public static void SetLocalizeTerm(Text text, string localizeTerm)
    {
        if(text)
        {
            var localize = text.GetComponent<I2.Loc.Localize>();
            if(localize)
                localize.Term = localizeTerm;
            else
                text.text = localizeTerm;
        }
    }
}
