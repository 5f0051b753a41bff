/*
 * Exposes the game scene's panels through current, which the instance that awoke most recently
 * sets.
 */
using UnityEngine;

/// <summary>
/// The game scene's panels.
/// </summary>
public class GameUI : MonoBehaviour
{
    public static GameUI current { get; private set; }

    public UILoseLifePanel LosLifePanel;
    public UIPausePanel PausePanel;
    public UISocialPanel SocialPanel;
    public UISammaryPanel SummaryPanel;

    void Awake()
    {
        current = this;
    }
}
