// The host: plays the Unity player's part. It builds the scenes from the real classes, runs the frames at
// 60 per second of game time and takes the player's input as text commands, one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZennoVia.EventManager;

/// <summary>
/// Start, Run and the helpers are public, so they can be driven without the console loop in Main.
/// </summary>
public static class Program
{
    /// <summary>
    /// Quit sets this when Application.quitting fires. Main's read loop and the wait command both
    /// stop on it, and Start clears it.
    /// </summary>
    public static bool quit;

    public static int Main()
    {
        // Saves go to GAME_SAVE_DIR when it is set, otherwise to a save folder under the working
        // directory.
        PlayerPrefs.Folder = Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), "save");
        Start();
        string line;
        // Reading ends on quit or when input runs out. An exception from one command is printed,
        // and the loop goes on with the next line.
        while (!quit && (line = Console.ReadLine()) != null)
        {
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("Exception: " + e); }
        }
        return 0;
    }

    public static void Start()
    {
        quit = false;
        Engine.Reset();
        // Removing before adding leaves exactly one Quit handler even when Start runs more than
        // once.
        Application.quitting -= Quit;
        Application.quitting += Quit;
        Scenes.Register();
        Scenes.Boot();
        // A frame runs after Boot and again after the CHANGE_SCENE notice with argument 1, so both
        // are processed before the first command.
        Engine.Frame();
        M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.CHANGE_SCENE, M_GameManager.Instance, 1);
        Engine.Frame();
    }

    static void Quit() { quit = true; }

    public static void Run(string line)
    {
        // Everything from # onward is ignored. Split with a null separator splits on any
        // whitespace, so "wait 0.5  # settle" yields wait and 0.5, and a blank line does nothing.
        int hash = line.IndexOf('#');
        string[] words = (hash >= 0 ? line.Substring(0, hash) : line).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0])
        {
            case "wait":
                // Seconds become a rounded frame count, so with a frame time of 1/60, "wait 0.5"
                // runs 30 frames. InvariantCulture parses 0.5 the same in any locale.
                for (int i = 0, n = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Engine.FrameTime); i < n && !quit; i++) Engine.Frame();
                break;
            case "click":
                // Words after the method name are joined with single spaces into one argument.
                Click(Find(words[1]), words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                break;
            case "pointer":
                Pointer(Find(words[1]), words[2], float.Parse(words[3], CultureInfo.InvariantCulture), float.Parse(words[4], CultureInfo.InvariantCulture));
                break;
            case "key":
                // Every key command presses Escape, whatever follows it, then runs one frame.
                Input.SetKeyDown(KeyCode.Escape);
                Engine.Frame();
                break;
            case "hit":
                Hit(Find(words[1]), Find(words[2]));
                break;
            case "popup":
                MNPopup.Current.Press(string.Join(" ", words.Skip(1)));
                break;
            case "show":
                // Passing activeOnly false lets show inspect an inactive object.
                Console.WriteLine(Show(Find(string.Join(" ", words.Skip(1)), false)));
                break;
            default:
                Console.WriteLine("Unknown command: " + words[0]);
                break;
        }
    }

    public static GameObject Find(string name, bool activeOnly = true)
    {
        var all = Engine.Objects.Where(g => g.name == name).ToList();
        // Among objects with exactly this name, the first active in the hierarchy wins. If none is
        // active and activeOnly is false, the first in any state is used; no match at all throws.
        var found = all.FirstOrDefault(g => g.activeInHierarchy) ?? (activeOnly ? null : all.FirstOrDefault());
        if (found == null) throw new ArgumentException("No " + (activeOnly ? "active " : "") + "object named " + name);
        return found;
    }

    public static object Click(GameObject target, string method, string arg = null)
    {
        var button = target.GetComponent<Button>();
        // A Button that is disabled or not interactable stops the call, and null is returned.
        if (button != null && !(button.enabled && button.interactable))
        {
            Console.WriteLine(target.name + " is not interactable");
            return null;
        }
        // The search climbs from the target through its parents, checking each object's
        // MonoBehaviours in order. The first public instance method with the name and with 0 or 1
        // parameters, as arg is absent or present, is taken.
        for (var t = target.transform; t != null; t = t.parent)
        {
            foreach (var c in t.gameObject.GetComponents<MonoBehaviour>())
            {
                var m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
                if (m == null) continue;
                // The argument text is converted to the parameter's type with InvariantCulture,
                // e.g. "3" becomes an int.
                object[] args = arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
                try
                {
                    object result = m.Invoke(c, args);
                    // A method that returns an IEnumerator is started as a coroutine on its own
                    // component.
                    if (result is System.Collections.IEnumerator routine) c.StartCoroutine(routine);
                    return result;
                }
                catch (TargetInvocationException e)
                {
                    // Rethrowing the inner exception keeps its stack trace, so Main prints the
                    // real failure instead of the reflection wrapper.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
        throw new ArgumentException(target.name + " has no public method " + method);
    }

    public static void Pointer(GameObject target, string phase, float x, float y)
    {
        var data = new PointerEventData(new Vector2(x, y));
        Input.SetMouse(new Vector3(x, y, 0), phase == "up");
        foreach (var c in target.GetComponents<MonoBehaviour>())
        {
            // The phases down, drag and up map to the pointer interfaces, and up also fires
            // OnPointerClick. Any other phase calls nothing, and only up runs a frame afterwards.
            if (phase == "down" && c is IPointerDownHandler down) down.OnPointerDown(data);
            if (phase == "drag" && c is IDragHandler drag) drag.OnDrag(data);
            if (phase == "up" && c is IPointerUpHandler up) up.OnPointerUp(data);
            if (phase == "up" && c is IPointerClickHandler click) click.OnPointerClick(data);
        }
        if (phase == "up") Engine.Frame();
    }

    public static void Hit(GameObject a, GameObject b)
    {
        Collider2D ca = a.GetComponent<Collider2D>(), cb = b.GetComponent<Collider2D>();
        if (!ca.enabled || !cb.enabled)
        {
            Console.WriteLine("No contact: a collider of " + a.name + " or " + b.name + " is off");
            return;
        }
        if (ca.isTrigger || cb.isTrigger)
        {
            // In a trigger pair, whichever side has an AreaEffector2D while the other has a
            // Rigidbody2D gets its bodies list set to just that body.
            foreach (var (area, body) in new[] { (a, b), (b, a) })
                if (area.GetComponent<AreaEffector2D>() is AreaEffector2D effector && body.GetComponent<Rigidbody2D>() is Rigidbody2D rigid)
                {
                    effector.bodies.Clear();
                    effector.bodies.Add(rigid);
                }
            // Both sides get enter, then both get exit, within this one call and with no frame
            // between.
            a.SendMessage("OnTriggerEnter2D", cb);
            b.SendMessage("OnTriggerEnter2D", ca);
            a.SendMessage("OnTriggerExit2D", cb);
            b.SendMessage("OnTriggerExit2D", ca);
            return;
        }
        Vector2 pa = a.transform.position, pb = b.transform.position;
        // The contact point is the midpoint, and the normal points from b to a. With a at (0, 1)
        // and b at (0, 0), the point is (0, 0.5), with normal (0, 1) for a and (0, -1) for b.
        var contact = new ContactPoint2D((pa + pb) * 0.5f, (pa - pb).normalized);
        a.SendMessage("OnCollisionEnter2D", new Collision2D(cb, ca, contact));
        b.SendMessage("OnCollisionEnter2D", new Collision2D(ca, cb, new ContactPoint2D(contact.point, -contact.normal)));
    }

    public static string Show(GameObject g)
    {
        var s = new System.Text.StringBuilder();
        Vector3 p = g.transform.position;
        // The header shows activeInHierarchy, the world position and only the x of local scale,
        // each to at most two decimals: 1.5 stays 1.5 and 2.0 prints as 2.
        s.AppendFormat(CultureInfo.InvariantCulture, "{0}: active {1}, position ({2:0.##}, {3:0.##}, {4:0.##}), scale {5:0.##}",
            g.name, g.activeInHierarchy, p.x, p.y, p.z, g.transform.localScale.x);
        foreach (var c in g.GetComponents<Component>())
        {
            if (c is Transform) continue;
            s.Append("\n  ").Append(c.GetType().Name);
            if (c is Graphic gr) s.AppendFormat(CultureInfo.InvariantCulture, " colour ({0:0.##}, {1:0.##}, {2:0.##}) alpha {3:0.##}", gr.color.r, gr.color.g, gr.color.b, gr.color.a);
            if (c is Image i) s.Append(" sprite ").Append(i.sprite == null ? "none" : i.sprite.name).AppendFormat(CultureInfo.InvariantCulture, " fill {0:0.##}", i.fillAmount);
            if (c is SpriteRenderer sr) s.Append(" sprite ").Append(sr.sprite == null ? "none" : sr.sprite.name).AppendFormat(CultureInfo.InvariantCulture, " alpha {0:0.##}", sr.color.a);
            if (c is Selectable b) s.Append(" interactable ").Append(b.interactable);
            if (c is Behaviour be && !be.enabled) s.Append(" (disabled)");
            // Only public instance fields of primitive, string or enum type are listed, so
            // references and structs such as Vector3 are left out.
            foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (f.FieldType.IsPrimitive || f.FieldType == typeof(string) || f.FieldType.IsEnum)
                    s.Append(' ').Append(f.Name).Append('=').Append(Convert.ToString(f.GetValue(c), CultureInfo.InvariantCulture));
        }
        return s.ToString();
    }
}
