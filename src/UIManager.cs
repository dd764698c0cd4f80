/*
 * Exposes the HUD controller, room-clear canvas and button rects through the instance that Awake
 * sets.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public static UIManager instance;
    public Canvas roomClearCanvas;
    public RectTransform[] buttons;
    public HudCanvasController hudCanvasController;

    void Awake()
    {
        instance = this;
    }
}
