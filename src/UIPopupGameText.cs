/*
 * Shows a brief floating text during the match-3 game: a "Reshuffle" term when the field is mixed,
 * and at the end of each cascade a message picked by how many jewels matched. MatchJewelEvent
 * counts matches, and PreCompleteAllActionEvent chooses a text and then zeroes the count. The
 * end-game and resume events switch cascade texts off and on. A cascade text also blocks further
 * cascade texts for timeLock seconds.
 */
using UnityEngine;
using System.Collections.Generic;

using Match3;
using UnityEngine.UI;
using System;


public class UIPopupGameText : MonoBehaviour
{
    public GameObject textObj;

    bool _isLock;

    [Serializable]
    class TextData
    {
        public int count;
        public string text = string.Empty;
    }


    /// <summary>
    /// Scanned from the last entry back, so with counts in ascending order the highest threshold
    /// reached wins.
    /// </summary>
    [SerializeField] List<TextData> matchTexts = new List<TextData>();
    int matchCount;

    public float timeLock = 5;

    void Awake()
    {
        textObj.gameObject.SetActive(false);
    }
    void Start()
    {
        var match3 = FindObjectOfType<Match3Logic>();
        match3.PreMixFieldEvent += OnMixFieldHandler;
        match3.PreEndGameEvent += Deactive;
        match3.ResumeGameEvent += Active;
        match3.PreCompleteAllActionEvent.AddListener(OnCompleteAllAction, order: 0);
        match3.MatchJewelEvent += OnReleaseCellHandle;

        Active();
    }

    bool _isActiveGame = true;

    void Active()
    {
        _isActiveGame = true;
    }

    void Deactive()
    {
        _isActiveGame = false;
    }

    void OnDestroy()
    {
        Deactive();
    }

    void OnMixFieldHandler()
    {
        ShowText("Reshuffle");
    }

    public void ShowText(string text)
    {
        // A text already on screen is not replaced; the new request is dropped.
        if (textObj.gameObject.activeSelf == true) return;
        textObj.gameObject.SetActive(false);
        textObj.gameObject.SetActive(true);
        var label = textObj.GetComponentInChildren<Text>();
        // A localized label gets the string as a term key, and a plain label shows it as is.
        var localize = label ? label.GetComponent<I2.Loc.Localize>() : null;
        if (localize)
        {
            localize.Term = text;
        }
        else if (label)
        {
            label.text = text;
        }
        var delay = 1.5f;

        var anim = textObj.GetComponent<Animator>();

        if(anim)
        {
            // Evaluating the animator once right after activation makes it report the state just
            // entered, so that clip's length becomes the display time instead of the 1.5 s
            // fallback.
            anim.Update(0);
            delay = anim.GetCurrentAnimatorStateInfo(0).length;
        }
        
        ProcessDelay.Cell(OnCompleteAnimation, delay);
    }

    void OnCompleteAnimation()
    {
        this.textObj.gameObject.SetActive(false);
    }

    void OnCompleteAllAction()
    {
        if (_isActiveGame == true && _isLock == false)
        {
            // Example: counts 3, 5, 8 and matchCount 6 skip 8, match 5 and show that entry's text.
            for (int i = matchTexts.Count - 1; i >= 0; i--)
            {
                var data = this.matchTexts[i];
                if (matchCount >= data.count)
                {
                    ShowText(data.text);
                    _isLock = true;
                    ProcessDelay.Cell(ResetLock, this.timeLock);
                    break;
                }
            }
        }

        // Reset at every cascade end, even when inactive or locked, so counts never carry over.
        matchCount = 0;
    }

    void OnReleaseCellHandle(int itr)
    {
        matchCount++;
    }

    void ResetLock()
    {
        _isLock = false;
    }
}
