// Stand-in for the rewarded-video ad service: no ad network can be had here. Like a network that
// has loaded one, it has a video ready (videosReady); a video shown ends after videoLength seconds
// of game time and then gives its reward.
using System;

public class ADManager
{
    public static ADManager inst = new ADManager();

    public int videosReady = 1;
    public float videoLength = 30;

    public bool HasRewardedVideo()
    {
        return videosReady > 0;
    }

    public void ShowRewardedVideo(Action onComplete)
    {
        if (!HasRewardedVideo()) return;
        videosReady--;
        ProcessDelay.Cell(onComplete, videoLength);
    }
}
