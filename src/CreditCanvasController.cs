/*
 * Resumes the game through GameController, then hides this credits canvas.
 */
using UnityEngine;

public class CreditCanvasController : MonoBehaviour
{


    public void closeCreditsCanvas()
    {
        GameController.instance.resumeGame(false);
        this.gameObject.SetActive(false);
    }
}
