/*
 * Procedurally builds the level ahead of the player, alternating a corridor and a room on each
 * generate() call. This object's transform is the build cursor and genDir is the heading. Each
 * module is placed by stepping half its length, instantiating, then stepping the other half, so
 * modules sit end to end. Corridors grow module by module using percentage counters, checked
 * against Random.Range(0, 101), that rise each step and reset on their event. Every new area
 * becomes AreaController.currArea, which the spawn and enemy steps then fill and count.
 */
using UnityEngine;

public class LevelGenController : MonoBehaviour {
    public static LevelGenController instance;

    public GameObject corridor;
    [Space]
    public GameObject meleeEnemy;
    public GameObject shooterEnemy;
    /// <summary>
    /// Negative values delay shooters: e.g. -20 with an increment of 10 reaches 0 on the second
    /// generate() call and gives 10% on the third.
    /// </summary>
    [Range(-100, 100)] public int shooterEnemySpawnPerc;
    [Range(0, 100)] public int maxShooterEnemySpawnPerc;
    [Range(0, 100)] public int shooterEnemySpawnPercInc;
    [Space]
    public GameObject[] corridorVertical;
    public GameObject[] corridorHorizontal;
    public GameObject[] corridorCornerLeftUp;
    public GameObject[] corridorCornerRightUp;
    public GameObject[] corridorCornerUpLeft;
    public GameObject[] corridorCornerUpRight;
    public GameObject[] transitionUp;
    public GameObject[] transitionSideLeft;
    public GameObject[] transitionSideRight;
    public GameObject[] roomLeft;
    public GameObject[] roomRight;
    public GameObject[] roomUp;
    [Space]
    public int probTurnInc;
    public int minCorrLength;
    public int maxCorrLength;
    [Space]
    public int probEnemyCorrInc;
    public int probEnemyRoomInc;

    private int probCorrEndInc, probCorrEndStart, probTurnStart, probEnemyStart;
    private int probCorrEnd, probTurn, probEnemy;
    private Vector2 genDir;
    private Area nextArea;
    private GameObject moduleToSpawn;
    private float normalModuleLength, transModuleLength;

    void Awake() {
        instance = this;
    }

    // Start is called before the first frame update
    void Start() {
        // maxCorrLength must exceed minCorrLength, since this is integer division. Example with
        // min 3 and max 8: increment 20 and start -60. The counter reads -60, -40, -20 and 0 over
        // the first four checks, so the fifth check is the first that can end a corridor, after
        // four normal modules.
        probCorrEndInc = 100 / (maxCorrLength - minCorrLength);
        probCorrEndStart = -(probCorrEndInc * minCorrLength);
        probTurnStart = 0;
        probEnemyStart = 0;
        probCorrEnd = probCorrEndStart;
        probTurn = probTurnStart;
        probEnemy = probEnemyStart;
        genDir = Vector2.up;
        nextArea = Area.Corridor;
        calcModuleLength();
    }

    /**
    Calc Functions
    */
    private void calcModuleLength() {
        // Step lengths are the x widths of the floor-tagged children's sprite bounds in the first
        // vertical corridor and the first left transition prefab, with each box starting at the
        // prefab root position. These widths are used for steps in every direction.
        Bounds normalBounds = new Bounds(corridorVertical[0].transform.position, Vector2.zero);
        foreach (Transform obj in corridorVertical[0].transform) {
            if (obj.tag.StartsWith("Floor")) {
                normalBounds.Encapsulate(obj.gameObject.GetComponent<SpriteRenderer>().bounds);
            }
        }
        normalModuleLength = normalBounds.size.x;
        Bounds transBounds = new Bounds(transitionSideLeft[0].transform.position, Vector2.zero);
        foreach (Transform obj in transitionSideLeft[0].transform) {
            if (obj.tag.StartsWith("Floor")) {
                transBounds.Encapsulate(obj.gameObject.GetComponent<SpriteRenderer>().bounds);
            }
        }
        transModuleLength = transBounds.size.x;
    }
    /**
    Corridor generation functions
    */
    private void genCorridor() {
        // The corridor area must exist first, because every module and the transition are parented
        // to it.
        AreaController.currArea = Instantiate(corridor).GetComponent<AreaController>();
        probCorrEnd = probCorrEndStart;
        probTurn = probTurnStart;
        while (!determineCorrEnd()) {
            spawnNormalModule();
        }
        spawnTransModule();
    }

