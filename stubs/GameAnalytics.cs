// Stand-in for the analytics service: each event is logged, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GameAnalytics : MonoBehaviour
{
    public static GameAnalytics inst { get; private set; }

    public static List<string> log = new List<string>();

    void Awake()
    {
        inst = this;
    }

    static void Send(string evt)
    {
        log.Add(evt);
        Debug.Log("analytics: " + evt);
    }

    public static void SendBuyLifes(int level, int count, int price, bool isVideo)
    {
        Send(string.Format("buy_lifes level={0} count={1} price={2} video={3}", level, count, price, isVideo));
    }

    public static void SendQuitLevel(int level, int tryCount, int steps, int buySteps)
    {
        Send(string.Format("quit_level level={0} try={1} steps={2} buy_steps={3}", level, tryCount, steps, buySteps));
    }

    public static void SendTakePrize(string prize)
    {
        Send("take_prize " + prize);
    }

    public static void SendUseRoulette(int level, int cost)
    {
        Send(string.Format("use_roulette level={0} cost={1}", level, cost));
    }
}
