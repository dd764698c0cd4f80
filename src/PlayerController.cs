using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    public static PlayerController instance;
    public int health;
    public float invulDuration;
    public float invulFlashInterval;
    public Color invulColor;

    [Space]

    // Charge move stuff within range of 2.
    public float chargeSpeed;

    [Range(0f, 1f)]
    public float fracOfChargeAttacking;
    public float maxChargeDist;
    public float chargeThreshold;

    [Space]

    // Flinch stuff within range of 2.
    public float flinchSpeed;
    public float flincDuration;

    [Space]

    public AudioClip hitAudio;
    public AudioClip attackAudio;
    public GameObject impactWave;

    [Space]

    // Player's child that contains the character (as a child element) inside the hitbox (which is the parent).
    public Transform playerCharTransform;
    public SpriteRenderer playerHatSpriteRenderer;

    private BoxCollider2D boxCol;
    private Rigidbody2D rb2d;
    private Animator anim;
    private AudioSource hitAudioSource;
    private AudioSource attackAudioSource;
    private SpriteRenderer playerSpriteRenderer;

    private bool ignoreControls;
    private bool dead;
    private bool charging;
    private Vector2 targetPos;
    private Vector2 targetDir;
    [HideInInspector] public bool attacking;
    private bool invulnerable;
    private bool flinching;

    // The width and height of the player's hitbox.
    private float colWidth;
    private float colHeight;

    // Two bools to store whether a horizonal wall or a vertical wall is in the player's path.
    // This pre-calculated value is used to process the blocking correctly in the character movement's Coroutine Ienumerator Move.
    private bool hWallInPath;
    private bool vWallInPath;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        boxCol = GetComponent<BoxCollider2D>();
        rb2d = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();

        hitAudioSource = gameObject.AddComponent<AudioSource>();
        hitAudioSource.mute = !GameController.instance.playSfx;
        hitAudioSource.clip = hitAudio;

        attackAudioSource = gameObject.AddComponent<AudioSource>();
        attackAudioSource.mute = !GameController.instance.playSfx;
        attackAudioSource.clip = attackAudio;

        playerSpriteRenderer = playerCharTransform.GetComponent<SpriteRenderer>();
        playerHatSpriteRenderer.sprite = Array.Find(GameController.instance.hats, hat => hat.name == GameController.instance.hatEquipped);

        // Cash the width and height for use in wallCorrection and moveSetup method every time they're called.
        colWidth = boxCol.bounds.size.x;
        colHeight = boxCol.bounds.size.y;
    }

    void Update()
    {
        if (!dead && !flinching)
        {
            PCManageInput();
        }
    }

    private void PCManageInput()
    {
        // Conditionals to control the player's input depending on the context using bools to check it.
        // A few are when the player is already charging into an attack (two in a row), when the player is flinching, and when the game is paused.
        if (!charging && !flinching && !GameController.instance.pause)
        {
            if (!ignoreControls)
            {
                // A press that starts on an active UI button is ignored until release, so tapping
                // a button does not also aim a dash.
                if (Input.GetButtonDown("Fire1") && isTouchingButton(Input.mousePosition))
                {
                    ignoreControls = true;
                    return;
                }

                // Detect whether a mouse has been pressed down on this frame (detected continuously as long as it's long-pressed)
                if (Input.GetButton("Fire1"))
                {
                    // Track the finger for targeting the end position
                    PCupdateTargetPos();
                }

                if (Input.GetButtonUp("Fire1"))
                {
                    moveSetup();
                }
            }
            else
            {
                // Controls are restored only on release, so one press cannot both hit a button and
                // aim.
                if (Input.GetButtonUp("Fire1"))
                {
                    ignoreControls = false;
                }
            }
        }
    }

    private void PCupdateTargetPos()
    {
        // Get a reference of the world position of Input.position, the pixel position of coordinates of where the player touched on the screen.
        targetPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // Check collisions with walls, and correct the position appropriately.
        wallCorrection();

        // Take the corrected position of the wall correction to restrict the player's movement within the maxChargeDist range.
        // It becomes the target position with respect to the max charge distance boundary.
        calcTargetPos(targetPos);

        // Draw an arrow from the player object to around where the player's finger was last touched.
        ArrowController.instance.drawArrow(targetPos);
    }

    private void manageInput()
    {
        // Conditionals to control the player's input depending on the context using bools to check it.
        // A few are when the player is already charging into an attack (two in a row), when the player is flinching, and when the game is paused.
        if (!charging && !flinching && !GameController.instance.pause && Input.touchCount > 0)
        {
            if (!ignoreControls)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    if (isTouchingButton(Input.GetTouch(0).position))
                    {
                        ignoreControls = true;
                        return;
                    }
                }

                // The player must make increments in finger positions to modify the target position, then the finger must stop moving to trigger the target position as the actual target position.
                // The other is the first position being the initial position of the start of the touch.
                if (Input.GetTouch(0).deltaPosition != Vector2.zero || ArrowController.instance.currArrow == null)
                {
                    // Track the finger for targeting the end position
                    updateTargetPos();
                }

                // To stop the target position from being updated, setup calculations needed for the character movement to be performed.
                if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
                {
                    moveSetup();
                }
            }
            else
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
                {
                    ignoreControls = false;
                }
            }
        }
    }

    private void updateTargetPos()
    {
        // Get a reference of the world position of Input.position, the pixel position of coordinates of where the player touched on the screen.
        targetPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);

        // Check collisions with walls, and correct the position appropriately.
        wallCorrection();

        // Take the corrected position of the wall correction to restrict the player's movement within the maxChargeDist range.
        // It becomes the target position with respect to the max charge distance boundary.
        calcTargetPos(targetPos);

        // Draw an arrow from the player object to around where the player's finger was last touched.
        ArrowController.instance.drawArrow(targetPos);
    }

    bool isTouchingButton(Vector2 touchPos)
    {
        foreach (RectTransform b in UIManager.instance.buttons)
        {
            if (b.gameObject.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(b, touchPos))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Caps the dash length, e.g. a target 5 units away with maxChargeDist 3 moves to 3 units along
    /// the same direction.
    /// </summary>
    private void calcTargetPos(Vector2 newTargetPos)
    {
        // Variable storing the vector distance from the current position to the desired position.
        Vector2 changeInPos = newTargetPos - (Vector2)transform.position;
        // Variable storing the magnitude of the change in position of the player.
        float distToMove = changeInPos.magnitude;

        // If the new computed distance to move is greater than the max distance that the player
        // is allowed to move, restrict the movement by recalculating the new target position.
        if (distToMove > maxChargeDist)
        {
            // Recalculate the target position to match the max charge distance.
            // This ensures that when the max charge distance is changed, the new position will change accordingly.
            Vector2 normalizedVec = changeInPos.normalized;
            newTargetPos = (Vector2)transform.position + (normalizedVec * maxChargeDist);
        }

        targetPos = newTargetPos;
    }

    private void wallCorrection()
    {
        // Create an array of Vector2 for a 4 cornered rectangle as the player's hitbox.
        Vector2[] colCornersRelToPlayer = new Vector2[4];
        // Corners are taken from the box size cached in Start, so the collider must not be resized
        // or rotated while playing.
        colCornersRelToPlayer[0] = (Vector2)transform.position + new Vector2(-colWidth / 2, colHeight / 2);
        colCornersRelToPlayer[1] = (Vector2)transform.position + new Vector2(colWidth / 2, colHeight / 2);
        colCornersRelToPlayer[2] = (Vector2)transform.position + new Vector2(colWidth / 2, -colHeight / 2);
        colCornersRelToPlayer[3] = (Vector2)transform.position + new Vector2(-colWidth / 2, -colHeight / 2);

        // Check to see if the blocking mechanics work as intended as there are two times the player goes through this block.
        // This is sometimes needed depending on the corner of the wall it has collided with.
        for (int i = 0; i < 2; i++)
        {
            // The movement direction of the player as a vector in 2D
            Vector2 finalDir = (targetPos - (Vector2)transform.position);
            Vector2 normalizedFinalDir = finalDir.normalized;
            float restDist = finalDir.magnitude;
            // Both results start as the no-hit value so that correctPos sees false unless
            // detectWalls finds a wall.
            RaycastHit2D hWall = Physics2D.Raycast(Vector2.zero, Vector2.zero, 0f, (1 << LayerMask.NameToLayer("Empty")));
            RaycastHit2D vWall = Physics2D.Raycast(Vector2.zero, Vector2.zero, 0f, (1 << LayerMask.NameToLayer("Empty")));
            detectWalls((1 << LayerMask.NameToLayer("Wall")), colCornersRelToPlayer, normalizedFinalDir, restDist, ref hWall, ref vWall);
            correctPos(hWall, vWall, normalizedFinalDir);
        }
    }

    /// <summary>
    /// Casts from all four hitbox corners and keeps the nearest horizontal and nearest vertical
    /// wall; a collider wider than it is tall counts as horizontal.
    /// </summary>
    private void detectWalls(int layerMask, Vector2[] colCorners, Vector2 dir, float dist, ref RaycastHit2D hWall, ref RaycastHit2D vWall)
    {
        // Both flags are reset on every pass so a wall found on an earlier pass does not carry
        // over.
        hWallInPath = false;
        vWallInPath = false;
        // Then use raycasting to see if there are any walls that doesn't follow the signs (the direction vector isn't facing towards the wall but from the wall. 
        foreach (Vector2 cPos in colCorners)
        {
            RaycastHit2D currHit = narrowDownWalls(cPos, dir, dist, layerMask);

            if (currHit)
            {
                // If it is a horizontal wall
                if (currHit.collider.bounds.size.x > currHit.collider.bounds.size.y)
                {
                    if (hWallInPath)
                    {
                        // Check to see if new hit's y coordinate is closer to the player's y coordinate.
                        float currHWallVerticalDist = Mathf.Abs(hWall.point.y - transform.position.y);
                        float newHWallVerticalDist = Mathf.Abs(currHit.point.y - transform.position.y);
                        // If it is, change the closest and most reliable wall's distance in y direction.
                        if (newHWallVerticalDist < currHWallVerticalDist)
                        {
                            hWall = currHit;
                        }
                    }
                    else
                    {
                        hWall = currHit;
                        hWallInPath = true;
                    }

                    Debug.DrawLine(cPos, currHit.point, Color.yellow);
                }
                else
                {
                    if (vWallInPath)
                    {
                        // Check to see if new hit's x coordinate is closer to the player's x coordinate.
                        float currVWallHorizontalDist = Mathf.Abs(vWall.point.x - transform.position.x);
                        float newVWallHorizontalDist = Mathf.Abs(currHit.point.x - transform.position.x);
                        // If it is, change the closest and most reliable wall's distance in x direction.
                        if (newVWallHorizontalDist < currVWallHorizontalDist)
                        {
                            vWall = currHit;
                        }
                    }
                    else
                    {
                        vWall = currHit;
                        vWallInPath = true;
                    }

                    Debug.DrawLine(cPos, currHit.point, Color.cyan);
                }
            }
        }
    }

    private RaycastHit2D narrowDownWalls(Vector2 origin, Vector2 dir, float dist, int layerMask)
    {

        // There is a solution for this! Always try to use more replicable, automatic, and a less manual solution.
        // What this means is to use raycasting for the walls which can display multiple walls in the path in an array, and use some coding and logic to narrow down the detections to the closest one.
        // Yes, this is a manual solution as well, but a more automatic one.
        RaycastHit2D[] collisions = Physics2D.RaycastAll(origin, dir, dist, layerMask);

        // Remove all the invalid walls and replace the hit array with the valid wall hits array.
        removeInvalidWalls(origin, ref collisions, dir);

        // Of the hits that pass the filter, the one nearest the corner is kept, compared within
        // roundErrThres so float noise does not reject the shortest hit.
        if (collisions.Length > 1)
        {
            // Set the distance and the next distances to check to be the first distance calculated.
            float shortestDist = (collisions[0].point - origin).magnitude;
            // Start at 1 due to the first element of the hit array being the first check.
            for (int i = 1; i < collisions.Length; i++)
            {
                float nextDist = (collisions[i].point - origin).magnitude;
                if (nextDist < shortestDist)
                {
                    shortestDist = nextDist;
                }
            }

            List<RaycastHit2D> hit2d = new List<RaycastHit2D>();

            for (int i = 0; i < collisions.Length; i++)
            {
                float currDist = (collisions[i].point - origin).magnitude;

                // Inputs that aren't zero can still result in getting the most reliable wall. It just takes a bit more time to accomplish.
                if (Mathf.Abs(currDist - shortestDist) < GameController.instance.roundErrThres)
                {
                    return collisions[i];
                }
            }

            // The loop above always returns, because the shortest distance is one of the entries
            // it compares against; this line is reached only if that match fails the threshold
            // test.
            return hit2d[0];
        }
        else if (collisions.Length == 1)
        {
            return collisions[0];
        }
        else
        {
            // A zero-length cast on the "Empty" layer gives a hit with no collider, which tests
            // false and stands for "no wall".
            return Physics2D.Raycast(Vector2.zero, Vector2.zero, 0f, (1 << LayerMask.NameToLayer("Empty")));
        }
    }

    private void removeInvalidWalls(Vector2 origin, ref RaycastHit2D[] hit2d, Vector2 moveDir)
    {
        List<RaycastHit2D> validWalls = new List<RaycastHit2D>();
        for (int i = 0; i < hit2d.Length; i++)
        {
            // If it is an horizontal wall
            if (hit2d[i].collider.bounds.size.x > hit2d[i].collider.bounds.size.y)
            {
                // Check to see if the wall is placed in the proper direction in conjunction with direction vector, and that it has the proper sign on the side of the wall collider.
                if (isWallDirCorr(true, hit2d[i], origin, moveDir) && isWallSideCorr(true, hit2d[i]) && isWallInfrontOfPlayer(hit2d[i]))
                {
                    validWalls.Add(hit2d[i]);
                }
            }
            else
            {
                if (isWallDirCorr(false, hit2d[i], origin, moveDir) && isWallSideCorr(false, hit2d[i]) && isWallInfrontOfPlayer(hit2d[i]))
                {
                    validWalls.Add(hit2d[i]);
                }
            }
        }
        hit2d = validWalls.ToArray();
    }

    /// <summary>
    /// A wall is kept only if its centre lies on the side the move heads toward on that axis; a
    /// zero direction component gives sign 0 and only matches a wall centred exactly on that axis.
    /// </summary>
    private bool isWallDirCorr(bool horizontal, RaycastHit2D currHit, Vector2 origin, Vector2 moveDir)
    {
        // Check to see if the wall is placed in the proper direction in conjunction with direction vector. 
        if (horizontal)
        {
            int moveDirSign = Math.Sign(moveDir.y);
            int wallDirSign = Math.Sign(currHit.collider.bounds.center.y - origin.y);
            return moveDirSign == wallDirSign;
        }
        else
        {
            int moveDirSign = Math.Sign(moveDir.x);
            int wallDirSign = Math.Sign(currHit.collider.bounds.center.x - origin.x);
            return moveDirSign == wallDirSign;
        }
    }

    /// <summary>
    /// A hit on the flat face of a wall always passes; a hit on its end face passes only if the
    /// wall's up vector points back into the wall from the hit point.
    /// </summary>
    private bool isWallSideCorr(bool horizontal, RaycastHit2D currHit)
    {
        // Check to see if the wall has the proper sign on the side of the wall collider.
        Vector2 colCenter = currHit.collider.bounds.center;

        if (horizontal)
        {
            if (!pointIsAtLeftRightSide(currHit, colCenter))
            {
                return true;
            }

            // This makes sure that if the wall collider is facing upwards it must have the proper up vector of said wall.
            if (pointIsAtTopBottomSide(currHit, colCenter) && Mathf.Sign(colCenter.y - currHit.point.y) == currHit.transform.up.y)
            {
                return true;
            }
        }
        else
        {
            if (!pointIsAtTopBottomSide(currHit, colCenter))
            {
                return true;
            }

            // This makes sure that if the wall collider is facing rightwards it must have the proper up vector of said wall.
            if (pointIsAtLeftRightSide(currHit, colCenter) && Mathf.Sign(colCenter.x - currHit.point.x) == currHit.transform.up.x)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only rotations of exactly 0, 90, -90 and 180 degrees are told apart; any other angle goes to
    /// the last branch.
    /// </summary>
    private bool isWallInfrontOfPlayer(RaycastHit2D currHit)
    {
        // Check to see if the wall is in front of the player.
        // Should it be either to the left of the wall (if the wall was vertical)...
        // or to the side of the wall (if the wall was horizontal).

        // Convert the positive range of angles to its equivalent negative range of angle.
        float angleInNegRange = convertAngleToNegRange(currHit.transform.eulerAngles.z);

        // The player's edge must be on or past the hit point, within roundErrThres, for a wall at
        // this rotation to count as in front.
        if (angleInNegRange == 90)
        {
            // This variable points to the leftmost point of the player hitbox.
            float leftPointOfPlayer = transform.position.x - (colWidth / 2);

            return ((leftPointOfPlayer > currHit.point.x) || (Mathf.Abs(leftPointOfPlayer - currHit.point.x) < GameController.instance.roundErrThres));
        }
        else if (angleInNegRange == -90)
        {
            // This variable points to the rightmost point of the player hitbox.
            float rightPointOfPlayer = transform.position.x + (colWidth / 2);

            return ((rightPointOfPlayer < currHit.point.x) || (Mathf.Abs(rightPointOfPlayer - currHit.point.x) < GameController.instance.roundErrThres));
        }
        else if (angleInNegRange == 0)
        {
            // This variable points to the topmost point of the player hitbox.
            float topPointOfPlayer = transform.position.y + (colHeight / 2);

            return ((topPointOfPlayer < currHit.point.y) || (Mathf.Abs(topPointOfPlayer - currHit.point.y) < GameController.instance.roundErrThres));
        }
        else // angleInNegRange == 180f
        {
            // This variable points to the bottommost point of the player hitbox.
            float bottomPointOfPlayer = transform.position.y - (colHeight / 2);

            return ((bottomPointOfPlayer > currHit.point.y) || (Mathf.Abs(bottomPointOfPlayer - currHit.point.y) < GameController.instance.roundErrThres));
        }
    }

    /// <summary>
    /// True when the hit point lies on the left or right end of the collider, that is half its
    /// width from the centre, within roundErrThres.
    /// </summary>
    private bool pointIsAtLeftRightSide(RaycastHit2D currHit, Vector2 colCenter)
    {
        float wallCenterWidth = currHit.collider.bounds.size.x;

        float xDistBtwColandWallCenter = Mathf.Abs(colCenter.x - currHit.point.x);

        return (Mathf.Abs(xDistBtwColandWallCenter - (wallCenterWidth / 2)) < GameController.instance.roundErrThres);
    }

    private bool pointIsAtTopBottomSide(RaycastHit2D currHit, Vector2 colCenter)
    {
        float wallCenterHeight = currHit.collider.bounds.size.y;

        float yDistBtwColandWallCenter = Mathf.Abs(colCenter.y - currHit.point.y);

        return (Mathf.Abs(yDistBtwColandWallCenter - (wallCenterHeight / 2)) < GameController.instance.roundErrThres);
    }

    /// <summary>
    /// Clamps targetPos so the hitbox edge, not the centre, stops at each wall in the path.
    /// </summary>
    private void correctPos(RaycastHit2D hWall, RaycastHit2D vWall, Vector2 dir)
    {
        // At an outward corner only the nearer-to-target wall is kept, so the player can slide
        // past the edge instead of stopping at both walls.
        if (hWallInPath && vWallInPath)
        {
            // This ensures that when the player touches to move onto the end of the wall it will calculate the proper corner and ignore the wall that's infront of it.
            if (isOutwardCorner(hWall, vWall))
            {
                ignoreFurtherWall(hWall, vWall);
            }
        }

        if (hWallInPath)
        {
            // Create a point variable to store the Y position of the wall's collider's y position.
            // Convert to be the side of the wall facing the player's hitbox.
            float wallYPoint = hWall.point.y;
            // Offsets by half the height against the move direction, e.g. wall at y=5, height 1,
            // moving up gives a stop at y=4.5.
            wallYPoint += ((colHeight / 2) * (-Mathf.Sign(dir.y)));

            hWallBlock(ref targetPos, wallYPoint);
        }

        if (vWallInPath)
        {
            // Create a point variable to store the X position of the wall's collider's x position.
            // Convert to be the side of the wall facing the player's hitbox.
            float wallXPoint = vWall.point.x;
            // Offsets by half the width against the move direction, e.g. wall at x=3, width 1,
            // moving left gives a stop at x=3.5.
            wallXPoint += ((colWidth / 2) * (-Mathf.Sign(dir.x)));

            vWallBlock(ref targetPos, wallXPoint);
        }
    }

    private bool isOutwardCorner(RaycastHit2D hWall, RaycastHit2D vWall)
    {
        // Determine whether the corner is a proper corner that doesn't have any weird wall sides obscuring the edge of the corner.
        return hWallRotIsCorr(hWall, vWall) && vWallRotIsCorr(hWall, vWall);
    }

    /// <summary>
    /// The horizontal wall must face the vertical one: rotation 0 when below it, 180 when above,
    /// compared exactly.
    /// </summary>
    private bool hWallRotIsCorr(RaycastHit2D hWall, RaycastHit2D vWall)
    {
        if (hWall.collider.bounds.center.y < vWall.collider.bounds.center.y)
        {
            float angleInNegRange = convertAngleToNegRange(hWall.transform.eulerAngles.z);
            return angleInNegRange == 0f;
        }
        else
        {
            float angleInNegRange = convertAngleToNegRange(hWall.transform.eulerAngles.z);
            return angleInNegRange == 180f;
        }
    }

    /// <summary>
    /// The vertical wall must face the horizontal one: -90 when left of it, 90 when right, compared
    /// exactly.
    /// </summary>
    private bool vWallRotIsCorr(RaycastHit2D hWall, RaycastHit2D vWall)
    {
        if (vWall.collider.bounds.center.x < hWall.collider.bounds.center.x)
        {
            float angleInNegRange = convertAngleToNegRange(vWall.transform.eulerAngles.z);
            return angleInNegRange == -90f;
        }
        else
        {
            float angleInNegRange = convertAngleToNegRange(vWall.transform.eulerAngles.z);
            return angleInNegRange == 90f;
        }
    }

    /// <summary>
    /// Maps Unity's 0..360 euler angle to -180..180, e.g. 270 becomes -90; 180 itself stays 180.
    /// </summary>
    private float convertAngleToNegRange(float angle)
    {
        if (angle > 180f)
        {
            return (angle - 360f);
        }
        else if (angle < -180f)
        {
            return (angle + 360f);
        }
        else
        {
            return angle;
        }
    }

    /// <summary>
    /// Drops the wall whose line is farther from the target, so the nearer wall alone clamps the
    /// target.
    /// </summary>
    private void ignoreFurtherWall(RaycastHit2D hWall, RaycastHit2D vWall)
    {
        // Determine distances related to each possible ignored corner wall position.
        float horizontalDistDiffOfIgnoredRight = Mathf.Abs(targetPos.x - vWall.point.x);
        float verticalDistDiffOfIgnoredTop = Mathf.Abs(targetPos.y - hWall.point.y);

        if (horizontalDistDiffOfIgnoredRight < verticalDistDiffOfIgnoredTop)
        {
            hWallInPath = false;
        }
        else
        {
            vWallInPath = false;
        }
    }

    private void hWallBlock(ref Vector2 posToRevert, float wallYPoint)
    {
        Vector2 finalDir = (posToRevert - (Vector2)transform.position).normalized;
        // Clamps only when the target has crossed the wall line in the direction of travel; a
        // target short of the wall is left as is.
        if (finalDir.y > 0 && posToRevert.y > wallYPoint || finalDir.y < 0 && posToRevert.y < wallYPoint)
        {
            posToRevert.y = wallYPoint;
        }
    }

    private void vWallBlock(ref Vector2 posToRevert, float wallXPoint)
    {
        Vector2 finalDir = (posToRevert - (Vector2)transform.position).normalized;
        // Clamps only when the target has crossed the wall line in the direction of travel; a
        // target short of the wall is left as is.
        if (finalDir.x > 0 && posToRevert.x > wallXPoint || finalDir.x < 0 && posToRevert.x < wallXPoint)
        {
            posToRevert.x = wallXPoint;
        }
    }

    private void moveSetup()
    {
        // Begin the round after the first attack.
        if (!RoundController.instance.roundOngoing)
        {
            RoundController.instance.beginRound();
        }

        // This boolean makes sure that in the Iensumerator function of the player's movement that it will stop lerping once it reaches its destination
        // based on the chargeThreshold set.
        charging = true;
        // Player is now in attack mode, which attacks the enemy if collided with.
        attacking = true;
        anim.SetTrigger("attack");

        ArrowController.instance.clearArrows();

        //Calculate the vector movement direction of the player.
        targetDir = targetPos - (Vector2)transform.position;
        // Only the signs are kept, giving components of -1 or 1; a zero x counts as rightward for
        // facing.
        targetDir = new Vector2(Mathf.Sign(targetDir.x), Mathf.Sign(targetDir.y));

        // Play the player's attackAudio once the player has performed the first attack to avoid playing the attack audio infinitely.
        attackAudioSource.Play();

        StartCoroutine(move());
    }

    private void updateSpriteDir()
    {
        // Checks to see if the player's coridinate of the target position is positive, that the player is facing rightwards
        // If it is negative, it will flip the player's sprite to face leftwards.
        if (targetDir.x > 0)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
    }

    /// <summary>
    /// For flinch directions
    /// </summary>
    /// <param name="enemyPos"></param>
    private void updateSpriteDir(Vector2 enemyPos)
    {
        // Checks to see if the player's coridinate of the enemy position is negative, that the player is facing sideways
        // Is it is positive, it will flip the player's sprite to face the sideways the player previously faced before the flinch.
        if (enemyPos.x < transform.position.x)
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
    }

    IEnumerator move()
    {
        updateSpriteDir();

        // Ends when stopMoving clears charging, or when death or a flinch interrupts the dash.
        while (charging && !dead && !flinching)
        {
            // Using lerp, have the character able to go towards the desired position.
            Vector2 newPos = Vector2.Lerp(transform.position, targetPos, chargeSpeed * Time.timeScale * Time.fixedDeltaTime);

            // Actually make the character moving to the desired direction beginning when the player touched the screen.
            // Also, Convert the vector2 to a vector3 using Vector3(x, y, z) as the constructor, in which the Vector2 is assigned to the variable x and y, as the z value is unused in 2D, its value becomes zero.
            transform.position = newPos;

            // Stop the player from going towards the destination if player has arrived at said position.
            stopMoving();

            // Wait until the next fixed frame to check to see if the player's position exceeds the target position. If it did, it will break the while loop.
            yield return new WaitForSecondsRealtime(Time.fixedDeltaTime);
        }
    }

    private void stopMoving()
    {
        // If player has arrived at desired position to new position.
        if ((targetPos - (Vector2)transform.position).magnitude < chargeThreshold)
        {
            // End the while loop in the move Coroutine function.
            charging = false;
            RoundController.instance.resetComboCounter();

            // Make the player object actually snaps to the desired position.
            transform.position = targetPos;
            // Reset the animation to idle when the player finishes the dash repeatedly after a previous dash was done previously.
            // I.e. Continuously dashing without a recovery of the player's animation ended up making the player stuck in another animation's state with its parameters still active.
            // This ensures that when the player doesn't dash anymore but actually returns to its idle animation.
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("anim_player_idle"))
            {
                anim.ResetTrigger("attack");
                anim.ResetTrigger("slide");
            }
            else
            {
                anim.SetTrigger("idle");
            }

            // Player is in idle mode, which doesn't attack the enemy even if collided with.
            attacking = false;
        }
    }

    IEnumerator invulnerability()
    {
        invulnerable = true;
        float invulTimer = invulDuration;

        Color defaultColor = playerSpriteRenderer.color;

        // The colour toggles each interval, so the flash count is invulDuration divided by
        // invulFlashInterval, rounded up; an interval of zero or less would never end the loop.
        while (invulTimer > 0)
        {
            if (playerSpriteRenderer.color == defaultColor)
            {
                playerSpriteRenderer.color = invulColor;
            }
            else
            {
                playerSpriteRenderer.color = defaultColor;
            }

            yield return new WaitForSeconds(invulFlashInterval);
            invulTimer -= invulFlashInterval;
        }

        // The original colour is restored even if the loop ended on the flash colour.
        playerSpriteRenderer.color = defaultColor;
        invulnerable = false;
    }

    /// <summary>
    /// Knockback uses a Dynamic body so the physics engine moves the player and walls stop it; the
    /// body goes back to Kinematic after.
    /// </summary>
    IEnumerator flinch(Vector2 hitDir)
    {
        anim.SetTrigger("flinch");

        flinching = true;
        float flinchTimer = flincDuration;

        rb2d.velocity = (hitDir * flinchSpeed);
        rb2d.bodyType = RigidbodyType2D.Dynamic;

        // Clearing charging ends any running dash, and Update stops reading input while flinching.
        attacking = false;
        charging = false;
        RoundController.instance.resetComboCounter();
        ArrowController.instance.clearArrows();

        while (flinchTimer > 0)
        {
            yield return new WaitForFixedUpdate();
            flinchTimer -= Time.fixedDeltaTime;
        }

        flinching = false;
        rb2d.velocity = Vector2.zero;
        rb2d.bodyType = RigidbodyType2D.Kinematic;

        // The death animation waits until the flinch ends so that the flinch still plays on the
        // killing hit.
        if (dead)
        {
            anim.SetTrigger("death");
        }
        else
        {
            anim.SetTrigger("idle");
        }
    }

    /// <summary>
    /// Hits while invulnerable or dead are ignored in full, with no damage, flinch, sound or effect.
    /// </summary>
    public void hit(int damage, Vector2 enemyPos, Vector2 enemyCharPos, bool spawnVFX = true)
    {
        if (!invulnerable && !dead)
        {
            health -= damage;
            UIManager.instance.hudCanvasController.updateHealthText();

            // Health is clamped to zero on death and no invulnerability starts, but the flinch
            // still runs.
            if (health <= 0)
            {
                health = 0;
                dead = true;
                RoundController.instance.endRound();
            }
            else
            {
                StartCoroutine(invulnerability());
            }

            Vector2 hitDir = (Vector2)transform.position - enemyPos;
            StartCoroutine(flinch(hitDir.normalized));

            updateSpriteDir(enemyPos);

            hitAudioSource.Play();

            if (spawnVFX)
            {
                // The impact effect appears halfway between the player's character and the enemy's
                // character.
                Instantiate(impactWave, ((Vector2)playerCharTransform.position + enemyCharPos) / 2, Quaternion.identity);
            }
        }
    }
}
