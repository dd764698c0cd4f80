/*
 * Keeps at most one arrow sprite, drawn from this object's position toward a target, stretched to
 * the distance and rotated to face it; the static instance set in Awake gives other code access.
 */
using UnityEngine;

public class ArrowController : MonoBehaviour {
    public static ArrowController instance;
    public GameObject arrow;

    [HideInInspector]
    public GameObject currArrow;

    void Awake() {
        instance = this;
    }

    public void clearArrows() {
        if (currArrow != null) {
            Destroy(currArrow);
        }
    }

    public void drawArrow(Vector2 targetPos) {
        clearArrows();
        //Instantiate arrow and scale
        float distance = (targetPos - (Vector2)this.transform.position).magnitude;
        currArrow = Instantiate(arrow, this.transform.position, Quaternion.identity);
        SpriteRenderer sr = currArrow.GetComponent<SpriteRenderer>();
        // Example: a target offset of (3,3) gives a width of about 4.24 and, below, an angle of 45
        // degrees.
        sr.size = new Vector2(distance, sr.size.y);

        //Set pivot and rotation
        Vector2 lookDir = targetPos - (Vector2)this.transform.position;
        float angle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg;
        currArrow.transform.eulerAngles = new Vector3(0f, 0f, angle);
    }
}
