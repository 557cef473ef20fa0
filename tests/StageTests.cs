/*
 * Plays Stage 1 and Stage 2 through the host's Play helper. It checks the robot built from chosen
 * parts, its moves and stamina, locking and leading, tank shots, kills, the boss, and how a stage
 * ends. Play.Stage builds a stage with chosen part numbers, Play.Seconds and Run advance frames,
 * and Play.Get reads members of a component by name. Damage is checked with integer arithmetic: a
 * hit of 1200 costs 1000 and a hit of 120 costs 100. Effects are checked through the list of
 * played effects that EffekseerSystem keeps.
 */
using System.Linq;
using Effekseer;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The robot, the tanks and the boss on Stage1.</summary>
public class StageTests
{
    [Fact]
    public void ChosenPartsBecomeTheRobot()
    {
        Play.Stage(1, right: 5, left: 4, legs: 6, armour: 1);
        Player p = Play.Player;
        var legs = Resources.Load<LegsData>("unitdata/Leg6");
        Weapon0 right = Resources.Load<Weapon0>("unitdata/weapon5"), left = Resources.Load<Weapon0>("unitdata/weapon4");
        var armour = Resources.Load<Armor>("unitdata/Armor1");
        // Weight is the sum of the legs, both weapons and a base of 2000, scaled by the armour's
        // xWeight and cut to an int. HP and Defence are scaled the same way.
        int weight = (int)((legs.Weight + left.Weight + right.Weight + 2000) * armour.xWeight);
        Assert.Equal(weight, Play.Get<int>(p, "Weight"));
        Assert.Equal((int)((legs.HP + 2000) * armour.xHP), Play.Get<int>(p, "HP"));
        Assert.Equal((int)(legs.Defence * armour.xDif), Play.Get<int>(p, "Defence"));
        // Each speed is the legs' figure times 10 over the total weight, so a heavier build moves
        // more slowly.
        Assert.Equal(legs.GSpeed * 10 / (float)weight, Play.Get<float>(p, "Gspeed"));
        Assert.Equal(legs.ASpeed * 10 / (float)weight, Play.Get<float>(p, "Fspeed"));
        Assert.Equal(legs.Jump * 10 / (float)weight, Play.Get<float>(p, "Jump"));

        var cc = Play.Robot.GetComponent<CharacterController>();
        Assert.Equal(new Vector3(0, 2.5f, -2), cc.center);
        Assert.Equal(4, cc.radius);
        Assert.NotNull(Play.Get<GameObject>(p, "Leg").GetComponent<NewBehaviourScript>());

        // Weapon 5 is the rifle's model and weapon 4 the shotgun's, as on the Assembly screen.
        var rightArm = Play.Get<GameObject>(p, "Right");
        var leftArm = Play.Get<GameObject>(p, "Left");
        Assert.Equal("Weapon3(Clone)", rightArm.name);
        Assert.Equal(30, rightArm.GetComponent<GunWeapon>().Bulletpool.Count);
        Assert.Equal("Weapon2(Clone)", leftArm.name);
        Assert.Equal(50, leftArm.GetComponent<ShotGun>().Bulletpool.Count);
        // The left arm mirrors the right, with an x scale of -1 and placed at x -3.
        Assert.Equal(-1, leftArm.transform.localScale.x);
        Assert.Equal(-3, leftArm.transform.localPosition.x);
        Assert.Equal(right.Name, Play.Text("HUD/NameR"));
        Assert.Equal(left.Name, Play.Text("HUD/NameL"));
        // A new gun starts in its reload, so the right magazine shows RELOAD.
        Assert.Equal("RELOAD", Play.Text("HUD/MagR"));

        // After its 3 second reload, the shotgun's volley of five takes five off its magazine.
        Play.Seconds(3.1f);
        Play.Run("press 1pFireL");
        Assert.Equal("45 / 50", Play.Text("HUD/MagL"));
    }

