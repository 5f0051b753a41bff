using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds by name unless sfx is muted; the music follows musicMute.
/// </summary>
public class Sounds : MonoBehaviour
{
    public static Sounds inst { get; private set; }

    public AudioSource sfx;
    public AudioSource music;
    public List<AudioClip> clips = new List<AudioClip>();

    void Awake()
    {
        inst = this;
    }

    void Start()
    {
        music.loop = true;
        music.Play();
    }

    void Update()
    {
        music.mute = GameSave.inst.musicMute;
    }

    public void Play(string name)
    {
        var clip = clips.Find(c => c && c.name == name);
        if (!GameSave.inst.sfxMute && clip) sfx.PlayOneShot(clip);
    }

    public void TakePrize()
    {
        Play("take_prize");
    }
}
