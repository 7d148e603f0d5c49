// The start: a console program that plays the engine's part. It builds the boot scene, runs the
// engine stand-in's frame loop in fixed steps of simulated time, and from its first frame reads one
// command a line:
//   tap NAME      a tap on the object on the screen with that name or path, as NGUI's camera delivers it
//   touch X Y     a touch at screen coordinates (for the in-game attacks)
//   back          the Escape / Android back key
//   wait SECONDS  let simulated time pass
//   show          print the screen: each UI object on it with its label text, in tree order
//   quit
// It also ends when the game calls Application.Quit or input ends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Host
{
    public const float FrameTime = 1f / 60f;
    const float AfterInput = 0.1f;
    // The UI's screen in NGUI units: a root 800 high on the 9:16 screen. GameData's hidden places
    // (MessageHidePos, PopcornButtonHideHight) lie below it, their shown places on it.
    const float UIHalfWidth = 225f, UIHalfHeight = 400f;

    /// <summary>The boot scene: the camera and FXManager from their views, and one object kept
    /// across scenes with FlowManager and the managers it finds; activating it wakes FlowManager,
    /// which starts the game.</summary>
    public static void Boot()
    {
        Camera camera = (Camera)Object.Instantiate(Resources.Load<Camera>("Main Camera"));
        Object.DontDestroyOnLoad(camera.gameObject);
        Object.Instantiate(Resources.Load(GameData.FXManagerPath));
        GameObject boot = new GameObject("FlowManager");
        boot.SetActive(false);
        boot.AddComponent<FlowManager>();
        boot.AddComponent<PlayerData>();
        boot.AddComponent<LogManager>().m_flurry = boot.AddComponent<FlurryManager>();
        boot.AddComponent<LeaderboardMgr>();
        boot.AddComponent<AdManager>();
        boot.AddComponent<IAPManager>();
        boot.SetActive(true);
    }

    public static int Main(string[] args)
    {
        Boot();
        Engine.Step(FrameTime);
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "tap": Tap(arg); break;
                case "touch": Touch(arg); break;
                case "back": Back(); break;
                case "wait": Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture), FrameTime); break;
                case "show": Console.Write(Show()); break;
                case "quit": return 0;
                default: Console.WriteLine("commands: tap NAME | touch X Y | back | wait SECONDS | show | quit"); break;
            }
        }
        return 0;
    }

    /// <summary>Taps the object on the screen with that name or path; false when there is none.</summary>
    public static bool Tap(string name)
    {
        GameObject target = Find(name);
        if (target == null)
        {
            Console.WriteLine("nothing on the screen named " + name);
            return false;
        }
        UICamera.Tap(target);
        Engine.Run(AfterInput, FrameTime);
        return true;
    }

    public static void Touch(string xy)
    {
        string[] p = xy.Split(' ');
        Input.SetTouch(new Vector2(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture)));
        Engine.Step(FrameTime);
        Input.SetTouch(null);
        Engine.Run(AfterInput, FrameTime);
    }

    public static void Back()
    {
        Input.SetKey(KeyCode.Escape, true);
        Engine.Step(FrameTime);
        Input.SetKey(KeyCode.Escape, false);
        Engine.Run(AfterInput, FrameTime);
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    // The active objects, in tree order, but for what lies under a disabled UIPanel: NGUI draws
    // none of it.
    static IEnumerable<Transform> Active()
    {
        Stack<Transform> stack = new Stack<Transform>();
        List<GameObject> roots = Engine.Roots();
        for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i].transform);
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            UIPanel panel = t.GetComponent<UIPanel>();
            if (!t.gameObject.activeSelf || (panel != null && !panel.enabled)) continue;
            yield return t;
            for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
        }
    }

    static bool IsUI(GameObject go)
    {
        return go.GetComponent<UIWidget>() != null || go.GetComponent<UIButton>() != null || go.GetComponent<UIToggle>() != null
            || go.GetComponent<UIEventListener>() != null;
    }

    // A UI object is on the screen within the UI's screen (NGUI pages hide by moving away) unless
    // it is a disabled widget, a sprite or text of the world within the camera's view; an object
    // that draws nothing counts as on it.
    static bool OnScreen(Transform t)
    {
        Vector3 p = t.position;
        UIWidget widget = t.GetComponent<UIWidget>();
        if (widget != null && !widget.enabled) return false;
        if (IsUI(t.gameObject)) return Mathf.Abs(p.x) < UIHalfWidth && Mathf.Abs(p.y) < UIHalfHeight;
        if (Camera.main == null || (t.GetComponent<Renderer>() == null && t.GetComponent<TextMesh>() == null)) return true;
        Vector3 s = Camera.main.WorldToScreenPoint(p);
        return s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;
    }

    public static GameObject Find(string name)
    {
        foreach (Transform t in Active())
            if (OnScreen(t) && (t.name == name || PathOf(t).EndsWith("/" + name) || PathOf(t) == name)) return t.gameObject;
        return null;
    }

    /// <summary>The screen: each active UI object's path, with its label text; then the world's
    /// sprites that can be touched or hit (enemies, drops), with their place seen from the camera.</summary>
    public static string Show()
    {
        StringBuilder sb = new StringBuilder(), world = new StringBuilder();
        Camera cam = Camera.main;
        foreach (Transform t in Active())
        {
            if (cam == null || t.GetComponent<Collider2D>() == null || t.GetComponent<SpriteRenderer>() == null || !OnScreen(t)) continue;
            Vector3 p = t.position - cam.transform.position;
            world.Append(PathOf(t)).AppendFormat(CultureInfo.InvariantCulture, " @ x {0:+0.0;-0.0} y {1:0.0}\n", p.x, t.position.y);
        }
        foreach (Transform t in Active())
        {
            GameObject go = t.gameObject;
            UILabel label = go.GetComponent<UILabel>();
            TextMesh mesh = go.GetComponent<TextMesh>();
            if ((!IsUI(go) && mesh == null && go.GetComponent<ClickBehaviour>() == null) || !OnScreen(t)) continue;
            string text = label != null ? label.text : mesh != null ? mesh.text : null;
            sb.Append(PathOf(t));
            if (go.GetComponent<UIToggle>() != null) sb.Append(go.GetComponent<UIToggle>().value ? " [x]" : " [ ]");
            if (!string.IsNullOrEmpty(text)) sb.Append(": ").Append(text.Replace("\n", "\\n"));
            sb.Append('\n');
        }
        return sb.Append(world).ToString();
    }
}
