/*
 * Drives the game through the host's Shell commands as typed input would, and captures everything
 * written to the console in Log. Start clears Log, redirects Console output into it and calls
 * Shell.Start; Stage builds on Start by clicking into Assembly, stepping through part choices with
 * horizontal pushes and through rows with vertical pushes, then entering a scene. The remaining
 * helpers find the player robot and enemies by tag, wait in game time until the right-hand gun
 * locks on, and read non-public fields by reflection.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Engine state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the game through the host as typed input would.</summary>
static class Play
{
    public static readonly StringWriter Log = new StringWriter();

    public static void Start()
    {
        // Log is static, so each Start empties what earlier tests wrote before output is
        // redirected into it again.
        Log.GetStringBuilder().Clear();
        System.Console.SetOut(Log);
        Shell.Start();
    }

    public static void Run(params string[] commands)
    {
        foreach (var c in commands) Shell.Execute(c);
    }

    /// <summary>
    /// Invariant culture keeps the decimal point, so 0.25f always becomes "seconds 0.25"; a
    /// comma-decimal locale would otherwise give "0,25".
    /// </summary>
    public static void Seconds(float s) => Run("seconds " + s.ToString(System.Globalization.CultureInfo.InvariantCulture));

    public static string Text(string path) => Shell.Find(path).GetComponent<Text>().text;

    // One push of the stick; on its way back it passes half-way, which lets the next push count.
    public static void Row(int direction = 1) => Run($"axis Vertical {direction}", "frames 1", $"axis Vertical {direction * 0.5}", "frames 1", "axis Vertical 0");

    public static void Part(int direction = 1) => Run($"axis Horizontal {direction}", "frames 1", "axis Horizontal 0", "frames 1");

    /// <summary>From Title through Assembly, with these parts, into Stage1 (or another scene).</summary>
    public static void Stage(int difficulty, int right = 0, int left = 0, int legs = 0, int armour = 0, string scene = null)
    {
        Start();
        Run($"click GoAssemble {difficulty}", "frames 1");
        // Each count is the number of Part pushes made on one row before Row moves down; for
        // example, right = 2 gives two Part calls and then one Row.
        foreach (var steps in new[] { right, left, legs, armour })
        {
            for (int i = 0; i < steps; i++) Part();
            Row();
        }
        // Rows 4 to 6 are passed with no part changes, three more Row calls.
        for (int i = 4; i < 7; i++) Row();
        if (scene != null) Run("scene " + scene);
        else Run("press Submit", "frames 1");
    }

    public static GameObject Robot => GameObject.FindWithTag("Player");
    public static Player Player => Robot.GetComponent<Player>();

    public static GameObject[] Enemies => GameObject.FindGameObjectsWithTag("Enemy");

    /// <summary>
    /// First throws when no object is tagged Enemy.
    /// </summary>
    public static GameObject Nearest(Vector3 from) => Enemies.OrderBy(e => (e.transform.position - from).sqrMagnitude).First();

    public static GunWeapon LockOn()
    {
        var gun = Get<GameObject>(Player, "Right").GetComponent<GunWeapon>();
        // Waits at most 40 quarter-seconds, ten seconds of game time, and returns the gun whether
        // or not it has found an enemy.
        for (int i = 0; i < 40 && !gun.HasEnemy; i++) Seconds(0.25f);
        return gun;
    }

    public static GameObject BossAfterTheLastTank()
    {
        Stage(1);
        foreach (var tank in Enemies) tank.GetComponent<NavTank1>().takeDamage(1001);
        // One frame passes after the damage so that the Boss field is read only after that frame
        // has run.
        Run("frames 1");
        return Get<GameObject>(Player, "Boss");
    }

    public static T Get<T>(object target, string field)
    {
        // GetField with DeclaredOnly sees only fields declared on that exact type, so the loop
        // climbs the base types to reach private fields of a base class; the match nearest the
        // runtime type is used, and a missing name throws.
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new MissingFieldException(field);
    }

    class MissingFieldException : System.Exception
    {
        public MissingFieldException(string field) : base(field) { }
    }
}
