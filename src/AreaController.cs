/*
 * Tracks one generated area: once its door is breakable and the player walks through it, the door
 * breaks, LevelGenController.generate builds the next area, and this area fades out and is
 * destroyed. Start derives the door's span and a crossing line from collider sizes, and
 * FixedUpdate tests them each physics step. enemyDead unlocks the door when the enemy count
 * reaches zero.
 */
using UnityEngine;
using System.Collections;

public class AreaController : MonoBehaviour {
    public static AreaController currArea;

    public GameObject transition, door;
    [Space]
    public Vector2 exitDir;
    [Space]
    public SpriteRenderer nextAreaFade;
    public SpriteRenderer prevAreaFade;
    public GameObject nextAreaBlack;
    public GameObject prevAreaBlack;
    [Space]
    public GameObject exitBlock;
    public Transform nextGenPoint;

    [HideInInspector]
    public int enemyCount;
    private Transform player;
    private BoxCollider2D doorCol;
    private DoorController doorController;
    private bool exited = false;
    /// <summary>
    /// Door span across the exit axis and the crossing line along it. Example: exitDir (0,1) gives
    /// min=(doorLeft,0), max=(doorRight,0) and line=(0, doorBottom - playerHeight/2).
    /// </summary>
    private Vector2 min, max, line;

    void Start() {
        player = PlayerController.instance.transform;
        doorCol = door.GetComponent<BoxCollider2D>();
        doorController = door.GetComponent<DoorController>();

        Vector2 doorColSize = doorCol.bounds.size;
        Vector2 playerSize = player.GetComponent<BoxCollider2D>().bounds.size;
        min = isolateExitDirInv((Vector2)door.transform.position - doorColSize/2f);
        max = isolateExitDirInv((Vector2)door.transform.position + doorColSize/2f);
        line = isolateExitDir((Vector2)door.transform.position + new Vector2(
            (doorColSize.x/2f + playerSize.x/2f) * -exitDir.x,
            (doorColSize.y/2f + playerSize.y/2f) * -exitDir.y));
    }

    void FixedUpdate() {
        if (!exited && doorController.doorBreakable && isWithinRange() && isPassedLine()) {
            exitArea();
        }
    }

    private Vector2 isolateExitDir(Vector2 vector) {
        return new Vector2(
            vector.x * Mathf.Abs(exitDir.x),
            vector.y * Mathf.Abs(exitDir.y));
    }

    private Vector2 isolateExitDirInv(Vector2 vector) {
        return new Vector2(
            vector.x * Mathf.Abs(exitDir.y),
            vector.y * Mathf.Abs(exitDir.x));
    }

    /// <summary>
    /// True when the player lies strictly between min and max; the zeroed axis has sign 0, so the
    /// OR picks the live one.
    /// </summary>
    private bool isWithinRange() {
        Vector2 v1 = isolateExitDirInv((Vector2)player.position - min);

        bool result1 = (System.Math.Sign(v1.x) == 1 || System.Math.Sign(v1.y) == 1);

        Vector2 v2 = isolateExitDirInv(-(Vector2)player.position + max);

        bool result2 = (System.Math.Sign(v2.x) == 1 || System.Math.Sign(v2.y) == 1);

        return (result1 && result2);
    }

    /// <summary>
    /// For exitDir up, v.y = line.y - player.y; while that is positive its sign equals exitDir.y
    /// and the player has not yet crossed. Requires an axis-aligned unit exitDir, because int signs
    /// are compared with its components.
    /// </summary>
    private bool isPassedLine() {
        Vector2 v = isolateExitDir(line - (Vector2)player.position);
        return !(System.Math.Sign(v.x) == exitDir.x && System.Math.Sign(v.y) == exitDir.y);
    }

    private void exitArea() {
        exited = true;
        StartCoroutine(doorController.doorBreak(exitDir));
        exitBlock.SetActive(true);
        LevelGenController.instance.generate();
        // generate() has already made currArea the new area, so this reparenting keeps the
        // transition alive past Destroy. It also keeps the transition out of fadeOut's sprite
        // list, which is gathered before that coroutine's first yield.
        transition.transform.parent = currArea.transform;
        StartCoroutine(fadeOut());
    }

    IEnumerator fadeOut() {
        nextAreaBlack.SetActive(false);

        //fade all the others
        SpriteRenderer[] toBeFadedOut = this.gameObject.GetComponentsInChildren<SpriteRenderer>();
        // E.g. fadeTime 0.5 and fadeFrequency 20 give 0.1 per step, ten steps 0.05 s apart.
        // Mathf.Max makes alpha reach exactly 0, which ends the loop.
        float fadeRate = 1 / (GameController.instance.fadeTime * GameController.instance.fadeFrequency);
        float alpha = 1;
        while (true) {
            alpha = Mathf.Max(0, alpha - fadeRate);
            foreach (SpriteRenderer obj in toBeFadedOut) {
                obj.color = new Color (obj.color.r, obj.color.g, obj.color.b, alpha);
            }
            nextAreaFade.color = new Color(nextAreaFade.color.r, nextAreaFade.color.g, nextAreaFade.color.b, alpha);
            prevAreaFade.color = new Color(prevAreaFade.color.r, prevAreaFade.color.g, prevAreaFade.color.b, 1-alpha);
            if (alpha == 0) {
                // Destroy is deferred to the end of the frame, so the line after the loop still
                // runs.
                Destroy(this.gameObject);
                break;
            }
            yield return new WaitForSeconds(1 / GameController.instance.fadeFrequency);
        }
        prevAreaBlack.SetActive(true);
    }

    public void enemyDead() {
        enemyCount--;
        if (enemyCount == 0) {
            doorController.enableDoorBreak();
            UIManager.instance.roomClearCanvas.gameObject.SetActive(true);
        }
    }
}