    [Fact]
    public void RobotWalksBoostsJumpsAndIsLockedOutOfStaminaFor10Seconds()
    {
        Play.Stage(1);
        GameObject robot = Play.Robot;
        Slider stamina = Shell.Find("HUD/Stamina").GetComponent<Slider>();
        Image fill = Shell.Find("HUD/Stamina/Fill").GetComponent<Image>();
        float x = robot.transform.position.x;
        Play.Run("axis 1pHorizontal 1");
        Play.Seconds(1);
        // With the horizontal axis at 1, the robot moves toward -x by more than 5 units in a
        // second, and its legs turn to 90 degrees of yaw.
        Assert.True(robot.transform.position.x < x - 5);
        Assert.Equal(90, Play.Get<GameObject>(Play.Player, "Leg").transform.localRotation.eulerAngles.y, 1);

        Play.Run("press 1pBoost");
        // One boost press sets the velocity to 20 and takes about 30 percent of the stamina bar.
        Assert.Equal(20, Play.Get<Vector3>(Play.Player, "Vel").magnitude, 1);
        Assert.InRange(stamina.value, 0.69f, 0.71f);
        Play.Run("axis 1pHorizontal 0");
        Play.Seconds(2);
        // Two seconds of rest refill stamina from 0.7 to full.
        Assert.Equal(1, stamina.value);

        Play.Run("hold 1pJump");
        Play.Seconds(1);
        Assert.True(robot.transform.position.y > 1);
        Play.Seconds(2);
        Play.Run("release 1pJump");
        // Three seconds of jumping empty the stamina, and the red fill marks the lockout.
        Assert.Equal(Color.red, fill.color);
        Play.Seconds(6);
        Assert.Equal(Color.red, fill.color);
        Play.Seconds(4);
        // The fill is still red 6 seconds after release and white by 10, bracketing a 10 second
        // lockout counted from when stamina ran out.
        Assert.Equal(Color.white, fill.color);

        Play.Run("axis 1pCameraH 1");
        Play.Seconds(1);
        // A camera stick at 1 turns the robot 30 degrees in one second.
        Assert.Equal(30, robot.transform.rotation.eulerAngles.y, 1);
    }

    [Fact]
    public void AnEnemyInSightIsLockedAndTheGunsHitIt()
    {
        Play.Stage(1);
        GunWeapon gun = Play.LockOn();
        Assert.True(gun.HasEnemy);
        Assert.NotNull(Shell.Find("HUD/Target"));
        // LockOn locks the enemy nearest the robot.
        Assert.Same(Play.Nearest(Play.Robot.transform.position), gun.Enemy);

        // While locked, Change moves the lock to the nearest enemy in sight.
        GameObject other = Play.Enemies.First(e => e != gun.Enemy);
        other.transform.position = Play.Robot.transform.position + new Vector3(0, 0, -20);
        Play.Run("frames 2");
        // Two frames alone do not move the lock; only Change does.
        Assert.NotSame(other, gun.Enemy);
        Play.Run("press Change");
        Assert.Same(other, gun.Enemy);
        var tank = other.GetComponent<NavTank1>();

        // Circling the gun at 30 units a second, the enemy is led by asin(30 / 300), 5.7 degrees:
        // the pistol's bullets fly at twice its Speed of 150.
        other.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
        Transform pivot = Play.Get<Transform>(gun, "sideSpin"), anchor = Play.Get<Transform>(gun, "FireAnchor");
        Vector3 start = other.transform.position - pivot.position;
        // The start offset is flattened and set to a radius of 40 around the gun's pivot.
        start = new Vector3(start.x, 0, start.z).normalized * 40;
        // The loop runs i - 30 from -30 to 9, so the enemy sweeps about 28 degrees around the
        // pivot at 30 units a second.
        for (int i = 0; i < 40; i++)
        {
            // 0.5 units a frame, 0.716 degrees at 40 units.
            other.transform.position = pivot.position + Quaternion.Euler(0, (i - 30) * 0.716f, 0) * start;
            Play.Run("frames 1");
        }
        Assert.InRange(Vector3.Angle(anchor.forward, other.transform.position - anchor.position), 5.5f, 6f);

        // A new gun reloads before its first shot.
        Play.Run("hold 1pFireR");
        Play.Seconds(4);
        Assert.True(tank.HP < 1000);
        // Every hit takes 120, so the HP lost from 1000 is a whole multiple of it.
        Assert.Equal(0, (1000 - tank.HP) % 120);
        // Stepping ten frames at a time, for up to 600 frames, empties the magazine.
        for (int i = 0; i < 60 && Play.Text("HUD/MagR") != "RELOAD"; i++) Play.Run("frames 10");
        Assert.Equal("RELOAD", Play.Text("HUD/MagR"));
        Play.Run("release 1pFireR");
        // Once the 2 second reload is over, the full magazine shows and fires at once.
        Play.Seconds(2.5f);
        Assert.Equal("12 / 12", Play.Text("HUD/MagR"));
        // The pool holds all 12 bullets again once reloaded.
        Assert.Equal(12, gun.Bulletpool.Count);
        Play.Run("press 1pFireR");
        Assert.Equal("11 / 12", Play.Text("HUD/MagR"));
    }

