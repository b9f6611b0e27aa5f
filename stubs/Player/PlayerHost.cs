// Stands in for the Unity player's screen and input device: the first scene, frames, and the typed commands tree, click, type, toggle, drag, tap, frames and quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public sealed class PlayerHost
{
    readonly TextWriter m_Out;

    public PlayerHost(TextWriter output) { m_Out = output; }

    /// <summary>Set by quit or by the game's Application.Quit, once the game has not cancelled it.</summary>
    public bool Stopped { get { return Application.s_QuitRequested; } }
    /// <summary>Frames a frames command still waits for before the next command is read.</summary>
    public int FramesToRun { get; private set; }
    /// <summary>The frames a tap still waits for: its button goes down after the first (which sees a click just
    /// sent) and up after the second.</summary>
    int m_Tap;

    /// <summary>The first scene: the UI camera, the event system and the game's start script.
    /// The camera and the event system are the player's screen and input, so they stay when the game loads other scenes.</summary>
    public void CreateFirstScene()
    {
        var cam = new GameObject("UICamera");
        cam.tag = "UICamera";
        cam.layer = LayerMask.NameToLayer("UI");
        var c = cam.AddComponent<Camera>();
        c.orthographic = true;
        c.clearFlags = CameraClearFlags.Depth;
        c.cullingMask = LayerMask.GetMask("UI");
        UnityEngine.Object.DontDestroyOnLoad(cam);

        var events = new GameObject("EventSystem");
        events.AddComponent<EventSystem>();
        events.AddComponent<StandaloneInputModule>();
        UnityEngine.Object.DontDestroyOnLoad(events);

        // The scene names its start script as a scene file does, by class; the game's assembly supplies it.
        var start = Type.GetType("GameStartInit, Civilization");
        if (start != null) new GameObject("GameStartInit").AddComponent(start);
        else m_Out.WriteLine("the game's assembly has no GameStartInit");
    }

    public void Frame(float dt)
    {
        Engine.Tick(dt);
        // The frame has seen the last click with the pointer on its object, which it now leaves; a tap's button goes down or up for the next frame.
        EventSystem.s_PointerOver = null;
        if (m_Tap > 0) Input.SetMouseButton(0, m_Tap-- == 2);
        if (FramesToRun > 0) FramesToRun--;
    }

    /// <summary>Runs one command line; unknown commands print the list.</summary>
    public void Execute(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        var cmd = TakeWord(ref line);
        try
        {
            switch (cmd)
            {
                case "tree": Tree(line.Length == 0 ? null : TakeWord(ref line)); break;
                case "click": Click(TakeWord(ref line)); break;
                case "type": TypeInto(TakeWord(ref line), line); break;
                case "toggle": Toggle(TakeWord(ref line)); break;
                case "drag": Drag(TakeWord(ref line), TakeWord(ref line)); break;
                case "tap": Tap(TakeWord(ref line), line); break;
                case "frames":
                    if (!int.TryParse(line, out var n) || n < 0) { m_Out.WriteLine("frames N: N is a count of frames"); break; }
                    FramesToRun = n;
                    break;
                case "quit": Quit(); break;
                default: m_Out.WriteLine("commands: tree [path] | click PATH | type PATH TEXT | toggle PATH | drag PATH TO | tap X Y | frames N | quit"); break;
            }
        }
        catch (Exception e) { m_Out.WriteLine("error: " + e.Message); }
    }

    /// <summary>Closes the player as a window close does: the game's OnApplicationQuit may cancel it.</summary>
    public void Quit()
    {
        if (!Engine.Quit()) m_Out.WriteLine("the game cancelled the quit");
    }

    static string TakeWord(ref string line)
    {
        line = line.TrimStart();
        string word;
        if (line.StartsWith("\""))
        {
            int end = line.IndexOf('"', 1);
            if (end < 0) end = line.Length;
            word = line.Substring(1, end - 1);
            line = end + 1 < line.Length ? line.Substring(end + 1) : "";
        }
        else
        {
            int sp = line.IndexOf(' ');
            word = sp < 0 ? line : line.Substring(0, sp);
            line = sp < 0 ? "" : line.Substring(sp + 1);
        }
        line = line.TrimStart();
        return word;
    }

    /// <summary>An active object by its path from a scene root, e.g. UIRoot/LoginPanel/BtnLogin.
    /// Name[i] is the i-th (from 0) active child of that name, as tree lists them, e.g. Scroll/Cell(Clone)[1].</summary>
    static GameObject Find(string path)
    {
        if (string.IsNullOrEmpty(path)) throw new ArgumentException("no path given");
        var parts = path.Trim('/').Split(new[] { '/' }, 2);
        foreach (var root in Engine.Roots())
        {
            if (root.name != parts[0] || !root.activeInHierarchy) continue;
            var t = parts.Length == 1 ? root.transform : Walk(root.transform, parts[1]);
            if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
        }
        throw new ArgumentException("no active object at " + path);
    }

    static Transform Walk(Transform t, string path)
    {
        foreach (var part in path.Split('/'))
        {
            if (t == null) return null;
            if (part.Length == 0) continue;
            var next = t.FindExisting(part);
            int open = part.LastIndexOf('[');
            if (next == null && open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out var index))
            {
                string name = part.Substring(0, open);
                foreach (Transform child in t)
                    if (child.name == name && child.gameObject.activeSelf && index-- == 0) { next = child; break; }
            }
            t = next;
        }
        return t;
    }

    static string PathOf(Transform t)
    {
        var sb = new StringBuilder(t.name);
        for (var p = t.parent; p != null; p = p.parent) sb.Insert(0, p.name + "/");
        return sb.ToString();
    }

    void Tree(string path)
    {
        if (path == null) foreach (var r in Engine.Roots()) { if (r.activeInHierarchy) Print(r.transform, 0); }
        else Print(Find(path).transform, 0);
    }

    void Print(Transform t, int depth)
    {
        var sb = new StringBuilder();
        sb.Append(' ', depth * 2).Append(t.name);
        foreach (var c in t.gameObject.GetComponents<Component>())
        {
            switch (c)
            {
                case Text x when x.isActiveAndEnabled: sb.Append(" \"").Append(x.text.Replace("\n", "\\n")).Append('"'); break;
                case InputField x when x.isActiveAndEnabled: sb.Append(" [input \"").Append(x.text).Append("\"").Append(x.IsInteractable() ? "" : " disabled").Append(']'); break;
                case Toggle x when x.isActiveAndEnabled: sb.Append(" [toggle ").Append(x.isOn ? "on" : "off").Append(x.IsInteractable() ? "" : " disabled").Append(']'); break;
                case Slider x when x.isActiveAndEnabled: sb.Append(" [slider ").Append(x.value).Append(" of ").Append(x.minValue).Append("..").Append(x.maxValue).Append(']'); break;
                case Dropdown x when x.isActiveAndEnabled: sb.Append(" [dropdown ").Append(x.value).Append(']'); break;
                case Button x when x.isActiveAndEnabled: sb.Append(x.IsInteractable() ? " [button]" : " [button disabled]"); break;
                case Scrollbar x when x.isActiveAndEnabled: sb.Append(" [scrollbar ").Append(x.value.ToString("0.##")).Append(']'); break;
                case ScrollRect x when x.isActiveAndEnabled: sb.Append(" [scroll]"); break;
                case Image x when x.isActiveAndEnabled && x.sprite != null && !string.IsNullOrEmpty(x.sprite.name): sb.Append(" <").Append(x.sprite.name).Append('>'); break;
                case IPointerClickHandler _ when c is Behaviour b && b.isActiveAndEnabled:
                    sb.Append(c is Selectable s && !s.IsInteractable() ? " [clickable disabled]" : " [clickable]");
                    break;
            }
        }
        m_Out.WriteLine(sb.ToString());
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) Print(child, depth + 1);
    }

    static PointerEventData Pointer(GameObject target)
    {
        var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, clickCount = 1 };
        data.pointerCurrentRaycast = new RaycastResult { gameObject = target };
        data.pointerPressRaycast = data.pointerCurrentRaycast;
        var rt = target.transform as RectTransform;
        data.position = data.pressPosition = rt != null ? (Vector2)rt.TransformPoint(rt.rect.center) : (Vector2)target.transform.position;
        return data;
    }

    /// <summary>A tap as the input module sends it: enter, down, up, click (to the object that took the press), exit.
    /// The mouse button goes down and up over the object, which the next frame sees with the pointer on it.</summary>
    void Click(string path)
    {
        var go = Find(path);
        var data = Pointer(go);
        // The mouse is on the object's point of the screen, through its canvas's camera.
        var canvas = go.GetComponentInParent<Canvas>();
        var cam = canvas != null && canvas.rootCanvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.rootCanvas.worldCamera : null;
        Input.mousePosition = RectTransformUtility.WorldToScreenPoint(cam, data.position);
        EventSystem.s_PointerOver = go;
        Input.SetMouseButton(0, true);
        Input.SetMouseButton(0, false);
        ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerEnterHandler);
        var pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
        if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
        data.pointerPress = pressed;
        data.rawPointerPress = go;
        data.eligibleForClick = true;
        ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
        var clicked = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
        bool handled = clicked != null && clicked == pressed && ExecuteEvents.Execute(clicked, data, ExecuteEvents.pointerClickHandler);
        ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerExitHandler);
        m_Out.WriteLine(handled ? "clicked " + PathOf(clicked.transform) : "nothing takes a click at " + path);
    }

    /// <summary>A tap on the screen at pixel X Y (from its bottom left, as Input.mousePosition), on no UI
    /// object: the left button is down in the second frame to come and up in the third, where the game reads it.</summary>
    void Tap(string x, string y)
    {
        if (!float.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out var px) || !float.TryParse(y, NumberStyles.Float, CultureInfo.InvariantCulture, out var py))
        {
            m_Out.WriteLine("tap X Y: a point on the screen in pixels");
            return;
        }
        Input.mousePosition = new Vector3(px, py, 0);
        m_Tap = 2;
        FramesToRun = 3;
        m_Out.WriteLine("tapped " + x + " " + y);
    }

    /// <summary>A drag as the input module sends it: begin and drag to the object under PATH that
    /// takes drags, drop to the object at TO that takes drops, then end. The drag starts upward, as
    /// a card is pulled out of a row of cards.</summary>
    void Drag(string path, string to)
    {
        var go = Find(path);
        var target = Find(to);
        var dragged = ExecuteEvents.GetEventHandler<IDragHandler>(go);
        if (dragged == null) { m_Out.WriteLine("nothing takes a drag at " + path); return; }
        var data = Pointer(go);
        var end = Pointer(target).position;
        data.pointerDrag = dragged;
        data.delta = Vector2.up;
        ExecuteEvents.Execute(dragged, data, ExecuteEvents.beginDragHandler);
        ExecuteEvents.Execute(dragged, data, ExecuteEvents.dragHandler);
        data.position = end;
        data.pointerCurrentRaycast = new RaycastResult { gameObject = target };
        var dropped = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dropHandler);
        ExecuteEvents.Execute(dragged, data, ExecuteEvents.endDragHandler);
        m_Out.WriteLine(dropped != null ? "dragged " + PathOf(dragged.transform) + " onto " + PathOf(dropped.transform) : "nothing takes a drop at " + to);
    }

    void TypeInto(string path, string text)
    {
        var go = Find(path);
        var field = Lookup<InputField>(go);
        if (field == null) { m_Out.WriteLine("no input field at " + path); return; }
        field.TypeText(text);
        m_Out.WriteLine("typed \"" + field.text + "\" into " + PathOf(field.transform));
    }

    /// <summary>The control on the object or the first under it; nothing is made on a placeholder.</summary>
    static T Lookup<T>(GameObject go) where T : Component
    {
        var all = go.GetComponentsInChildren<T>();
        return all.Length > 0 ? all[0] : null;
    }

    void Toggle(string path)
    {
        var go = Find(path);
        var toggle = Lookup<Toggle>(go);
        if (toggle == null) { m_Out.WriteLine("no toggle at " + path); return; }
        ExecuteEvents.Execute(toggle.gameObject, Pointer(toggle.gameObject), ExecuteEvents.pointerClickHandler);
        m_Out.WriteLine("toggle " + PathOf(toggle.transform) + " is " + (toggle.isOn ? "on" : "off"));
    }
}
