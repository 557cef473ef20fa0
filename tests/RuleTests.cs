/*
 * Checks the state machine base, the enemies' distance bands, the guns' lead arithmetic and the
 * camera's pitch limits through the host's Play and Shell helpers. A Recorder writes its name and
 * each Enter, Execute and Exit call into a shared list. Machine registers one Recorder per Phase
 * value in enum order, so the list shows which state a Phase picked and the order of the calls.
 * The band tests move one enemy along x with At and read its state after a single frame.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

/// <summary>State changes, distance bands, lead prediction and the camera clamp.</summary>
public class RuleTests
{
    public enum Phase { A, B }

    class Recorder : State<List<string>>
    {
        readonly string name;
        public Recorder(List<string> log, string name) : base(log) { this.name = name; }
        public override void Enter() => owner.Add(name + ".Enter");
        public override void Execute() => owner.Add(name + ".Execute");
        public override void Exit() => owner.Add(name + ".Exit");
    }

    class Machine : StatefulObjectBase<List<string>, Phase>
    {
        public void Initialize(List<string> log)
        {
            // These adds follow the Phase enum order, A at index 0 and B at index 1, since
            // ChangeState picks the entry its enum value indexes.
            stateList.Add(new Recorder(log, "A"));
            stateList.Add(new Recorder(log, "B"));
            stateMachine = new StateMachine<List<string>>();
        }
    }

    [Fact]
    public void AStateChangeExitsTheOldStateThenEntersTheOneItsEnumValueIndexes()
    {
        var log = new List<string>();
        var machine = new GameObject("Machine").AddComponent<Machine>();
        machine.ChangeState(Phase.B);
        // A change made before Initialize, with no states and no machine, leaves the log empty and
        // does not fail.
        Assert.Empty(log);
        machine.Initialize(log);
        machine.ChangeState(Phase.B);
        machine.ChangeState(Phase.A);
        machine.Update();
        // Changing to A exits B before A enters, and Update runs only the current state's Execute.
        Assert.Equal(new[] { "B.Enter", "B.Exit", "A.Enter", "A.Execute" }, log);
        Assert.True(machine.IsCurrentState(Phase.A));
    }

    /// <summary>
    /// The enemy is put the given distance from the robot along x, and one frame lets it pick its
    /// state from the new distance.
    /// </summary>
    static void At<T>(T enemy, float distance) where T : Component
    {
        enemy.transform.position = Play.Robot.transform.position + new Vector3(distance, 0, 0);
        Play.Run("frames 1");
    }

    [Fact]
    public void TanksPickTheirStateByDistanceBand()
    {
        Play.Stage(1);
        var tank = Play.Nearest(Play.Robot.transform.position).GetComponent<NavTank1>();
        // The jump from 10 back to 90 goes straight to WAIT, with no pass through the middle
        // bands.
        foreach (var (distance, state) in new[] { (100f, NavTank1State.WAIT), (60f, NavTank1State.PURSUIT), (30f, NavTank1State.SHOT), (10f, NavTank1State.ESCAPE), (90f, NavTank1State.WAIT) })
        {
            At(tank, distance);
            Assert.True(tank.IsCurrentState(state), $"{distance}: {state}");
        }

        // The Sandbox scene holds the NavTank, TankEnemy and TurretEnemy, whose bands are a few
        // units wide instead of tens.
        Play.Run("scene Sandbox");
        var navTank = Shell.Find("NavTank").GetComponent<NavTank>();
        foreach (var (distance, state) in new[] { (5f, NavTankState.SHOT), (3f, NavTankState.ESCAPE), (20f, NavTankState.PURSUIT) })
        {
            At(navTank, distance);
            Assert.True(navTank.IsCurrentState(state), $"{distance}: {state}");
        }
        var tankEnemy = Shell.Find("TankEnemy").GetComponent<TankEnemy>();
        foreach (var (distance, state) in new[] { (6f, TankState.SHOT), (3f, TankState.ESCAPE), (20f, TankState.PURSUIT) })
        {
            At(tankEnemy, distance);
            Assert.True(tankEnemy.IsCurrentState(state), $"{distance}: {state}");
        }
        var turret = Shell.Find("TurretEnemy").GetComponent<TurretEnemy>();
        foreach (var (distance, state) in new[] { (6f, TurretState.SHOT), (20f, TurretState.WAIT) })
        {
            At(turret, distance);
            Assert.True(turret.IsCurrentState(state), $"{distance}: {state}");
        }
    }

    [Fact]
    public void TheBossShootsUntilItsOuterLevelAndFleesClose()
    {
        var boss = Play.BossAfterTheLastTank();
        // The boss stays inactive for its first 3 seconds, so this wait lets it take up its
        // states.
        Play.Seconds(3.1f);
        var nav = boss.GetComponent<NavBoss>();
        // At 45 the boss gives SHOT when it is already shooting, but PURSUIT after 55 has sent it
        // chasing. Once it shoots, it keeps shooting out to a farther distance than the one where
        // it starts.
        foreach (var (distance, state) in new[] { (60f, NavBossState.PURSUIT), (30f, NavBossState.SHOT), (45f, NavBossState.SHOT), (55f, NavBossState.PURSUIT), (45f, NavBossState.PURSUIT), (5f, NavBossState.ESCAPE), (60f, NavBossState.PURSUIT) })
        {
            At(nav, distance);
            Assert.True(nav.IsCurrentState(state), $"{distance}: {state}");
        }
        Assert.Equal(4, boss.GetComponent<UnityEngine.AI.NavMeshAgent>().speed);
    }

    [Fact]
    public void GunsLeadAMovingTargetByTheSmallestNonNegativeRoot()
    {
        var go = new GameObject("Guns");
        var gun = go.AddComponent<GunWeapon>();
        var shotGun = go.AddComponent<ShotGun>();
        var bossGun = go.AddComponent<BossGun>();
        foreach (var plusMin in new System.Func<float, float, float>[] { gun.PlusMin, shotGun.PlusMin, bossGun.PlusMin })
        {
            // Each PlusMin gives the smaller of two non-negative roots, the only non-negative one
            // when the other is negative, and 0 when both are negative.
            Assert.Equal(3, plusMin(-1, 3));
            Assert.Equal(3, plusMin(3, -1));
            Assert.Equal(2, plusMin(2, 3));
            Assert.Equal(2, plusMin(3, 2));
            Assert.Equal(0, plusMin(-1, -2));
        }
        Vector3 target = new Vector3(10, 0, 20);
        foreach (var predict in new System.Func<Vector3, Vector3, Vector3, float, Vector3>[] { gun.LinePrediction2, shotGun.LinePrediction2 })
        {
            Assert.Equal(target, predict(Vector3.zero, target, target, 100));
            // 100 units a second is 100/60 a frame; the target moves 1 a frame along x.
            Vector3 aim = predict(Vector3.zero, target, target - new Vector3(1, 0, 0), 100);
            // The target moves +1 on x each frame, so aim.x - target.x counts the frames to
            // impact. A bullet covering 100/60 a frame travels that many frames times 100/60,
            // which is the aim point's distance from the origin.
            float frames = aim.x - target.x;
            Assert.True(frames > 0);
            Assert.Equal(100 / 60f * frames, aim.magnitude, 2);
        }
    }

    [Fact]
    public void TheCameraPitchStaysBetween60UpAnd40Down()
    {
        Play.Stage(1);
        Transform camera = Shell.Find("Player/Camera").transform;
        Play.Run("axis 1pCameraV 1");
        Play.Seconds(2);
        // Holding the stick down for 2 seconds pitches the camera to its 40 degree limit, while
        // its yaw stays at 180.
        Assert.Equal(40, camera.localRotation.eulerAngles.x, 1);
        Assert.Equal(180, camera.localRotation.eulerAngles.y, 1);
        Play.Run("axis 1pCameraV -1");
        Play.Seconds(4);
        // 300 is -60 in the 0 to 360 euler range, the 60 degree upward limit reached after 4
        // seconds the other way.
        Assert.Equal(300, camera.localRotation.eulerAngles.x, 1);
    }
}
