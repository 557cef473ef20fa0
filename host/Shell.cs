using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Effekseer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Does Unity's part: starts in Title, steps the frame loop and carries out typed commands.
    /// </summary>
    public static class Shell
    {
        static readonly HashSet<string> axesSet = new HashSet<string>();
        static readonly HashSet<string> buttonsHeld = new HashSet<string>();
        static int effectsShown;

        public static void Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            Start();
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null) Execute(line);
        }

        /// <summary>Loads the Title scene, as the engine does at launch, with no input held.</summary>
        public static void Start()
        {
            foreach (var axis in axesSet) Input.SetAxis(axis, 0);
            foreach (var button in buttonsHeld) Input.SetButton(button, false);
            axesSet.Clear();
            buttonsHeld.Clear();
            effectsShown = EffekseerSystem.Played.Count;
            SceneManager.SetBuilder(Scenes.Build, "Title", "Assembly", "Stage1", "Score");
            SceneManager.LoadScene("Title");
            Frames(1);
        }

        public static void Execute(string line)
        {
            try
            {
                Carry(line);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
            {
                Console.WriteLine("[bad command] " + line.Trim());
            }
        }

        static void Carry(string line)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            string rest = words.Length > 1 ? words[1] : "";
            string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "axis":
                    axesSet.Add(args[0]);
                    Input.SetAxis(args[0], float.Parse(args[1], CultureInfo.InvariantCulture));
                    break;
                case "hold":
                    buttonsHeld.Add(rest);
                    Input.SetButton(rest, true);
                    break;
                case "release":
                    buttonsHeld.Remove(rest);
                    Input.SetButton(rest, false);
                    break;
                case "press":
                    Input.SetButton(rest, true);
                    Frames(1);
                    Input.SetButton(rest, false);
                    break;
                case "click":
                    Click(args[0], args.Length > 1 ? int.Parse(args[1]) : (int?)null);
                    break;
                case "type":
                    var field = EventSystem.current?.currentSelectedGameObject?.GetComponent<InputField>();
                    if (field == null) Console.WriteLine("[type] no input field is selected");
                    else field.text += rest;
                    break;
                case "frames":
                    Frames(int.Parse(rest));
                    break;
                case "seconds":
                    Frames((int)Math.Round(double.Parse(rest, CultureInfo.InvariantCulture) * 60));
                    break;
                case "scene":
                    SceneManager.LoadScene(rest);
                    Frames(1);
                    break;
                case "show":
                    Show();
                    break;
                default:
                    Console.WriteLine("[unknown command] " + line.Trim());
                    break;
            }
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                EngineLoop.Step();
                for (; effectsShown < EffekseerSystem.Played.Count; effectsShown++)
                {
                    var e = EffekseerSystem.Played[effectsShown];
                    Console.WriteLine($"[effect] {e.asset ?? "(none)"} at {e.position} scale {e.scale}");
                }
            }
        }

        // A UI button: calls that public method on the active component of the scene that has it.
        static void Click(string method, int? argument)
        {
            foreach (var root in Scenes.Roots.Where(r => r != null && r.activeInHierarchy))
                foreach (var mb in root.transform.GetComponentsInChildren<MonoBehaviour>())
                {
                    if (!mb.enabled) continue;
                    MethodInfo m = mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (argument.HasValue ? 1 : 0));
                    if (m == null) continue;
                    try
                    {
                        m.Invoke(mb, argument.HasValue ? new object[] { argument.Value } : null);
                    }
                    catch (TargetInvocationException e)
                    {
                        // As in Unity, an exception in a button's handler is logged and the game goes on.
                        Console.Error.WriteLine($"{e.InnerException.GetType().Name}: {e.InnerException.Message} ({mb.GetType().Name}.{method})");
                    }
                    return;
                }
            Console.WriteLine("[click] nothing on the screen has " + method);
        }

        /// <summary>Every active object the scene was built with, parents first.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            var stack = new Stack<Transform>(Scenes.Roots.Where(r => r != null).Select(r => r.transform).Reverse());
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (t == null || !t.gameObject.activeInHierarchy) continue;
                yield return t.gameObject;
                for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
            }
        }

        /// <summary>The active object of the scene at that path, such as "HUD/Timer".</summary>
        public static GameObject Find(string path) => SceneObjects().FirstOrDefault(go => PathOf(go) == path);

        static string PathOf(GameObject go) =>
            go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        static void Show()
        {
            Console.WriteLine("[show]");
            foreach (var go in SceneObjects())
            {
                if (go.GetComponent<Text>() is Text text) Console.WriteLine($"  {PathOf(go)}: {text.text.Replace("\r\n", " | ")}");
                if (go.GetComponent<InputField>() is InputField field) Console.WriteLine($"  {PathOf(go)}: [{field.text}]");
                if (go.GetComponent<Slider>() is Slider slider) Console.WriteLine($"  {PathOf(go)}: {slider.value:F2}");
                if (go.GetComponent<Image>() is Image image)
                {
                    Color c = image.color;
                    Console.WriteLine($"  {PathOf(go)}: colour ({c.r:F2}, {c.g:F2}, {c.b:F2}, {c.a:F2})" + (image.fillAmount < 1 ? $" fill {image.fillAmount:F2}" : ""));
                }
            }
            var tags = new[] { "Player", "Enemy" };
            foreach (var tag in tags)
                foreach (var go in GameObject.FindGameObjectsWithTag(tag))
                    Console.WriteLine($"  {tag} {go.name} at {go.transform.position}");
            // The scene's own root objects that hold a game script, where they are and which way they face.
            Assembly game = typeof(global::Player).Assembly;
            foreach (var go in Scenes.Roots.Where(r => r != null && r.activeInHierarchy && !tags.Contains(r.tag)))
            {
                if (!go.transform.GetComponentsInChildren<MonoBehaviour>().Any(mb => mb.gameObject == go && mb.GetType().Assembly == game)) continue;
                string line = $"  {go.name} at {go.transform.position} y {go.transform.rotation.eulerAngles.y:F0}";
                if (go.transform.Find("Head") is Transform head) line += $", Head y {head.rotation.eulerAngles.y:F0}";
                if (go.GetComponent<Rigidbody>() is Rigidbody body) line += $", velocity {body.velocity}";
                Console.WriteLine(line);
            }
        }
    }
}
