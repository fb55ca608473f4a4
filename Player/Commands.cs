// Player's commands: frames, click, send, tap, drag, show, quit.
using System;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Commands
{
    // Runs one command line; false on quit.
    public static bool Run(string line)
    {
        string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return true;
        Console.WriteLine("> " + line.Trim());
        if (words[0] != "frames")
            Engine.StartPending();
        switch (words[0])
        {
            case "frames":
                Engine.RunFrames(words.Length > 1 ? int.Parse(words[1]) : 1);
                break;
            case "click":
                if (Has(words, 1, "click NAME"))
                    Click(Arg(line, 1));
                break;
            case "send":
                if (Has(words, 2, "send NAME FUNCTION [ARG]"))
                    Send(words[1], words[2], words.Length > 3 ? string.Join(" ", words, 3, words.Length - 3) : null);
                break;
            case "tap":
                if (Has(words, 1, "tap NAME"))
                    Drag(words[1], null);
                break;
            case "drag":
                if (Has(words, 2, "drag NAME NAME2"))
                    Drag(words[1], words[2]);
                break;
            case "show":
                Console.Write(Show(words.Length > 1 ? Arg(line, 1) : null));
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
        return true;
    }

    // Whether the command has the words it needs after its name; if not, says what it needs.
    private static bool Has(string[] words, int count, string usage)
    {
        if (words.Length > count)
            return true;
        Console.WriteLine("usage: " + usage);
        return false;
    }

    private static string Arg(string line, int index)
    {
        return line.Trim().Split(new char[] { ' ' }, index + 1, StringSplitOptions.RemoveEmptyEntries)[index];
    }

    // The active object of that name; NAME#N is the N-th of several with the same name, in hierarchy order.
    private static GameObject Find(string name)
    {
        GameObject go = null;
        int hash = name.LastIndexOf('#');
        if (hash > 0)
        {
            int n = int.Parse(name.Substring(hash + 1));
            name = name.Substring(0, hash);
            foreach (GameObject named in Named(name))
            {
                if (--n == 0)
                    go = named;
            }
        }
        else
        {
            go = GameObject.Find(name);
        }
        if (go == null)
            Console.WriteLine("no active object named " + name);
        return go;
    }

    // The active object of that name that NGUI would take a press on: when the one Find gives is on a layer
    // that no interface camera takes events from (NGUI never sees it), the first one on such a layer.
    private static GameObject FindPressable(string name)
    {
        GameObject go = Find(name);
        int mask = 0;
        foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(UICamera)))
            mask |= ((UICamera)o).eventReceiverMask;
        if (go == null || name.IndexOf('#') >= 0 || (mask & (1 << go.layer)) != 0)
            return go;
        foreach (GameObject named in Named(name))
        {
            if ((mask & (1 << named.layer)) != 0)
                return named;
        }
        return go;
    }

    // The active objects of that name, in hierarchy order.
    private static System.Collections.Generic.IEnumerable<GameObject> Named(string name)
    {
        foreach (GameObject root in Engine.Roots())
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>())
            {
                if (t.name == name)
                    yield return t.gameObject;
            }
        }
    }

    // What NGUI does when a button is pressed and released over it.
    public static void Click(string name)
    {
        GameObject go = FindPressable(name);
        if (go == null || !Pressable(go))
            return;
        UICamera.hoveredObject = go;
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        Engine.RunFrame();
    }

    // NGUI delivers no press to an object whose collider is disabled (a disabled button), nor does a touch hit it.
    private static bool Pressable(GameObject go)
    {
        Collider c = go.GetComponent<Collider>();
        if (c == null || c.enabled)
            return true;
        Console.WriteLine(go.name + " is not pressed: its collider is disabled");
        return false;
    }

    // SendMessage, as a wired button would; the argument is converted to what the method takes.
    public static void Send(string name, string function, string arg)
    {
        GameObject go = Find(name);
        if (go == null)
            return;
        object value = null;
        if (arg != null)
        {
            value = arg;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = FindMethod(mb.GetType(), function);
                if (m != null)
                {
                    value = Convert(arg, m.GetParameters()[0].ParameterType);
                    break;
                }
            }
        }
        go.SendMessage(function, value, SendMessageOptions.RequireReceiver);
        Engine.RunFrame();
    }

    private static MethodInfo FindMethod(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name == name && m.GetParameters().Length == 1)
                    return m;
            }
        }
        return null;
    }

    private static object Convert(string arg, Type type)
    {
        if (type == typeof(GameObject))
            return GameObject.Find(arg);
        if (type.IsEnum)
            return Enum.Parse(type, arg);
        if (type == typeof(string) || type == typeof(object))
            return arg;
        return System.Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    // A mouse press over the object's collider, a move to the second object (for a drag), and a release,
    // through Input, so the game's InputController sees a player's touch.
    public static void Drag(string name, string toName)
    {
        GameObject from = FindPressable(name);
        GameObject to = toName == null ? from : Find(toName);
        if (from == null || to == null || !Pressable(from))
            return;
        // A widget without a collider (a mark drawn over the field) takes no touch, as in NGUI: the touch reaches what
        // lies under it.
        if (IsInterface(from) && from.GetComponent<Collider>() != null)
        {
            DragInterface(from, to);
            return;
        }
        UICamera.hoveredObject = null;
        Input.SetMouse(ScreenPoint(from), true);
        Engine.RunFrames(2);
        if (to != from)
        {
            Input.SetMouse(Vector3.Lerp(ScreenPoint(from), ScreenPoint(to), 0.5f), true);
            Engine.RunFrames(2);
            Input.SetMouse(ScreenPoint(to), true);
            Engine.RunFrames(2);
        }
        Input.SetMouse(ScreenPoint(to), false);
        Engine.RunFrames(2);
    }

    // An interface object (an NGUI widget or button): NGUI, not Input, takes its touches.
    private static bool IsInterface(GameObject go)
    {
        return go.GetComponent<UIWidget>() != null || go.GetComponent<UIButtonMessage>() != null || go.GetComponent<MenuButton2>() != null;
    }

    // What NGUI does when an interface object is pressed, dragged to the other object's point on the screen
    // and released: OnPress(true), OnDrag with the pointer's moves, OnPress(false) (and OnClick when it did
    // not move). The interface is laid out in screen pixels: an interface object's point is its x and y.
    private static void DragInterface(GameObject from, GameObject to)
    {
        Vector3 start = new Vector3(from.transform.position.x, from.transform.position.y, 0f);
        Vector3 end = IsInterface(to) ? new Vector3(to.transform.position.x, to.transform.position.y, 0f) : ScreenPoint(to);
        UICamera.hoveredObject = from;
        from.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        Engine.RunFrames(2);
        if (to != from)
        {
            Vector3 half = (end - start) * 0.5f;
            for (int i = 0; i < 2; i++)
            {
                from.SendMessage("OnDrag", new Vector2(half.x, half.y), SendMessageOptions.DontRequireReceiver);
                Engine.RunFrames(2);
            }
        }
        from.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        if (to == from)
            from.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        UICamera.hoveredObject = null;
        Engine.RunFrames(2);
    }

    // An object's point on the screen: an interface object's x and y, else where the camera sees its collider (or it).
    private static Vector3 ScreenPoint(GameObject go)
    {
        if (IsInterface(go))
            return new Vector3(go.transform.position.x, go.transform.position.y, 0f);
        Collider c = go.GetComponent<Collider>();
        Vector3 world = c != null ? c.bounds.center : go.transform.position;
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        return new Vector3(screen.x, screen.y, 0f);
    }

    // The active hierarchy under the object (or every root), with the text of each label and the fill of a bar (a
    // slider) below full: the screen.
    public static string Show(string name)
    {
        StringBuilder text = new StringBuilder();
        if (name != null)
        {
            GameObject go = Find(name);
            if (go != null)
                Show(go.transform, 0, text);
            return text.ToString();
        }
        foreach (GameObject root in Engine.Roots())
        {
            if (root.activeInHierarchy)
                Show(root.transform, 0, text);
        }
        return text.ToString();
    }

    private static void Show(Transform t, int depth, StringBuilder text)
    {
        text.Append(' ', depth * 2).Append(t.name);
        UILabel label = t.GetComponent<UILabel>();
        if (label != null)
            text.Append(" \"").Append(label.text).Append('"');
        UISprite sprite = t.GetComponent<UISprite>();
        if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
            text.Append(" <").Append(sprite.spriteName).Append('>');
        UISlider bar = t.GetComponent<UISlider>();
        if (bar != null && bar.sliderValue < 1f)
            text.Append(" [").Append(bar.sliderValue.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)).Append(']');
        UIWidget widget = t.GetComponent<UIWidget>();
        if (widget != null && widget.alpha == 0f)
            text.Append(" [hidden]");
        MenuButton2 button = t.GetComponent<MenuButton2>();
        if (button != null && button.locked)
            text.Append(" [locked]");
        text.Append('\n');
        foreach (Transform child in t)
        {
            bool blank = Engine.IsPlaceholder(child.gameObject) && child.GetComponentInChildren<UILabel>() == null;
            if (child.gameObject.activeSelf && !blank)
                Show(child, depth + 1, text);
        }
    }
}