    private bool determineCorrEnd() {
        // probTurn equals its start value at a corridor's start and right after a turn, so a
        // corridor cannot end there. Given a nonzero probTurnInc, at least one straight module
        // must follow a corner before the transition. The else branch still raises probCorrEnd.
        if (probTurn != probTurnStart && Random.Range(0, 101) < probCorrEnd) {
            return true;
        } else {
            probCorrEnd += probCorrEndInc;
            return false;
        }
    }

    private void spawnTransModule() {
        this.transform.position += new Vector3(genDir.x, genDir.y, 0) * transModuleLength/2;
        if (genDir == Vector2.up) {
            setModuleToSpawn(this.transitionUp);
        } else if (genDir == Vector2.left) {
            setModuleToSpawn(this.transitionSideLeft);
        } else if (genDir == Vector2.right) {
            setModuleToSpawn(this.transitionSideRight);
        }
        GameObject inst = Instantiate(moduleToSpawn, this.transform.position, Quaternion.identity);
        inst.transform.parent = AreaController.currArea.transform;
        // Wires the transition prefab's children into the corridor's AreaController, by exact name
        // and by prefix for the door; that controller's Start runs later and reads them.
        AreaController.currArea.transition = inst;
        AreaController.currArea.exitDir = genDir;
        foreach (Transform child in inst.transform) {
            if (child.name == "nextAreaFade") {
                AreaController.currArea.nextAreaFade = child.GetComponent<SpriteRenderer>();
            } else if (child.name == "prevAreaFade") {
                AreaController.currArea.prevAreaFade = child.GetComponent<SpriteRenderer>();
            } else if (child.name == "nextAreaBlack") {
                AreaController.currArea.nextAreaBlack = child.gameObject;
            } else if (child.name == "prevAreaBlack") {
                AreaController.currArea.prevAreaBlack = child.gameObject;
            } else if (child.name.StartsWith("door")) {
                AreaController.currArea.door = child.gameObject;
            } else if (child.name == "exitBlock") {
                AreaController.currArea.exitBlock = child.gameObject;
            }
        }
        this.transform.position += new Vector3(genDir.x, genDir.y, 0) * transModuleLength/2;
    }

    private void spawnNormalModule() {
        this.transform.position += new Vector3(genDir.x, genDir.y, 0) * normalModuleLength/2;
        // On a turn, turn() has already chosen a corner prefab and changed genDir, so the second
        // half-step below leaves the corner along the new heading.
        if (!determineTurn()) {
            if (genDir == Vector2.up) {
                setModuleToSpawn(this.corridorVertical);
            } else if (genDir == Vector2.left || genDir == Vector2.right) {
                setModuleToSpawn(this.corridorHorizontal);
            }
        }
        GameObject inst = Instantiate(moduleToSpawn, this.transform.position, Quaternion.identity);
        inst.transform.parent = AreaController.currArea.transform;
        this.transform.position += new Vector3(genDir.x, genDir.y, 0) * normalModuleLength/2;
    }

    private bool determineTurn() {
        if (Random.Range(0, 101) < probTurn) {
            turn();
            return true;
        } else {
            probTurn += probTurnInc;
            return false;
        }
    }

    private void turn() {
        // From up, the path turns left or right with even odds; from a side it always returns to
        // up, so the path never heads down.
        if (genDir == Vector2.up) {
            if (Random.Range(0, 2) == 0) {
                genDir = Vector2.left;
                setModuleToSpawn(corridorCornerUpLeft);
            } else {
                genDir = Vector2.right;
                setModuleToSpawn(corridorCornerUpRight);
            }
        } else if (genDir == Vector2.left) {
            genDir = Vector2.up;
            setModuleToSpawn(corridorCornerLeftUp);
        } else if (genDir == Vector2.right) {
            genDir = Vector2.up;
            setModuleToSpawn(corridorCornerRightUp);
        }
        probTurn = probTurnStart;
    }

