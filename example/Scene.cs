// Builds in code what the Unity scene and its prefabs would hold, on the engine stand-in, and
// plays mouse input into it one frame at a time.
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps handles on the built objects that status reads. After build, press, release, click and
/// wait each drive the host by whole frames of frameLength.
/// </summary>
public class Scene
{
    /// <summary>
    /// Every input call and each step of wait advances the host by this length. A click is two
    /// frames, so it moves t by 2/60 s, which status prints as 0.03.
    /// </summary>
    public const float frameLength = 1f / 60;
    /// <summary>
    /// This is both the height of each wall's collider and sprite and its outward offset. Half of
    /// it is added to the distance, so a wall's inner face lies on the floor's edge. For example,
    /// with edge 2.5 the wall centre sits at 2.6.
    /// </summary>
    private const float wallThickness = 0.2f;

    public PlayerController player;
    public AreaController startArea;
    public RectTransform button;
    public GameObject creditsCanvas;
    public Animator coinAnimator;

    /// <summary>
    /// The holder is inactive and is never activated, so templates built under it never wake. Their
    /// own active flag stays true, which is what Host.copy gives a copy.
    /// </summary>
    private Transform prefabs;
    /// <summary>
    /// This is handed to every tile's SpriteSwapper, so buildPrefabs must make it before any tile.
    /// </summary>
    private GameObject blank;
    /// <summary>
    /// These are nine tile templates, named and tagged Splinter_1 to Splinter_9. Every door built
    /// here shares this one array.
    /// </summary>
    private GameObject[] splinters = new GameObject[9];

    /// <summary>
    /// Drops what the engine holds, builds the scene with its prefabs kept under an inactive
    /// holder, then wakes it as loading the scene would.
    /// </summary>
    public static Scene build()
    {
        // Resetting first means a second build in the same process starts with the clocks at zero
        // and none of the earlier objects in the host's lists.
        Host.Reset();
        // Layers are named before any wall is built, because wall and transition look up "Wall" by
        // name.
        Host.NameLayer(8, "Wall");
        Host.NameLayer(9, "Empty");
        Scene s = new Scene();
        GameObject root = new GameObject("Scene");
        root.SetActive(false);
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        s.prefabs = holder.transform;
        // Prefabs are built first because tile needs blank and transition needs the splinters.
        s.buildPrefabs();

        GameController game = obj("GameController", root.transform, Vector2.zero).AddComponent<GameController>();
        game.fadeTime = 1;
        game.fadeFrequency = 20;
        game.roundErrThres = 0.01f;
        game.hats = new[] { new Sprite { name = "hat_cap" }, new Sprite { name = "hat_crown" } };
        obj("RoundController", root.transform, Vector2.zero).AddComponent<RoundController>().theme = Theme.Dungeon;
        obj("SpriteSwapSetup", root.transform, Vector2.zero).AddComponent<SpriteSwapSetup>();

        // The entry is zero, so no side equals -entry. Only the top side, the exit, gets a gap,
        // and the start area is walled on its other three sides.
        s.startArea = s.area("startArea", root.transform, 2, Vector2.zero, Vector2.up);
        // Unlike the room templates' doors, which stay on the Wall layer and are not marked
        // breakable, the start door is moved to Default and made breakable. status reports it as
        // "breakable".
        s.startArea.door.layer = (int)Layer.Default;
        s.startArea.door.GetComponent<DoorController>().doorBreakable = true;
        // The start area has half 2, so its edge is 2.5 and its nextGenPoint lies at 0 + 5.5 up.
        // The generator therefore sits at (0, 5.5).
        s.buildLevelGen(root.transform, s.startArea.nextGenPoint.position);
        s.buildPlayer(root.transform);
        s.buildUI(root.transform);

        GameObject camera = obj("Main Camera", root.transform, Vector2.zero);
        camera.transform.position = new Vector3(0, 0, -10);
        // Camera.main finds the camera only by this tag, and status reads Camera.main.
        camera.tag = "MainCamera";
        // With size 5 on a 600-pixel-high screen, one pixel is 10/600 = 1/60 of a unit. Screen
        // point (460, 300) therefore maps to one unit right of the camera.
        camera.AddComponent<Camera>().orthographicSize = 5;
        camera.AddComponent<CameraController>().cameraSpeed = 3;

        // Waking goes depth-first in the order children were added: GameController's Awake runs
        // first and the camera's last.
        root.SetActive(true);
        return s;
    }

