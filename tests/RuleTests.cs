using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that play rests on, on the example's scene: the wall correction of an aim, the
/// corridor's path, the door line of an area and its count of enemies.
/// </summary>
public class RuleTests : Play
{
    [Fact]
    public void wallCorrectionStopsTheHitboxEdgeOnlyAtWallsThatTheTargetCrosses()
    {
        aim(-3, 1);
        near(new Vector2(-2.1f, 1), arrowEnd());
        aim(0, -3);
        near(new Vector2(0, -2.1f), arrowEnd());
        aim(2, -1);
        near(new Vector2(2, -1), arrowEnd());
    }

    [Fact]
    public void atAnOutwardCornerOnlyTheWallNearerTheTargetStopsIt()
    {
        // Past the start area's top wall into the transition, whose side wall is nearer the target.
        aim(-2, 3.5f);
        near(new Vector2(-1.1f, 3.5f), arrowEnd());
        // An inward corner: both walls stop it.
        aim(2.2f, 2.7f);
        near(new Vector2(2.1f, 2.1f), arrowEnd());
    }

    [Fact]
    public void theCorridorNeverTurnsBack()
    {
        for (int area = 0; area < 6; area++)
        {
            LevelGenController.instance.generate();
            if (AreaController.currArea.name != "corridor(Clone)")
            {
                continue;
            }
            List<Vector2> path = AreaController.currArea.transform.Cast<Transform>().Select(m => (Vector2)m.position).ToList();
            Vector2 last = Vector2.up;
            for (int i = 1; i < path.Count; i++)
            {
                Vector2 step = (path[i] - path[i - 1]).normalized;
                Assert.True(step == Vector2.up || step == Vector2.left || step == Vector2.right, $"step {step}");
                Assert.True(step != -last, $"{last} then {step}");
                last = step;
            }
        }
    }

    [Fact]
    public void theAreaIsLeftOnlyPastTheDoorLineAndWithinItsSides()
    {
        foreach (Vector2 outside in new[] { new Vector2(0, 3.35f), new Vector2(-1.5f, 3.6f), new Vector2(1.55f, 3.6f) })
        {
            scene.player.transform.position = outside;
            scene.wait(0.1f);
            Assert.True(AreaController.currArea == null, $"left from {outside}");
        }
        scene.player.transform.position = new Vector2(1.45f, 3.45f);
        scene.wait(0.1f);
        Assert.False(AreaController.currArea == null);
    }

    [Fact]
    public void theDoorOpensOnlyWhenTheCountReachesZero()
    {
        LevelGenController.instance.generate();
        scene.wait(Scene.frameLength);
        AreaController area = AreaController.currArea;
        for (int left = area.enemyCount; left > 0; left--)
        {
            area.enemyDead();
        }
        UIManager.instance.roomClearCanvas.gameObject.SetActive(false);
        area.enemyDead();
        Assert.False(UIManager.instance.roomClearCanvas.gameObject.activeSelf);
    }
}
