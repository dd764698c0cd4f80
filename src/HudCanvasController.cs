/*
 * Shows PlayerController.instance's health in the HUD text on each updateHealthText call.
 */
using UnityEngine;
using UnityEngine.UI;

public class HudCanvasController : MonoBehaviour
{
    public Text healthText;

    public void updateHealthText()
    {
        healthText.text = PlayerController.instance.health.ToString();
    }
}
