using UnityEngine;

/// <summary>
/// Plays the game's sounds and music by name.
/// </summary>
public class Sounds : MonoBehaviour
{
    public static Sounds inst { get; private set; }

    void Awake()
    {
        inst = this;
    }

    public void Play(string name)
    {
    }

    public void TakePrize()
    {
        Play("take_prize");
    }
}