    private void buildPrefabs()
    {
        blank = obj("blank", prefabs, Vector2.zero);
        blank.AddComponent<SpriteRenderer>();
        for (int i = 0; i < splinters.Length; i++)
        {
            splinters[i] = tile(prefabs, "Splinter_" + (i + 1), Vector2.zero);
            splinters[i].GetComponent<SpriteSwapper>().disableFadeIn = true;
            splinters[i].AddComponent<Rigidbody2D>();
            splinters[i].AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.1f);
        }
    }

    private void buildLevelGen(Transform root, Vector2 cursor)
    {
        LevelGenController gen = obj("LevelGenController", root, cursor).AddComponent<LevelGenController>();
        gen.corridor = obj("corridor", prefabs, Vector2.zero);
        gen.corridor.AddComponent<AreaController>();
        gen.meleeEnemy = obj("meleeEnemy", prefabs, Vector2.zero);
        gen.meleeEnemy.AddComponent<SpriteRenderer>();
        gen.shooterEnemy = obj("shooterEnemy", prefabs, Vector2.zero);
        gen.shooterEnemy.AddComponent<SpriteRenderer>();
        gen.shooterEnemySpawnPerc = -10;
        gen.maxShooterEnemySpawnPerc = 40;
        gen.shooterEnemySpawnPercInc = 20;
        // Each module gets walls on the sides it lists and stays open on the others. For example,
        // corridorVertical is walled left and right and open up and down.
        gen.corridorVertical = new[] { module("corridorVertical", Vector2.left, Vector2.right) };
        gen.corridorHorizontal = new[] { module("corridorHorizontal", Vector2.up, Vector2.down) };
        gen.corridorCornerLeftUp = new[] { module("corridorCornerLeftUp", Vector2.left, Vector2.down) };
        gen.corridorCornerRightUp = new[] { module("corridorCornerRightUp", Vector2.right, Vector2.down) };
        gen.corridorCornerUpLeft = new[] { module("corridorCornerUpLeft", Vector2.right, Vector2.up) };
        gen.corridorCornerUpRight = new[] { module("corridorCornerUpRight", Vector2.left, Vector2.up) };
        // These are passed no area, so they set no AreaController fields; they are templates only.
        gen.transitionUp = new[] { transition(prefabs, Vector2.up, Vector2.zero, null) };
        gen.transitionSideLeft = new[] { transition(prefabs, Vector2.left, Vector2.zero, null) };
        gen.transitionSideRight = new[] { transition(prefabs, Vector2.right, Vector2.zero, null) };
        // Rooms use half 3, giving 7 by 7 floor tiles. Each room's gap on its entry side is at
        // -entry, so roomLeft is open on its right and on its top exit.
        gen.roomUp = new[] { area("roomUp", prefabs, 3, Vector2.up, Vector2.up).gameObject };
        gen.roomLeft = new[] { area("roomLeft", prefabs, 3, Vector2.left, Vector2.up).gameObject };
        gen.roomRight = new[] { area("roomRight", prefabs, 3, Vector2.right, Vector2.up).gameObject };
        gen.probTurnInc = 25;
        gen.minCorrLength = 3;
        gen.maxCorrLength = 8;
        gen.probEnemyCorrInc = 8;
        gen.probEnemyRoomInc = 5;
    }

    private void buildPlayer(Transform root)
    {
        GameObject p = obj("Player", root, Vector2.zero);
        p.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        // The player is kinematic, so the host's fixed steps never move it by velocity. The host
        // only moves dynamic bodies.
        p.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        p.AddComponent<Animator>();
        GameObject arrow = obj("arrow", prefabs, Vector2.zero);
        arrow.AddComponent<SpriteRenderer>().size = new Vector2(1, 0.2f);
        p.AddComponent<ArrowController>().arrow = arrow;

        player = p.AddComponent<PlayerController>();
        player.health = 3;
        player.invulDuration = 1;
        player.invulFlashInterval = 0.1f;
        player.invulColor = new Color(1, 0.3f, 0.3f, 0.6f);
        player.chargeSpeed = 10;
        player.fracOfChargeAttacking = 0.5f;
        player.maxChargeDist = 4;
        player.chargeThreshold = 0.05f;
        player.flinchSpeed = 4;
        player.flincDuration = 0.2f;
        player.hitAudio = new AudioClip { name = "hit", length = 0.3f };
        player.attackAudio = new AudioClip { name = "attack", length = 0.3f };
        player.impactWave = obj("impactWave", prefabs, Vector2.zero);
        player.impactWave.AddComponent<ParticleSystem>().main.duration = 0.5f;
        player.impactWave.AddComponent<ParticleSystemSetup>();
        player.playerCharTransform = obj("character", p.transform, Vector2.zero).transform;
        player.playerCharTransform.gameObject.AddComponent<SpriteRenderer>();
        player.playerHatSpriteRenderer = obj("hat", player.playerCharTransform, new Vector2(0, 0.4f)).AddComponent<SpriteRenderer>();
    }

    private void buildUI(Transform root)
    {
        UIManager ui = obj("UI", root, Vector2.zero).AddComponent<UIManager>();
        GameObject hud = obj("hudCanvas", ui.transform, Vector2.zero);
        hud.AddComponent<Canvas>();
        ui.hudCanvasController = hud.AddComponent<HudCanvasController>();
        ui.hudCanvasController.healthText = obj("healthText", hud.transform, new Vector2(60, 570)).AddComponent<Text>();
        // The text starts at "3", matching health 3, before any updateHealthText call.
        ui.hudCanvasController.healthText.text = "3";
        // The button is centred at (760, 560) and is 60 pixels square, so it covers x 730 to 790
        // and y 530 to 590. A press at (760, 560) hits it; (400, 300) does not.
        button = obj("pauseButton", hud.transform, new Vector2(760, 560)).AddComponent<RectTransform>();
        button.sizeDelta = new Vector2(60, 60);
        ui.buttons = new[] { button };
        coinAnimator = obj("coinIcon", hud.transform, new Vector2(700, 570)).AddComponent<Animator>();
        coinAnimator.gameObject.AddComponent<TimeScaleIndieAnimator>();

        GameObject roomClear = obj("roomClearCanvas", ui.transform, Vector2.zero);
        ui.roomClearCanvas = roomClear.AddComponent<Canvas>();
        // status reports roomClear from this activeSelf flag, so the canvas starts hidden.
        roomClear.SetActive(false);
        creditsCanvas = obj("creditsCanvas", ui.transform, Vector2.zero);
        creditsCanvas.AddComponent<Canvas>();
        creditsCanvas.AddComponent<CreditCanvasController>();
        // The canvas stays hidden until the "credits" command activates it.
        creditsCanvas.SetActive(false);
    }

    // Parented before any component is added, so nothing wakes before the scene does.
    private static GameObject obj(string name, Transform parent, Vector2 at)
    {
        GameObject o = new GameObject(name);
        o.transform.parent = parent;
        // The offset is in world axes and the parent's rotation is not applied. For example, door
        // halves at side * 0.75 lie along the unrotated side.
        o.transform.position = (Vector2)parent.position + at;
        return o;
    }

    private GameObject tile(Transform parent, string tag, Vector2 at)
    {
        GameObject t = obj(tag, parent, at);
        // The tag string is used as both name and tag.
        t.tag = tag;
        t.AddComponent<SpriteRenderer>();
        t.AddComponent<SpriteSwapper>().blank = blank;
        return t;
    }

    private void floors(Transform parent, int half)
    {
        for (int x = -half; x <= half; x++)
        {
            for (int y = -half; y <= half; y++)
            {
                // This makes a checkerboard. C#'s % keeps the sign, so (-1 + 0) % 2 is -1, not 0,
                // and that tile still gets Floor_2.
                tile(parent, (x + y) % 2 == 0 ? "Floor_1" : "Floor_2", new Vector2(x, y));
            }
        }
    }

    // The turn that PlayerController's wall checks expect: 0 above the player, 180 below, 90 on
    // its left, -90 on its right.
    private static float facing(Vector2 side) => side.y > 0 ? 0 : side.y < 0 ? 180 : side.x < 0 ? 90 : -90;

    // A wall along the side of a floor that reaches dist from the centre, moved along that side.
    private GameObject wall(Transform parent, string tag, Vector2 side, float dist, float along, float length)
    {
        // The perpendicular (side.y, side.x) is a swap, not a rotation. For up, positive along
        // moves right; for down, it moves left. Split walls sit at ±along, so both orders give the
        // same pair.
        GameObject w = tile(parent, tag, side * (dist + wallThickness / 2) + new Vector2(side.y, side.x) * along);
        w.layer = LayerMask.NameToLayer("Wall");
        w.transform.eulerAngles = new Vector3(0, 0, facing(side));
        // Collider and sprite are sized before rotation, as length by thickness. The turn from
        // facing lays them along the side, so left and right walls end up upright.
        w.AddComponent<BoxCollider2D>().size = new Vector2(length, wallThickness);
        w.GetComponent<SpriteRenderer>().size = new Vector2(length, wallThickness);
        return w;
    }

    private GameObject module(string name, params Vector2[] walls)
    {
        GameObject m = obj(name, prefabs, Vector2.zero);
        floors(m.transform, 1);
        foreach (Vector2 side in walls)
        {
            // The tag number follows facing. Up (0) gives 360/90 % 4 = 0, so Hallway_Wall_1. Left
            // (90) gives 2, down (180) gives 3, and right (-90) gives 270/90 = 3, so 4.
            wall(m.transform, "Hallway_Wall_" + (1 + (int)(facing(side) + 360) / 90 % 4), side, 1.5f, 0, 3);
        }
        return m;
    }

    /// <summary>
    /// A transition leaving in dir: its side walls, the door across its middle, the exit block at
    /// its entry and the covers that an area's fade uses; an area's own transition is also set on
    /// it, as the inspector would.
    /// </summary>
    private GameObject transition(Transform parent, Vector2 dir, Vector2 at, AreaController area)
    {
        GameObject t = obj("transition", parent, at);
        t.tag = "Transition";
        floors(t.transform, 1);
        // Swapping the axes gives a direction across the passage: dir up gives side (1, 0), and
        // dir left gives (0, -1).
        Vector2 side = new Vector2(dir.y, dir.x);
        wall(t.transform, "Hallway_Wall_1", side, 1.5f, 0, 3);
        wall(t.transform, "Hallway_Wall_2", -side, 1.5f, 0, 3);
        // The exit block sits on the entry side, -dir, and keeps the fixed tag Hallway_Wall_3
        // whatever the direction, unlike module's walls.
        GameObject exitBlock = wall(t.transform, "Hallway_Wall_3", -dir, 1.5f, 0, 3);
        exitBlock.name = "exitBlock";
        exitBlock.SetActive(false);

        GameObject door = obj("door", t.transform, Vector2.zero);
        door.layer = LayerMask.NameToLayer("Wall");
        door.transform.eulerAngles = new Vector3(0, 0, facing(dir));
        // A 3 by 0.4 box turned by facing(dir) spans the full 3-unit width of the passage.
        door.AddComponent<BoxCollider2D>().size = new Vector2(3, 0.4f);
        door.AddComponent<AudioSource>().clip = new AudioClip { name = "doorBreak", length = 0.5f };
        DoorController d = door.AddComponent<DoorController>();
        string doorTag = dir == Vector2.up ? "Door_Front" : "Door_Side";
        d.leftDoorSpriteRenderer = tile(door.transform, doorTag, side * -0.75f).GetComponent<SpriteRenderer>();
        d.rightDoorSpriteRenderer = tile(door.transform, doorTag, side * 0.75f).GetComponent<SpriteRenderer>();
        // The shoot-out box lies one unit beyond the door in dir and shares the door's turn.
        GameObject shootOut = obj("splinterShootOutArea", door.transform, dir);
        shootOut.transform.eulerAngles = door.transform.eulerAngles;
        d.splinterShootOutArea = shootOut.AddComponent<BoxCollider2D>();
        d.splinterShootOutArea.size = new Vector2(3, 1);
        d.crackDur = 0.2f;
        // A door copied by Host.copy gets its own array. Its elements stay these same templates,
        // since they lie outside the copied hierarchy.
        d.splinters = splinters;
        d.minSplinterPieces = 3;
        d.maxSplinterPieces = 7;
        d.minSplinterShootOutSpeed = 2;
        d.maxSplinterShootOutSpeed = 5;
        d.splinterShootOutSpreadAngle = 30;

        // Starting state: the cover ahead is opaque black and the one behind is fully transparent.
        // Of the two black blocks, only the one ahead is active.
        SpriteRenderer nextAreaFade = obj("nextAreaFade", t.transform, dir * 1.5f).AddComponent<SpriteRenderer>();
        nextAreaFade.color = Color.black;
        SpriteRenderer prevAreaFade = obj("prevAreaFade", t.transform, dir * -1.5f).AddComponent<SpriteRenderer>();
        prevAreaFade.color = new Color(0, 0, 0, 0);
        GameObject nextAreaBlack = obj("nextAreaBlack", t.transform, dir * 3);
        nextAreaBlack.AddComponent<SpriteRenderer>().color = Color.black;
        GameObject prevAreaBlack = obj("prevAreaBlack", t.transform, dir * -3);
        prevAreaBlack.AddComponent<SpriteRenderer>().color = Color.black;
        prevAreaBlack.SetActive(false);

        // Only an area's own transition fills these fields. When a room template is copied, they
        // are remapped to the copy's own door, covers and block.
        if (area != null)
        {
            area.transition = t;
            area.door = door;
            area.exitBlock = exitBlock;
            area.nextAreaFade = nextAreaFade;
            area.prevAreaFade = prevAreaFade;
            area.nextAreaBlack = nextAreaBlack;
            area.prevAreaBlack = prevAreaBlack;
        }
        return t;
    }

    /// <summary>
    /// An area of (2 half + 1) floor tiles a side, walled but for a gap on its entry side and its
    /// exit, with its transition beyond the exit and the point where generation goes on.
    /// </summary>
    private AreaController area(string name, Transform parent, int half, Vector2 entry, Vector2 exit)
    {
        AreaController a = obj(name, parent, Vector2.zero).AddComponent<AreaController>();
        Transform room = obj("room", a.transform, Vector2.zero).transform;
        room.tag = "Room";
        floors(room, half);
        // Tiles are centred on whole numbers from -half to half, so the floor reaches half + 0.5.
        // half 2 gives 2.5.
        float edge = half + 0.5f;
        foreach (Vector2 side in new[] { Vector2.up, Vector2.down, Vector2.left, Vector2.right })
        {
            // Top and bottom walls get Room_Wall_1, and left and right walls get Room_Wall_2.
            string tag = "Room_Wall_" + (side.y != 0 ? 1 : 2);
            if (side == -entry || side == exit)
            {
                // Two segments of length edge - 1.5, centred at ±(edge + 1.5)/2, leave a gap 3
                // wide around the centre. With half 3 the segments cover 1.5 to 3.5 on each side.
                // That matches the transition's width of 3.
                wall(room, tag, side, edge, -(edge + 1.5f) / 2, edge - 1.5f);
                wall(room, tag, side, edge, (edge + 1.5f) / 2, edge - 1.5f);
            }
            else
            {
                // A full wall runs 2 * edge, which is 5 units for half 2.
                wall(room, tag, side, edge, 0, 2 * edge);
            }
        }
        // The transition's 3 by 3 floor is centred 1.5 beyond the edge, so it starts where the
        // room ends. For half 2 it is centred at 4 and spans 2.5 to 5.5.
        transition(a.transform, exit, exit * (edge + 1.5f), a);
        a.exitDir = exit;
        // This is the far end of the transition: 5.5 for half 2 and 6.5 for half 3.
        a.nextGenPoint = obj("nextGenPoint", a.transform, exit * (edge + 3)).transform;
        return a;
    }

    public void wait(float seconds)
    {
        // Starting at half a frame rounds to the nearest count. wait 1 runs frames while (k +
        // 0.5)/60 < 1, which is 60 frames. wait 0.01 runs 1 frame, and zero or a negative value
        // runs none.
        for (float t = frameLength / 2; t < seconds; t += frameLength)
        {
            Host.Frame(frameLength);
        }
    }

    // Fire1 held at a screen point for one frame.
    public void press(float x, float y)
    {
        Input.mousePosition = new Vector3(x, y);
        // Fire1 is set before the frame, so GetButtonDown holds during it unless the previous
        // frame already held Fire1. A second press in a row is therefore not a new press.
        Input.fire1 = true;
        Host.Frame(frameLength);
    }

    public void release()
    {
        // GetButtonUp holds for this one frame only if Fire1 was held in the frame before.
        Input.fire1 = false;
        Host.Frame(frameLength);
    }

    public void click(float x, float y)
    {
        press(x, y);
        release();
    }

    /// <summary>
    /// One line of what a player would see. The area is the newest one, or the start area before
    /// any is generated.
    /// </summary>
    public string status()
    {
        // currArea is static. Before any area sets it, the start area stands in.
        AreaController area = AreaController.currArea != null ? AreaController.currArea : startArea;
        // A door reference that is gone reads as "broken". Otherwise DoorController.doorBreakable
        // chooses between "breakable" and "closed".
        string door = area == null ? "none" : area.door == null ? "broken"
            : area.door.GetComponent<DoorController>().doorBreakable ? "breakable" : "closed";
        // t is scaled Time.time, so while credits holds timeScale at 0, wait commands leave t
        // unchanged.
        return $"t={Time.time.ToString("F2", CultureInfo.InvariantCulture)} player={(Vector2)player.transform.position} camera={(Vector2)Camera.main.transform.position}"
            + $" arrow={(ArrowController.instance.currArrow != null ? "shown" : "none")}"
            + $" health={UIManager.instance.hudCanvasController.healthText.text} round={(RoundController.instance.roundOngoing ? "on" : "off")}"
            + $" area={(area == null ? "none" : area.name)} enemies={(area == null ? 0 : area.enemyCount)} door={door}"
            + $" effects={Object.FindObjectsOfType<ParticleSystem>().Length} roomClear={(UIManager.instance.roomClearCanvas.gameObject.activeSelf ? "shown" : "hidden")}"
            + $" paused={(GameController.instance.pause ? "yes" : "no")} credits={(creditsCanvas.activeSelf ? "shown" : "hidden")}";
    }
}