    [Fact]
    public void TanksByDifficultyShootPooledShotsThatHurtThePlayer()
    {
        Play.Stage(2);
        // Stage 2 places 10 enemies, twice the five of Stage 1.
        Assert.Equal(10, Play.Enemies.Length);
        int hp = Play.Get<int>(Play.Player, "HP");
        var manager = Shell.Find("TankManager").GetComponent<TankManager>();
        // This waits up to 600 frames, in steps of ten, for the first tank shot to be pooled.
        for (int i = 0; i < 60 && manager.list_Tank_Bullets.Count == 0; i++) Play.Run("frames 10");
        GameObject shot = manager.list_Tank_Bullets[0].gameObject;
        Assert.True(shot.activeSelf);
        Vector3 from = shot.transform.position;
        Play.Run("frames 2");
        Vector3 toPlayer = Play.Robot.transform.position - from;
        // Over two frames the shot moves within 10 degrees of the flat line to the player.
        Assert.True(Vector3.Angle(shot.transform.position - from, new Vector3(toPlayer.x, 0, toPlayer.z)) < 10);

        for (int i = 0; i < 60 && shot.activeSelf; i++) Play.Run("frames 10");
        // The shot goes inactive on hitting, and the HP lost shows on the HUD.
        Assert.False(shot.activeSelf);
        Assert.True(Play.Get<int>(Play.Player, "HP") < hp);
        Assert.Equal(Play.Get<int>(Play.Player, "HP").ToString(), Play.Text("HUD/HP"));
        for (int i = 0; i < 60 && !shot.activeSelf; i++) Play.Run("frames 5");
        // The same pooled object comes back active for a later shot.
        Assert.True(shot.activeSelf);
    }

    [Fact]
    public void AKillIsCountedExplodesAndTheGuideTurnsToTheNearestLeft()
    {
        Play.Stage(1);
        Transform guide = Shell.Find("Player/Guide").transform;
        GameObject tank = Play.Nearest(guide.position);
        Vector3 where = tank.transform.position;
        int played = EffekseerSystem.Played.Count;
        // 1001 is more than the tank's full 1000 HP.
        tank.GetComponent<NavTank1>().takeDamage(1001);
        // A second hit in the same step, before Destroy takes the tank away.
        tank.GetComponent<NavTank1>().takeDamage(1);
        // The hit after death adds no second kill and plays no second explosion.
        Assert.Equal(1, ScoreManager.defeatedEnemy);
        Assert.Equal(played + 1, EffekseerSystem.Played.Count);
        Assert.DoesNotContain(tank, Play.Player.EnemyList);
        Assert.Equal("bakuhatsu", EffekseerSystem.Played.Last().asset);
        Assert.Equal(where, EffekseerSystem.Played.Last().position);
        Play.Run("frames 1");
        // A frame later, Unity's == reports the destroyed tank as null, and four enemies remain.
        Assert.True(tank == null);
        Assert.Equal(4, Play.Enemies.Length);
        Play.Run("frames 1");
        GameObject next = Play.Nearest(guide.position);
        // One more frame turns the guide to within 2 degrees of the next nearest tank.
        Assert.True(Vector3.Angle(guide.forward, next.transform.position - guide.position) < 2);
    }

