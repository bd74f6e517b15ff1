/*
 * Plays scripted situations in Level_1 against PlayerStateManager and its states: running and
 * jumping, wall runs, the chain of links, the pad, lava, the dead zone and the respawn point,
 * resets with R, layer masks and speed caps. Each test loads the level through Level, which
 * returns its single player, then places the player with Put and steps time with Run or WaitFor
 * before checking state, position and velocity. Moving, Climbing and WallRunning compare the
 * player's current state with its state objects, and Sub reads the moving state's sub-state.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using State = PlayerMovingState.PlayerMoveState;

public class LevelTests : GameTest
{
    static PlayerStateManager Level()
    {
        Load("Level_1");
        return Object.FindObjectOfType<PlayerStateManager>();
    }

    /// <summary>
    /// Teleports the player and sets its rigidbody velocity, zero by default, so each situation
    /// starts at a known spot and speed.
    /// </summary>
    static void Put(PlayerStateManager p, float x, float y, float z, Vector3 velocity = default)
    {
        p.transform.position = new Vector3(x, y, z);
        p.m_playerRigidbody.velocity = velocity;
    }

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f) =>
        Assert.True(Vector3.Distance(expected, actual) < tolerance, $"{actual} is not {expected}");

    /// <summary>
    /// Horizontal speed only: (3, 9, 4) gives 5.
    /// </summary>
    static float Flat(Vector3 v) => new Vector2(v.x, v.z).magnitude;
    /// <summary>
    /// The on-screen speed label, such as "Speed : 7.0".
    /// </summary>
    static string Speed => SpeedTextUi.instance.m_text.text;
    static State Sub(PlayerStateManager p) => p.playerMovingState.m_curState;
    static bool Moving(PlayerStateManager p) => p.m_playerCurrentState == p.playerMovingState;
    static bool Climbing(PlayerStateManager p) => p.m_playerCurrentState == p.pLayerCreepState;
    static bool WallRunning(PlayerStateManager p) => p.m_playerCurrentState == p.playerWallRunningState;

    static void Walk(Func<bool> until)
    {
        Run("press w");
        WaitFor(until);
        Run("release w");
    }

    [Fact]
    public void LevelStartsThePlayerMovingAtItsStartAndTheHubSpawnsOne()
    {
        // The cursor is free before the level loads. Loading spawns a single player named Player
        // at the Start point (0, 1, 0), in the grounded moving state, with the cursor locked and
        // hidden.
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        PlayerStateManager p = Level();
        Assert.Single(Object.FindObjectsOfType<PlayerStateManager>());
        Assert.Equal("Player", p.name);
        Near(new Vector3(0, 1, 0), p.transform.position);
        Assert.True(Moving(p));
        Assert.Equal(State.grounded, Sub(p));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        Assert.Same(Find<Transform>("Start"), p.m_currentSpawnPoint);
        // In the level the scene manager holds no player reference. In the hub it holds the
        // spawned player's state manager, placed at the hub's own Start.
        Assert.Null(SingletonSceneManager.Instance.m_playerRefence);

        Load("Hub");
        p = Assert.Single(Object.FindObjectsOfType<PlayerStateManager>());
        Assert.Same(p, SingletonSceneManager.Instance.m_playerStateManagerReference);
        Near(new Vector3(0, 1, 0), p.transform.position);
        Assert.True(Moving(p));
        Assert.Same(Find<Transform>("Start"), p.m_currentSpawnPoint);
    }

    [Fact]
    public void WRunsAtTheGroundCapDragStopsAndSpaceOrScrollJumpsOnceUntilLanding()
    {
        PlayerStateManager p = Level();
        // Holding W for 0.6 s reaches the ground cap, shown as 7.0, and carries the player more
        // than 3 units forward.
        Run("press w", "wait 0.6");
        Assert.Equal("Speed : 7.0", Speed);
        Assert.True(p.transform.position.z > 3);
        // Once W is released, the rigidbody drag is 5 and the flat speed falls below 0.3 within
        // 0.8 s.
        Run("release w", "wait 0.8");
        Assert.Equal(5f, p.m_playerRigidbody.drag);
        Assert.True(Flat(p.m_playerRigidbody.velocity) < 0.3f);

        Run("tap space", "wait 0.1");
        float up = p.m_playerRigidbody.velocity.y;
        Assert.True(up > 2);
        Assert.Equal(State.jumping, Sub(p));
        // A second Space in the air does not jump again: vertical speed only falls from the first
        // jump's value.
        Run("tap space", "wait 0.04");
        Assert.True(p.m_playerRigidbody.velocity.y < up);

        // After landing, one scroll step jumps like Space.
        WaitFor(() => Sub(p) == State.grounded);
        Run("scroll 1", "wait 0.06");
        Assert.True(p.m_playerRigidbody.velocity.y > 2);
    }

    [Fact]
    public void JumpBesideTheWallRunsAlongItUntilItsEndAndSpaceJumpsOff()
    {
        PlayerStateManager p = Level();
        // A jump at z 44 starts a wall run with gravity off and a velocity of exactly (0, 0, 10).
        Put(p, 0, 1, 44);
        Run("wait 0.06", "tap space");
        Assert.True(WallRunning(p));
        Run("wait 0.1");
        Assert.False(p.m_playerRigidbody.useGravity);
        Near(new Vector3(0, 0, 10), p.m_playerRigidbody.velocity, 0.01f);

        // Past z 48, at the wall's end, the player returns to the moving state with gravity back
        // on. The velocity handed over there is checked at the end of the test.
        WaitFor(() => Moving(p));
        Assert.True(p.transform.position.z > 48);
        Assert.True(p.m_playerRigidbody.useGravity);
        Vector3 handedOver = p.m_playerRigidbody.velocity;

        // Grounds the player at z 20 before the second wall run at z 30, so that jump starts from
        // the ground.
        Put(p, 0, 1, 20);
        WaitFor(() => Sub(p) == State.grounded);
        Put(p, 0, 1, 30);
        Run("tap space");
        Assert.True(WallRunning(p));
        // Space during a wall run jumps off it: away from the wall (x below -3), up (y above 3)
        // and still forward.
        Run("tap space");
        Assert.True(Moving(p));
        Assert.True(p.m_playerRigidbody.useGravity);
        Vector3 v = p.m_playerRigidbody.velocity;
        Assert.True(v.x < -3 && v.y > 3 && v.z > 0, $"wall jump {v}");
        // ExitWallRun pushes along the run at the wall's end; the player should keep going forward.
        Assert.True(handedOver.z > 5, $"velocity {handedOver} at the wall's end");
    }

    [Fact]
    public void TheChainHoldsThePlayerWhoLeapsOffNotAgainBeforeLandingAndRPutsItsLinksBack()
    {
        PlayerStateManager p = Level();
        CreepCreator chain = Find<CreepCreator>("Chain");
        // Sorted top down, the chain's three links hang at y 4, 2.5 and 1 on z 64, 1.5 apart, each
        // jointed to its parent's rigidbody.
        CreepTrigger[] links = Object.FindObjectsOfType<CreepTrigger>().OrderByDescending(l => l.transform.position.y).ToArray();
        Assert.Equal(3, links.Length);
        for (int i = 0; i < links.Length; i++)
        {
            Near(new Vector3(0, 4 - 1.5f * i, 64), links[i].transform.position, 0.001f);
            Assert.Same(chain, links[i].m_parent);
            Assert.Same(links[i].transform.parent.GetComponent<Rigidbody>(), links[i].GetComponent<ConfigurableJoint>().connectedBody);
        }

        // Walking forward from z 61.5 reaches the lowest link. While held, the player stays still
        // for 0.3 s without gravity.
        Put(p, 0, 1, 61.5f);
        Walk(() => Climbing(p));
        Vector3 held = p.transform.position;
        Run("wait 0.3");
        Near(held, p.transform.position, 0.001f);
        Assert.False(p.m_playerRigidbody.useGravity);
        // Space leaps off the link with upward and forward speeds above 3.
        Run("tap space");
        Assert.True(Moving(p));
        Assert.True(p.m_playerRigidbody.velocity.y > 3 && p.m_playerRigidbody.velocity.z > 3);

        // The top link, in the air: after a leap the chain is not taken again until the player lands.
        Run("wait 0.4");
        Put(p, 0, 4, 64);
        Run("wait 0.04");
        Assert.True(Climbing(p));
        // After this leap, m_canGetCreep is already true 0.4 s later, yet the top link is taken
        // only after the player has stood on the ground at z 60.
        Run("tap space", "wait 0.4");
        Assert.True(p.m_canGetCreep);
        Put(p, 0, 4, 64);
        Run("wait 0.04");
        Assert.True(Moving(p));
        Put(p, 0, 1, 60);
        Run("wait 0.1");
        Put(p, 0, 4, 64);
        Run("wait 0.04");
        Assert.True(Climbing(p));

        Run("tap space");
        // Sets every link moving at 2 along z to swing the chain. R then returns each link to its
        // starting position within a thousandth.
        foreach (CreepTrigger link in links) link.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 2); // the chain swings
        Run("wait 0.2", "tap r");
        for (int i = 0; i < links.Length; i++)
            Near(new Vector3(0, 4 - 1.5f * i, 64), links[i].transform.position, 0.001f);
    }

    [Fact]
    public void PadLaunchesLavaAndDeadZoneSendBackToTheSpawnWhichTheRespawnPointMoves()
    {
        PlayerStateManager p = Level();
        // The pad near z 4.4 on x -4 launches the player upward at more than 5.
        Put(p, -4, 1, 4.4f);
        Walk(() => Sub(p) == State.propulsed);
        Assert.True(p.m_playerRigidbody.velocity.y > 5);

        // Lava near z 18.4 on x -4 sends the player back to Start at (0, 1, 0). The wait ends as
        // soon as x is exactly 0, the spawn's x.
        Put(p, -4, 1, 18.4f);
        Walk(() => p.transform.position.x == 0);
        Near(new Vector3(0, 1, 0), p.transform.position, 0.2f);
        Assert.True(Moving(p));

        // Walking through the respawn point near z 12.4 makes SpawnPoint, at (0, 1, 14), the
        // current spawn.
        Put(p, 0, 1, 12.4f);
        Walk(() => p.m_currentSpawnPoint.name == "SpawnPoint");
        Near(new Vector3(0, 1, 14), p.m_currentSpawnPoint.position);

        // From then on, both lava and the dead zone near z 32.4 send the player to (0, 1, 14).
        Put(p, -4, 1, 18.4f);
        Walk(() => p.transform.position.x == 0);
        Near(new Vector3(0, 1, 14), p.transform.position, 0.2f);

        Put(p, -4, 1, 32.4f);
        Walk(() => p.transform.position.x == 0);
        Near(new Vector3(0, 1, 14), p.transform.position, 0.2f);
    }

    [Fact]
    public void RSendsBackToTheSpawnWithTheStartRotationAndNoVelocityAndRaisesTheReset()
    {
        PlayerStateManager p = Level();
        int resets = 0;
        // The handler is removed in finally, so the static event keeps no counter into later
        // tests.
        PlayerStateManager.OnResetTimer count = () => resets++;
        PlayerStateManager.onResetTimer += count;
        try
        {
            // Moving and turning first makes the reset visible: the player ends more than 1 unit
            // from the start and more than 30 degrees turned.
            Run("press w", "mouse 60 0", "wait 0.4", "release w");
            Assert.True(Vector3.Distance(new Vector3(0, 1, 0), p.transform.position) > 1);
            Assert.True(Quaternion.Angle(Quaternion.identity, p.transform.rotation) > 30);
            // R moves the player back at once with zero velocity. A frame later the rotation and
            // orientation are back to identity, and the reset event has fired exactly once.
            Run("tap r");
            Near(new Vector3(0, 1, 0), p.transform.position, 0.001f);
            Assert.Equal(Vector3.zero, p.m_playerRigidbody.velocity);
            Run("wait 0.04");
            Assert.True(Quaternion.Angle(Quaternion.identity, p.transform.rotation) < 0.1f);
            Assert.True(Quaternion.Angle(Quaternion.identity, p.m_orientation.rotation) < 0.1f);
            Assert.True(Moving(p));
            Assert.Equal(1, resets);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        }
        finally
        {
            PlayerStateManager.onResetTimer -= count;
        }
    }

    [Fact]
    public void PadDeadZoneAndRespawnPointTakeMasksHoldingThePlayerLayerAndLavaOnlyLayer3()
    {
        PlayerStateManager p = Level();
        Transform start = p.m_currentSpawnPoint;
        // Touch puts the player on a trigger and checks that nothing happened: no launch, an
        // unchanged x (so no teleport) and an unchanged spawn.
        void Touch(float x, float z)
        {
            Put(p, x, 1, z);
            Run("wait 0.04");
            Assert.NotEqual(State.propulsed, Sub(p));
            Assert.Equal(x, p.transform.position.x);
            Assert.Same(start, p.m_currentSpawnPoint);
        }

        // On layer 0, the pad, respawn point, dead zone and lava all ignore the player.
        p.gameObject.layer = 0;
        Touch(-4, 6);
        Touch(0, 14);
        Touch(-4, 34);
        Touch(-4, 20);

        p.gameObject.layer = 3;
        // The mask holds layers 3 and 6, value 8 + 64 = 72. With the player on layer 3, the pad,
        // respawn point and dead zone then react.
        LayerMask two = (1 << 3) | (1 << 6);
        Find<Pad>("Pad").m_targetLayer = two;
        Host.SetField(Find<DeadZoneScript>("DeadZone"), "targetMask", two);
        Host.SetField(Find<RespawnPoint>("RespawnPoint"), "targetMask", two);
        Put(p, -4, 1, 6);
        Run("wait 0.04");
        Assert.Equal(State.propulsed, Sub(p));
        Put(p, 0, 1, 14);
        Run("wait 0.04");
        Assert.Equal("SpawnPoint", p.m_currentSpawnPoint.name);
        Put(p, -4, 1, 34);
        Run("wait 0.04");
        Near(new Vector3(0, 1, 14), p.transform.position);
    }

    [Fact]
    public void WithoutTheSceneManagerRAndTheDeadZoneSendTheSpawnlessPlayerAboveTheOrigin()
    {
        PlayerStateManager p = Level();
        Find<SingletonSceneManager>("SingletonSceneManager").gameObject.SetActive(false);
        // With no manager and no spawn point, R puts the player at (0, 2, 0) with zero velocity
        // and sets the timer label back to "0s". The dead zone sends the player there too.
        p.m_currentSpawnPoint = null; // as Start leaves it in a scene without the manager
        Put(p, 0, 1, 10, new Vector3(0, 0, 5));
        Run("tap r");
        Near(new Vector3(0, 2, 0), p.transform.position, 0.001f);
        Assert.Equal(Vector3.zero, p.m_playerRigidbody.velocity);
        Assert.Equal("0s", Find<TMPro.TextMeshProUGUI>("Timer").text);

        Put(p, -4, 1, 34);
        Run("wait 0.04");
        Near(new Vector3(0, 2, 0), p.transform.position, 0.1f);
    }

    [Fact]
    public void ALinkWithoutARigidbodyIsNotTakenAndLeavesTheChainFree()
    {
        PlayerStateManager p = Level();
        // A trigger link with CreepTrigger and a parent chain but no Rigidbody. Touching it leaves
        // the player moving with no m_lastCreep, and the real chain can still be climbed
        // afterwards.
        GameObject loose = new GameObject("LooseLink");
        loose.transform.position = new Vector3(0, 1, 10);
        loose.AddComponent<BoxCollider>().isTrigger = true;
        loose.AddComponent<CreepTrigger>().m_parent = Find<CreepCreator>("Chain");
        Put(p, 0, 1, 10);
        Run("wait 0.04");
        Assert.True(Moving(p));
        Assert.Null(p.m_lastCreep);

        Put(p, 0, 1, 61.5f);
        Walk(() => Climbing(p));
    }

    [Fact]
    public void AWallJumpBlocksTheNextWallRunForItsCooldown()
    {
        PlayerStateManager p = Level();
        // Placed in the air at (0, 3, 32), the player starts a wall run within 0.06 s without any
        // input.
        Put(p, 0, 3, 32);
        Run("wait 0.06");
        Assert.True(WallRunning(p));
        Run("tap space");
        Assert.True(Moving(p));

        // After the wall jump, putting the player back at the same spot gives no wall run 0.1 s or
        // 0.6 s later. Only after a further 0.2 s does one start again.
        Put(p, 0, 3, 32);
        Run("wait 0.1");
        Assert.True(Moving(p));
        Run("wait 0.4");
        Put(p, 0, 3, 32);
        Run("wait 0.1");
        Assert.True(Moving(p));
        Run("wait 0.2");
        Put(p, 0, 3, 32);
        WaitFor(() => WallRunning(p));
    }

    [Fact]
    public void NoLinkIsTakenUntilTheCreepCooldownHasPassedSinceLeaving()
    {
        PlayerStateManager p = Level();
        Put(p, 0, 1, 60);
        // The cooldown timer also runs while the player is on no link; take one late in its cycle.
        WaitFor(() => p.m_timerToGetCreep >= 0.24f);
        // Taken while the timer is at least 0.24, the lowest link still holds the player.
        Put(p, 0, 1, 64);
        Run("wait 0.02");
        Assert.True(Climbing(p));
        Run("tap space");
        Assert.True(Moving(p));
        Assert.Null(p.m_lastCreepJumped); // landed at once from the lowest link

        // After 0.06 s on the ground, a link offered about 0.12 s after leaving must be refused.
        // After 0.3 s away, it is taken.
        Put(p, 0, 1, 60);
        Run("wait 0.06");
        Put(p, 0, 2.5f, 64);
        Run("wait 0.04");
        Assert.True(Moving(p), "a link was taken 0.12 s after leaving one (cooldown 0.3 s)");

        Put(p, 0, 1, 60);
        Run("wait 0.3");
        Put(p, 0, 2.5f, 64);
        Run("wait 0.04");
        Assert.True(Climbing(p));
    }

    [Fact]
    public void TheGroundAndAirCapsLimitOnlyTheFlatSpeed()
    {
        PlayerStateManager p = Level();
        // In the air the flat speed is capped at 8 while the vertical speed stays near 6. So (0,
        // 6, 20) becomes about (0, 6, 8), shown as 10.0 because sqrt(36 + 64) = 10.
        Put(p, 0, 10, 10, new Vector3(0, 6, 20));
        Run("wait 0.02");
        Assert.Equal("Speed : 10.0", Speed);
        Assert.Equal(8f, Flat(p.m_playerRigidbody.velocity), 2);
        Assert.True(p.m_playerRigidbody.velocity.y > 5.7f);

        // On the ground the cap is 7, so a sideways speed of 20 is shown as 7.0.
        Put(p, 0, 1, 10, new Vector3(20, 0, 0));
        Run("wait 0.02");
        Assert.Equal("Speed : 7.0", Speed);
    }
}
