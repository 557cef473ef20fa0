/*
 * Runs the Sandbox scene, which holds enemies and props that no stage places, and the HUD's
 * animated parts on Stage 1. Flat measures how far a part's facing is from the line to a target on
 * the ground plane, ignoring height. Turning, pulsing and spinning are read by sampling over fixed
 * numbers of frames.
 */
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The parts that no stage places, and the small parts of the HUD.</summary>
public class SandboxTests
{
    static float Flat(Transform from, Transform to)
    {
        Vector3 way = to.position - from.position;
        return Vector3.Angle(new Vector3(from.forward.x, 0, from.forward.z), new Vector3(way.x, 0, way.z));
    }

    [Fact]
    public void OtherEnemiesTurnChaseAndFireWhileInRange()
    {
        Play.Stage(1, scene: "Sandbox");
        Transform robot = Play.Robot.transform;
        Transform navTank = Shell.Find("NavTank").transform, tankEnemy = Shell.Find("TankEnemy").transform, turret = Shell.Find("TurretEnemy").transform;
        int hp = Play.Get<int>(Play.Player, "HP");
        float far = (tankEnemy.position - robot.position).magnitude;
        // Over 15 seconds NavTank gets close enough to shoot and hurt the player, and TankEnemy
        // closes by more than 10 units. Both heads turn to within 5 degrees of the robot, while
        // the turret, out of range, waits.
        Play.Seconds(15);
        Assert.True(navTank.GetComponent<NavTank>().IsCurrentState(NavTankState.SHOT));
        Assert.True(Play.Get<int>(Play.Player, "HP") < hp);
        Assert.True((tankEnemy.position - robot.position).magnitude < far - 10);
        Assert.True(Flat(tankEnemy.Find("Head"), robot) < 5);
        Assert.True(Flat(turret.Find("Head"), robot) < 5);
        Assert.True(turret.GetComponent<TurretEnemy>().IsCurrentState(TurretState.WAIT));

        // Six units in front of the turret is inside its SHOT band.
        robot.position = turret.position + new Vector3(0, 0, -6);
        hp = Play.Get<int>(Play.Player, "HP");
        Play.Seconds(3.5f);
        Assert.True(turret.GetComponent<TurretEnemy>().IsCurrentState(TurretState.SHOT));
        Assert.True(Play.Get<int>(Play.Player, "HP") < hp);

        // A destroyed NavTank leaves the scene.
        navTank.GetComponent<NavTank>().ChangeState(NavTankState.DSTROY);
        Play.Run("frames 2");
        Assert.Null(Shell.Find("NavTank"));
    }

    [Fact]
    public void BoostTriplesTheRigidbodyRobotsSpeed()
    {
        Play.Stage(1, scene: "Sandbox");
        var body = Shell.Find("ACRobot").GetComponent<Rigidbody>();
        Play.Run("axis 1pHorizontal 1");
        Play.Seconds(2);
        Assert.Equal(80, body.velocity.magnitude, 0);
        Play.Run("hold 1pBoost");
        Play.Seconds(2);
        // Boost raises the rigidbody robot's speed from 80 to 240, three times as fast.
        Assert.Equal(240, body.velocity.magnitude, 0);
    }

    [Fact]
    public void SmallPartsSpinPulseAndLog()
    {
        Play.Stage(1);
        Assert.Contains("(4.0, 2.5, 10.0)", Play.Log.ToString());
        Image danger = Shell.Find("HUD/Danger").GetComponent<Image>();
        float low = 1, high = 0;
        // Twelve samples ten frames apart follow the Danger image's alpha through its pulse, which
        // runs between about 0.5 and 1.
        for (int i = 0; i < 12; i++)
        {
            Play.Run("frames 10");
            low = System.Math.Min(low, danger.color.a);
            high = System.Math.Max(high, danger.color.a);
        }
        Assert.InRange(low, 0.5f, 0.55f);
        Assert.InRange(high, 0.95f, 1f);

        Play.LockOn();
        Transform mark = Shell.Find("HUD/Target").transform;
        Quaternion turn = mark.localRotation;
        Play.Run("frames 20");
        // The lock mark turns 30 degrees in 20 frames, 1.5 a frame.
        Assert.Equal(30, Quaternion.Angle(turn, mark.localRotation), 0);
        Assert.InRange(mark.GetComponent<Image>().color.a, 0f, 1f);

        Play.Run("scene Sandbox");
        Transform barrel = Shell.Find("Guttring/Barrel").transform;
        turn = barrel.localRotation;
        Play.Run("frames 6");
        // The barrel turns 30 degrees in 6 frames, 5 a frame.
        Assert.Equal(30, Quaternion.Angle(turn, barrel.localRotation), 0);
        Transform target = Shell.Find("TestTarget").transform;
        Play.Seconds(1.3f);
        // After 1.3 seconds the target stands where its x equals its z, at a distance of 5 from
        // the origin in the x-y plane.
        Assert.Equal(target.position.x, target.position.z);
        Assert.Equal(25, new Vector2(target.position.x, target.position.y).sqrMagnitude, 2);
    }
}
