/*
 * Breaks an exit door. enableDoorBreak sets the flag that AreaController polls, and AreaController
 * then runs doorBreak, which disables the collider, cracks the sprites for upward exits and plays
 * the sound. After crackDur it hides the door, throws splinter physics objects out of a rectangle,
 * and destroys the door once the sound ends.
 */
using UnityEngine;
using System.Collections;

public class DoorController : MonoBehaviour {
    public SpriteRenderer leftDoorSpriteRenderer, rightDoorSpriteRenderer;
    [Space]
    public float crackDur;
    public GameObject[] splinters;
    public int minSplinterPieces;
    public int maxSplinterPieces;
    public BoxCollider2D splinterShootOutArea;
    public float minSplinterShootOutSpeed;
    public float maxSplinterShootOutSpeed;
    public float splinterShootOutSpreadAngle;
    [Space]
    public bool doorBreakable;

    private BoxCollider2D col;
    private AudioSource audioSource;
    private Sprite doorCracked;
    /// <summary>
    /// Rectangle of splinterShootOutArea's bounds size, centred on its transform position, computed
    /// once in Start.
    /// </summary>
    private float minXSplinterShootOutArea, maxXSplinterShootOutArea, minYSplinterShootOutArea, maxYSplinterShootOutArea;

    // Start is called before the first frame update
    void Start() {
        col = GetComponent<BoxCollider2D>();
        audioSource = GetComponent<AudioSource>();
        audioSource.mute = !GameController.instance.playSfx;
        doorCracked = SpriteSwapper.spriteSwapDict["Door_Front_Crack"];
        Vector2 area = splinterShootOutArea.bounds.size;
        Vector2 areaPosition = splinterShootOutArea.transform.position;
        minXSplinterShootOutArea = areaPosition.x - area.x/2;
        maxXSplinterShootOutArea = areaPosition.x + area.x/2;
        minYSplinterShootOutArea = areaPosition.y - area.y/2;
        maxYSplinterShootOutArea = areaPosition.y + area.y/2;
    }

    void spawnSplinters(Vector2 exitDir) {
        // Integer Random.Range excludes the max, so counts run from min to max-1.
        int splinterPieces = Random.Range(minSplinterPieces, maxSplinterPieces);
        for (int i=0; i<splinterPieces; i++) {
            GameObject splinter = splinters[Random.Range(0, splinters.Length)];
            GameObject inst = Instantiate(splinter, determineSplinterPos(splinter), Quaternion.identity);
            Rigidbody2D rb2d = inst.GetComponent<Rigidbody2D>();
            rb2d.velocity = determineSplinterVel(exitDir);
            // By this point doorBreak has already waited crackDur after AreaController called
            // generate(), so currArea is the next area and the splinters outlive the fading one.
            inst.transform.parent = AreaController.currArea.transform;
        }
    }

    private Vector2 determineSplinterPos(GameObject splinterPrefab) {
        BoxCollider2D splinterCol = splinterPrefab.GetComponent<BoxCollider2D>();
        Vector2 splinterSize = splinterCol.bounds.size;
        float x = Random.Range(minXSplinterShootOutArea, maxXSplinterShootOutArea);
        float y = Random.Range(minYSplinterShootOutArea, maxYSplinterShootOutArea);
        // The clamp keeps the splinter, sized by its prefab's collider, inside the rectangle: its
        // centre stays at least half its width or height from each edge.
        x = Mathf.Clamp(x, minXSplinterShootOutArea + splinterSize.x/2, maxXSplinterShootOutArea - splinterSize.x/2);
        y = Mathf.Clamp(y, minYSplinterShootOutArea + splinterSize.y/2, maxYSplinterShootOutArea - splinterSize.y/2);
        return new Vector2(x, y);
    }

    /// <summary>
    /// Up exits measure the random angle from vertical: a spread of 30 and an angle of 10 give 80
    /// degrees, a direction of about (0.17, 0.98). Side exits measure it from horizontal and force
    /// x positive for right and negative otherwise, so y spreads up or down.
    /// </summary>
    private Vector2 determineSplinterVel(Vector2 exitDir) {
        Vector2 unit;
        float angle = Random.Range(-splinterShootOutSpreadAngle, splinterShootOutSpreadAngle);
        if (exitDir == Vector2.up) {
            float x = Mathf.Cos((90-angle) * Mathf.Deg2Rad);
            float y = Mathf.Sin((90-angle) * Mathf.Deg2Rad);
            unit = new Vector2(x, y);
        } else {
            float x = Mathf.Cos(angle * Mathf.Deg2Rad);
            float y = Mathf.Sin(angle * Mathf.Deg2Rad);
            if (exitDir == Vector2.right) {
                x = Mathf.Abs(x);
            } else {
                x = Mathf.Abs(x) * -1;
            }
            unit = new Vector2(x, y);
        }
        float speed = Random.Range(minSplinterShootOutSpeed, maxSplinterShootOutSpeed);
        return speed * unit;
    }

    public void enableDoorBreak() {
        this.gameObject.layer = (int)Layer.Default;
        doorBreakable = true;
    }

    public IEnumerator doorBreak(Vector2 exitDir) {
        col.enabled = false;
        if (exitDir == Vector2.up) {
            leftDoorSpriteRenderer.sprite = doorCracked;
            rightDoorSpriteRenderer.sprite = doorCracked;
        }
        audioSource.Play();
        yield return new WaitForSeconds(crackDur);
        leftDoorSpriteRenderer.enabled = false;
        rightDoorSpriteRenderer.enabled = false;
        spawnSplinters(exitDir);
        while (audioSource.isPlaying) yield return null;
        Destroy(this.gameObject);
    }
}