    private void setModuleToSpawn(GameObject[] moduleArr) {
        moduleToSpawn = moduleArr[Random.Range(0, moduleArr.Length)];
    }
    /**
    Room generation functions
    */
    private void genRoom() {
        determineRoomToSpawn();
        Vector2 roomSize = calcRoomSize();
        spawnRoom(roomSize);
    }

    private void determineRoomToSpawn() {
        if (genDir == Vector2.up) {
            setModuleToSpawn(roomUp);
        } else if (genDir == Vector2.left) {
            setModuleToSpawn(roomLeft);
        } else if (genDir == Vector2.right) {
            setModuleToSpawn(roomRight);
        }
    }

    private Vector2 calcRoomSize() {
        // Only the first child tagged Room is measured. Its floor sprites' bounds, starting at the
        // prefab root, give the size used to step half a room ahead along genDir.
        Bounds roomBounds = new Bounds(moduleToSpawn.transform.position, Vector2.zero);
        foreach (Transform obj in moduleToSpawn.transform) {
            if (obj.CompareTag("Room")) {
                foreach (Transform floor in obj) {
                    if (floor.tag.StartsWith("Floor")) {
                        roomBounds.Encapsulate(floor.GetComponent<SpriteRenderer>().bounds);
                    }
                }
                break;
            }
        }
        return roomBounds.size;
    }

    private void spawnRoom(Vector2 roomSize) {
        this.transform.position += new Vector3(genDir.x * roomSize.x/2, genDir.y * roomSize.y/2);
        // The room prefab carries its own AreaController. The cursor then jumps to the room's
        // nextGenPoint and takes its exitDir, so the next corridor starts from the room's exit.
        AreaController.currArea = Instantiate(moduleToSpawn, this.transform.position, Quaternion.identity).GetComponent<AreaController>();
        this.transform.position = AreaController.currArea.nextGenPoint.position;
        genDir = AreaController.currArea.exitDir;
    }
    /**
    Spawn functions
    */
    private void genEnemies(int probEnemyInc) {
        probEnemy = probEnemyStart;
        // Walks the floor-tagged grandchildren of every non-Transition child. probEnemy starts at
        // 0 and rand < 0 never holds, so the first floor and the floor after each spawn stay
        // empty; e.g. with an increment of 25 the counter reads 0, 25, 50 and so on.
        foreach (Transform container in AreaController.currArea.transform) {
            if (!container.CompareTag("Transition")) {
                foreach (Transform floor in container) {
                    if(floor.tag.StartsWith("Floor")) {
                        if(Random.Range(0, 101) < probEnemy) {
                            Instantiate(determineEnemyToSpawn(), floor.position, Quaternion.identity);
                            AreaController.currArea.enemyCount++;
                            probEnemy = probEnemyStart;
                        } else {
                            probEnemy += probEnemyInc;
                        }
                    }
                }
            }
        }
        // If nothing spawned, the pass repeats with probEnemy reset, so this returns only after at
        // least one enemy exists for AreaController.enemyDead to count down.
        if (AreaController.currArea.enemyCount == 0) {
            genEnemies(probEnemyInc);
        }
    }

    private GameObject determineEnemyToSpawn() {
        // Random.Range(0, 100) yields 0 to 99, so a value of 100 or more always picks shooters and
        // one of 0 or below never does.
        if (Random.Range(0, 100) < shooterEnemySpawnPerc) {
            return shooterEnemy;
        } else {
            return meleeEnemy;
        }
    }

    private void updateEnemySpawnRate() {
        if (shooterEnemySpawnPerc < maxShooterEnemySpawnPerc) {
            shooterEnemySpawnPerc = Mathf.Min(shooterEnemySpawnPerc + shooterEnemySpawnPercInc, maxShooterEnemySpawnPerc);
        }
    }

    /// <summary>
    /// Called from AreaController.exitArea. The spawn rate rises first, then the area is built, so
    /// genEnemies finds it in currArea.
    /// </summary>
    public void generate() {
        updateEnemySpawnRate();
        if (nextArea == Area.Corridor) {
            genCorridor();
            genEnemies(probEnemyCorrInc);
            nextArea = Area.Room;
        } else {
            genRoom();
            genEnemies(probEnemyRoomInc);
            nextArea = Area.Corridor;
        }
    }
}
