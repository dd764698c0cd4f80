using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpriteSwapper : MonoBehaviour
{
    public static Dictionary<string, Sprite> spriteSwapDict = new Dictionary<string, Sprite>();

    public GameObject blank;
    public bool disableFadeIn;
    private SpriteRenderer fade;

    void Start()
    {
        // Each object's tag is the key into the shared dictionary; a tag with no entry throws
        // KeyNotFoundException.
        gameObject.GetComponent<SpriteRenderer>().sprite = spriteSwapDict[tag];

        if (!disableFadeIn)
        {
            // Should be enabled in all cases except blood phase 2 in-between turn half-of-breath.
            // Because it should only be the phase 1 breath sprite in between the first half of breath, which means no phase 2 sprites are involved at all in the game.
            fade = Instantiate(blank, transform.position, transform.rotation).GetComponent<SpriteRenderer>();
            fade.sprite = spriteSwapDict[tag];
            fade.color = Color.black;
            StartCoroutine(fadeIn());
        }
    }

    IEnumerator fadeIn()
    {
        // Alpha falls in fadeTime times fadeFrequency equal steps, e.g. fadeTime 0.5 and
        // fadeFrequency 20 give 10 steps of 0.1, one every 0.05 seconds.
        float fadeRate = 1 / (GameController.instance.fadeTime * GameController.instance.fadeFrequency);
        float alpha = 1;

        while (true)
        {
            fade.color = new Color(fade.color.r, fade.color.g, fade.color.b, alpha);

            // Mathf.Max clamps alpha to exactly 0, which this equality relies on to end the loop
            // and destroy the overlay.
            if (alpha == 0)
            {
                Destroy(fade.gameObject);
                break;
            }

            yield return new WaitForSeconds(1f / GameController.instance.fadeFrequency);
            alpha = Mathf.Max(0, alpha - fadeRate);
        }
    }
}
