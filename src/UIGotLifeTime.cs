/*
 * Each frame writes one of three things to this object's Text: the time left on unlimited lives,
 * the time until the next life, or the localized "full" text. Both countdowns are formatted by
 * msToTime.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIGotLifeTime : MonoBehaviour
{
    Text target;

	// Use this for initialization
	void Start ()
    {
        target = GetComponent<Text>();

	}
	
	// Update is called once per frame
	void LateUpdate ()
    {
        if (GameSave.inst.IsUnlimitLife())
        {
            TimeSpan timeLeft = GameSave.inst.unlimTimeLife - GameController.timeNow;
            target.text = msToTime((int)timeLeft.TotalMilliseconds);
        }
        else if (GameSave.inst.timeNextLife > 0)
        {
            // The difference from GameSave.GetRealTime is passed straight to msToTime, so both
            // values are handled as milliseconds.
            int msLeft = (int)(GameSave.inst.timeNextLife - GameSave.GetRealTime());
            target.text = msToTime(msLeft);
        }
        else
        {
            target.text = Localization.GetText("full");
        }
	}

    public static string msToTime(int duration)
    {
        // 125000 ms gives 2 minutes and 5 seconds, shown as "02:05"; hours wrap at 24.
        int sec = (duration / 1000) % 60;
        int min = (duration / (1000*60)) % 60;
        int hours = (duration / (1000 * 60 * 60)) % 24;

        if (hours > 0)
        {
            // Hours carry no padding, so 1 h 2 min 3 s shows as "1:02:03".
            return string.Format("{0}:{1:d2}:{2:d2}", hours, min, sec);
        }
        else
        {
            return string.Format("{0:d2}:{1:d2}", min, sec);
        }
    }
}
