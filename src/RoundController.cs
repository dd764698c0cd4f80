/*
 * Keeps one shared instance, set in Awake, that tracks whether a round is ongoing. Beginning a
 * round turns on camera tracking, and ending one saves through SaveLoadManager.
 */
using UnityEngine;

public class RoundController : MonoBehaviour
{
    public static RoundController instance;
    public Theme theme;

    [HideInInspector] public bool roundOngoing;
    private int comboCounter;

    void Awake()
    {
        instance = this;
    }

    public void beginRound()
    {
        roundOngoing = true;
        CameraController.instance.track = true;
    }

    public void endRound()
    {
        roundOngoing = false;
        SaveLoadManager.save();
    }

    public void resetComboCounter()
    {
        comboCounter = 0;
    }
}
