using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the settings and progress that persist between rounds, loaded from the save file on
/// Awake.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController instance;
    public float fadeTime;
    public float fadeFrequency;
    public float roundErrThres;
    public Sprite[] hats;

    [HideInInspector] public bool pause;
    [HideInInspector] public int highscore;
    [HideInInspector] public bool playSfx;
    [HideInInspector] public bool playMusic;
    [HideInInspector] public int numOfCoins;
    [HideInInspector] public string hatEquipped;
    [HideInInspector] public List<string> hatOwned;

    void Awake()
    {
        instance = this;
        SaveLoadManager.load();
    }

    public void resumeGame(bool save)
    {
        pause = false;
        Time.timeScale = 1;

        if (save)
        {
            SaveLoadManager.save();
        }
    }
}
