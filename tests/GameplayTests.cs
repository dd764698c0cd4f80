/*
 * Each test plays the example's scene from a fresh Play instance, which xUnit creates per test.
 * The scene is rebuilt with Random seeded to 7, one frame is run, and saves go to a new empty
 * folder, so the load test first sees no save file. Input goes in as screen presses aimed at world
 * points, time moves on through scene.wait, and the checks read public state on singletons such as
 * ArrowController.instance and AreaController.currArea. Tests that rebuild the scene call
 * RoundController.instance.endRound first, and the next build reads back what that call saved.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

/// <summary>
/// What the game does, one test each, on the example's scene. The start area is 5 tiles a side
/// around the player at the origin, its walls' faces at 2.5, with its door at (0, 4) in a
/// transition 3 wide.
/// </summary>
public class GameplayTests : Play
{
    [Fact]
    public void aimDrawsAnArrowCappedAtMaxChargeDistAndStoppedByWalls()
    {
        // Aiming 10 up ends the arrow at y 4. Aiming 10 right ends it at x 2.1, which is 0.4 short
        // of the wall face at 2.5, so the arrow stops before the wall instead of reaching the
        // aimed point.
        aim(0, 10);
        near(new Vector2(0, 4), arrowEnd());
        aim(10, 0);
        near(new Vector2(2.1f, 0), arrowEnd());
    }

    [Fact]
    public void releaseDashesToTheAimedPointAndBeginsTheRound()
    {
        // The target lies left of the player, so after the dash the player's x scale must be -1.
        // The arrow must be gone and the round begun as soon as the button is released, before any
        // time passes.
        aim(-1, 2);
        scene.release();
        Assert.True(ArrowController.instance.currArrow == null);
        Assert.True(RoundController.instance.roundOngoing);
        Assert.Contains(scene.player.gameObject.GetComponentsInChildren<AudioSource>(), a => a.clip.name == "attack" && a.isPlaying);
        // 1.5 seconds is taken as long enough for the dash to finish, since near then allows only
        // 0.01 of error.
        scene.wait(1.5f);
        near(new Vector2(-1, 2), player);
        Assert.Equal(-1, scene.player.transform.localScale.x);
        // Casting to Vector2 drops the camera's z, so only the camera's x and y must be within 0.1
        // of the player.
        Assert.True(((Vector2)Camera.main.transform.position - player).magnitude < 0.1f);
    }

    [Fact]
    public void aPressOnAButtonNeitherAimsNorDashesUntilReleased()
    {
        // The test treats this screen pixel as lying on a button. The aim that follows is pressed
        // while that first press is still held, and it must draw no arrow.
        scene.press(760, 560);
        aim(1, 1);
        Assert.True(ArrowController.instance.currArrow == null);
        scene.release();
        // After the release and a wait of one second, the player must still be at the origin with
        // no round begun, so that release caused no dash.
        scene.wait(1);
        near(Vector2.zero, player);
        Assert.False(RoundController.instance.roundOngoing);
        // A later press away from the button must dash as usual.
        dash(1, 1);
        near(new Vector2(1, 1), player);
    }

    [Fact]
    public void generateBuildsACorridorThenARoomWithEnemiesOnTheirFloors()
    {
        LevelGenController gen = LevelGenController.instance;
        gen.generate();
        AreaController corridor = AreaController.currArea;
        // The corridor's first child must sit at (0, 7), above the start area's door at (0, 4).
        near(new Vector2(0, 7), corridor.transform.Cast<Transform>().First().position);
        Assert.Equal("Transition", corridor.transition.tag);
        Assert.NotNull(corridor.door.GetComponent<DoorController>());
        gen.generate();
        AreaController room = AreaController.currArea;
        // The room prefab follows the corridor's exit direction: up gives roomUp, left gives
        // roomLeft, and any other direction gives roomRight. After the room is built, the
        // generator must stand on the room's nextGenPoint.
        Assert.Equal(corridor.exitDir == Vector2.up ? "roomUp(Clone)" : corridor.exitDir == Vector2.left ? "roomLeft(Clone)" : "roomRight(Clone)", room.name);
        near(room.nextGenPoint.position, gen.transform.position);

        // Assert.Contains uses the exact Vector2.Equals and not the tolerant ==, so each enemy
        // must stand on exactly the position of a tile whose tag starts with Floor.
        Vector2[] floors = Object.FindObjectsOfType<SpriteSwapper>().Where(t => t.tag.StartsWith("Floor")).Select(t => (Vector2)t.transform.position).ToArray();
        Vector2[] enemies = Object.FindObjectsOfType<SpriteRenderer>().Where(e => e.name.EndsWith("Enemy(Clone)")).Select(e => (Vector2)e.transform.position).ToArray();
        Assert.True(corridor.enemyCount >= 1 && room.enemyCount >= 1);
        Assert.Equal(corridor.enemyCount + room.enemyCount, enemies.Length);
        Assert.All(enemies, e => Assert.Contains(e, floors));
        // After four areas in all, the shooter spawn percentage must read 40.
        gen.generate();
        gen.generate();
        Assert.Equal(40, gen.shooterEnemySpawnPerc);
    }

    [Fact]
    public void passingTheBrokenDoorLineBuildsTheNextAreaAndFadesTheOldOneOut()
    {
        AreaController start = scene.startArea;
        DoorController door = start.door.GetComponent<DoorController>();
        // The dash aims straight at the door. The loop below has no limit and ends only once some
        // area has become current, one frame at a time.
        aim(0, 4);
        scene.release();
        while (AreaController.currArea == null)
        {
            scene.wait(Scene.frameLength);
        }
        AreaController next = AreaController.currArea;
        Assert.True(start.exitBlock.activeSelf);
        Assert.Equal("dungeon_door_front_crack", door.leftDoorSpriteRenderer.sprite.name);
        Assert.True(door.GetComponent<AudioSource>().isPlaying);
        // Once the next area is built, the start area's transition must hang under that area.
        Assert.Same(next.transform, start.transition.transform.parent);
        scene.wait(0.3f);
        Rigidbody2D[] splinters = next.gameObject.GetComponentsInChildren<Rigidbody2D>();
        // InRange is inclusive, so the splinter count runs from minSplinterPieces to
        // maxSplinterPieces - 1. Each splinter must move upward at no less than
        // minSplinterShootOutSpeed.
        Assert.InRange(splinters.Length, door.minSplinterPieces, door.maxSplinterPieces - 1);
        Assert.All(splinters, s => Assert.True(s.velocity.y > 0 && s.velocity.magnitude >= door.minSplinterShootOutSpeed));
        Assert.All(splinters, s => Assert.StartsWith("general_splinter_", s.GetComponent<SpriteRenderer>().sprite.name));
        // Both objects still exist 0.3 seconds after the break. One second later they compare
        // equal to null, since a destroyed object equals null.
        Assert.True(door != null && start != null);
        scene.wait(1);
        Assert.True(door == null && start == null);
    }

    [Fact]
    public void theLastEnemyDeadMakesTheDoorBreakableAndShowsRoomClear()
    {
        LevelGenController.instance.generate();
        // One frame is run after generate before the new area's door is read.
        scene.wait(Scene.frameLength);
        AreaController area = AreaController.currArea;
        DoorController door = area.door.GetComponent<DoorController>();
        // This calls enemyDead one time fewer than enemyCount. With 3 enemies it runs twice, which
        // leaves the last kill to the call below.
        for (int left = area.enemyCount; left > 1; left--)
        {
            area.enemyDead();
        }
        Assert.False(door.doorBreakable);
        Assert.False(UIManager.instance.roomClearCanvas.gameObject.activeSelf);
        area.enemyDead();
        Assert.True(door.doorBreakable);
        // When the door becomes breakable it must also be on the Default layer.
        Assert.Equal((int)Layer.Default, door.gameObject.layer);
        Assert.True(UIManager.instance.roomClearCanvas.gameObject.activeSelf);
    }

    [Fact]
    public void aHitHurtsFlashesKnocksBackAndTheKillingHitEndsTheRound()
    {
        // The dash comes first, so that the hits land during a round.
        dash(0, 1);
        PlayerController p = scene.player;
        // One damage must bring the health text from 3 to 2. It must also tint the sprite with
        // invulColor, play the hit sound and leave exactly one particle system.
        p.hit(1, new Vector2(1, 1), new Vector2(1, 1));
        Assert.Equal("2", UIManager.instance.hudCanvasController.healthText.text);
        Assert.Equal(p.invulColor, p.playerCharTransform.GetComponent<SpriteRenderer>().color);
        Assert.Contains(p.gameObject.GetComponentsInChildren<AudioSource>(), a => a.clip.name == "hit" && a.isPlaying);
        Assert.Single(Object.FindObjectsOfType<ParticleSystem>());
        scene.wait(0.3f);
        // 0.3 seconds after the hit, the player's x must lie between -0.9 and -0.7.
        Assert.InRange(player.x, -0.9f, -0.7f);
        // A second hit during the tint must leave health at 2.
        p.hit(1, Vector2.zero, Vector2.zero);
        Assert.Equal(2, p.health);
        scene.wait(1);
        Assert.Empty(Object.FindObjectsOfType<ParticleSystem>());
        // Five damage against 2 health must stop at 0 rather than going negative. It must also end
        // the round and write save.dat.
        p.hit(5, Vector2.zero, Vector2.zero);
        Assert.Equal(0, p.health);
        Assert.False(RoundController.instance.roundOngoing);
        Assert.True(File.Exists(Path.Combine(saveFolder, "save.dat")));
    }

    [Fact]
    public void progressIsLoadedAtStartAndSavedWhenTheRoundEnds()
    {
        GameController game = GameController.instance;
        // With an empty save folder, the build must start from these defaults.
        Assert.Equal((0, true, true, 0, "hat_cap"), (game.highscore, game.playSfx, game.playMusic, game.numOfCoins, game.hatEquipped));
        Assert.Equal(new[] { "hat_cap" }, game.hatOwned);
        game.highscore = 9;
        game.playMusic = false;
        game.numOfCoins = 12;
        // The owned and equipped hats are set to null before saving, and after the rebuild they
        // must come back as the default cap. The other changed values must come back as set, while
        // playSfx keeps its default.
        game.hatOwned = null;
        game.hatEquipped = null;
        RoundController.instance.endRound();
        scene = Scene.build();
        game = GameController.instance;
        Assert.Equal((9, true, false, 12, "hat_cap"), (game.highscore, game.playSfx, game.playMusic, game.numOfCoins, game.hatEquipped));
        Assert.Equal(new[] { "hat_cap" }, game.hatOwned);

        // This overwrites the save with a serialized System.Version, which is not the game's save
        // data. The next build must then throw SerializationException.
        using (FileStream file = File.Create(Path.Combine(saveFolder, "save.dat")))
        {
            new BinaryFormatter().Serialize(file, new System.Version(1, 2));
        }
        Assert.Throws<SerializationException>(() => Scene.build());
    }

    [Fact]
    public void everyTileShowsTheThemeSpriteFadingInFromBlack()
    {
        SpriteSwapper[] tiles = Object.FindObjectsOfType<SpriteSwapper>();
        // Every tile must show a sprite named dungeon_ something, and the swap table must map the
        // key Splinter_9 to general_splinter_9.
        Assert.All(tiles, t => Assert.StartsWith("dungeon_", t.GetComponent<SpriteRenderer>().sprite.name));
        Assert.Equal("general_splinter_9", SpriteSwapper.spriteSwapDict["Splinter_9"].name);
        SpriteRenderer[] covers = Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name == "blank(Clone)").ToArray();
        // Each tile gets one black blank(Clone) cover, and every cover must be gone 1.2 seconds
        // later.
        Assert.Equal(tiles.Length, covers.Length);
        Assert.All(covers, c => Assert.Equal(Color.black, c.color));
        scene.wait(1.2f);
        Assert.DoesNotContain(Object.FindObjectsOfType<SpriteRenderer>(), r => r.name == "blank(Clone)");
    }

    [Fact]
    public void theEquippedHatShowsOnThePlayer()
    {
        // The cap shows by default. Equipping the crown and ending the round saves that choice,
        // and the rebuilt scene shows the crown after one frame.
        Assert.Equal("hat_cap", scene.player.playerHatSpriteRenderer.sprite.name);
        GameController.instance.hatEquipped = "hat_crown";
        RoundController.instance.endRound();
        scene = Scene.build();
        scene.wait(Scene.frameLength);
        Assert.Equal("hat_crown", scene.player.playerHatSpriteRenderer.sprite.name);
    }

    [Fact]
    public void closingTheCreditsResumesPlayAndHidesThem()
    {
        // This pauses the game, stops time and shows the credits. Closing the credits must undo
        // all three.
        GameController.instance.pause = true;
        Time.timeScale = 0;
        scene.creditsCanvas.SetActive(true);
        scene.creditsCanvas.GetComponent<CreditCanvasController>().closeCreditsCanvas();
        Assert.False(GameController.instance.pause);
        Assert.Equal(1, Time.timeScale);
        Assert.False(scene.creditsCanvas.activeSelf);
        // Dashing afterwards checks that input drives the player again.
        dash(0, 1);
        near(new Vector2(0, 1), player);
    }

    [Fact]
    public void aTimeScaleIndependentAnimatorKeepsAnimatingWhilePaused()
    {
        // Half a second is played first so that both animators are running. With the time scale at
        // 0, a one second wait must move the coin animator's clock by 1, to three decimal places,
        // and leave the player animator's clock as it was.
        scene.wait(0.5f);
        Animator playerAnimator = scene.player.GetComponent<Animator>();
        float coin = scene.coinAnimator.clock, other = playerAnimator.clock;
        Time.timeScale = 0;
        scene.wait(1);
        Assert.Equal(coin + 1, scene.coinAnimator.clock, 3);
        Assert.Equal(other, playerAnimator.clock);
    }
}
