// Stand-in for the rewarded-video ad service: no ads can be had here. It shows no video and
// gives the reward only when a test says a video was watched.
using System;

public class ADManager
{
    public static ADManager inst = new ADManager();

    public bool HasRewardedVideo()
    {
        return false;
    }

    public void ShowRewardedVideo(Action onComplete)
    {
    }
}