    [Fact]
    public void TheBossComesAfterTheLastTankShootsAndItsDeathEndsTheStage()
    {
        GameObject boss = Play.BossAfterTheLastTank();
        var video = Shell.Find("Player").GetComponent<Player>();
        Assert.Null(Shell.Find("HUD"));
        // While the boss is hidden, the HUD is gone, the video player is on and the boss music
        // plays.
        Assert.True(Play.Get<UnityEngine.Video.VideoPlayer>(video, "video").enabled);
        Assert.True(Play.Robot.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("BossBGM", Play.Robot.GetComponent<AudioSource>().clip.name);
        Assert.False(boss.activeSelf);
        int hp = Play.Get<int>(Play.Player, "HP");

        Play.Seconds(3.1f);
        Assert.True(boss.activeSelf);
        Assert.NotNull(Shell.Find("HUD"));
        Assert.Contains(boss, Play.Player.EnemyList);
        // The railgun fires as it is readied, and the player stands in its line.
        Assert.Equal(hp - 120 * 25 / 30, Play.Get<int>(Play.Player, "HP"));
        float z = boss.transform.position.z;
        Play.Seconds(4.5f);
        // The boss closes more than 15 units along z in 4.5 seconds while its launchers put
        // missiles out.
        Assert.True(boss.transform.position.z > z + 15);
        foreach (var launcher in boss.transform.GetComponentsInChildren<LaunchMissiles>())
            Assert.Contains(Play.Get<System.Collections.Generic.List<GameObject>>(launcher, "Missiles"), m => m.activeSelf);
        // A missile faces the way it flew in the last frame.
        Transform missile = Play.Get<System.Collections.Generic.List<GameObject>>(boss.transform.GetComponentsInChildren<LaunchMissiles>()[0], "Missiles").First(m => m.activeSelf).transform;
        Vector3 from = missile.position;
        Play.Run("frames 1");
        Vector3 flight = missile.position - from;
        Play.Run("frames 1");
        Assert.True(Vector3.Angle(missile.forward, flight) < 0.1f);

        // It stops to shoot at 40 units: int 39 % 7 + 5 gives 9 seconds of gun 0.
        var nav = boss.GetComponent<NavBoss>();
        // This waits up to 40 seconds, in half-second steps, for the boss to stop and shoot.
        for (int i = 0; i < 80 && !nav.IsCurrentState(NavBossState.SHOT); i++) Play.Seconds(0.5f);
        Assert.Equal(0, Play.Get<int>(nav, "type"));
        Play.Seconds(1);
        // A second later, gun 0 has a live bullet out.
        Assert.Contains(boss.transform.GetComponentsInChildren<BossGun>()[0].Bulletpool, b => b.activeSelf);

        nav.takeDamage(1000000);
        // The boss's death plays its explosion at double scale.
        Assert.Equal(new Vector3(2, 2, 2), EffekseerSystem.Played.Last().scale);
        Play.Seconds(2);
        Assert.NotNull(Shell.Find("Canvas/Clear"));
        // 6/6 counts Stage 1's five tanks and the boss.
        Assert.Equal("6/6", Play.Text("Canvas/Defeated"));
    }

    [Fact]
    public void DamageLowersHpAndDeathOrTimeOutOpensScore()
    {
        Play.Stage(1);
        Player p = Play.Player;
        int hp = Play.Get<int>(p, "HP");
        p.Damaged(1200);
        // 1200 * 25 / 30 is 1000 lost, in integer arithmetic.
        int now = hp - 1200 * 25 / 30;
        Assert.Equal(now.ToString(), Play.Text("HUD/HP"));
        Image green = Shell.Find("HUD/HPBar/Green").GetComponent<Image>(), red = Shell.Find("HUD/HPBar/Red").GetComponent<Image>();
        Assert.Equal(now / (float)hp, green.fillAmount, 3);
        Play.Seconds(0.8f);
        // The red bar lags: 0.8 seconds on it is still at least 0.01 above the green, and 1.8
        // seconds on it is within 0.01 of it.
        Assert.InRange(red.fillAmount, green.fillAmount + 0.01f, 0.99f);
        Play.Seconds(1);
        Assert.InRange(red.fillAmount, green.fillAmount - 0.01f, green.fillAmount);

        Vector3 where = Play.Robot.transform.position;
        p.Damaged(100000);
        // Death plays a double-size explosion where the robot stood, and Score opens with Failure.
        Assert.Equal(where, EffekseerSystem.Played.Last().position);
        Assert.Equal(new Vector3(2, 2, 2), EffekseerSystem.Played.Last().scale);
        Play.Seconds(1.5f);
        Assert.NotNull(Shell.Find("Canvas/Failure"));

        Play.Stage(1);
        Play.Run("axis 1pVertical 1");
        Play.Seconds(12);
        Play.Run("axis 1pVertical 0");
        // 12 + 880 is 892 seconds, under the 15:00 limit of 900, so the HUD is still up. Ten more
        // seconds pass the limit, and the stage fails on time.
        Play.Seconds(880);
        Assert.NotNull(Shell.Find("HUD"));
        Play.Seconds(10);
        Assert.NotNull(Shell.Find("Canvas/Failure"));
        // The remaining time reads 0:0 against the 15:00 limit.
        Assert.Equal("0:0/ 15:00", Play.Text("Canvas/Time"));
    }
}
