// The host's scene builders: what the Unity editor's scenes and prefabs would hold, built from the real
// classes. Unassigned public reference fields get a blank placeholder object named after the field.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using ZennoVia.EventManager;
using Object = UnityEngine.Object;

public static partial class Scenes
{
    /// <summary>
    /// Scene indexes 1 to 3 map to these builders. Boot, scene 0, is not registered here.
    /// </summary>
    public static void Register()
    {
        SceneManager.RegisterBuilder(1, Title);
        SceneManager.RegisterBuilder(2, InGame);
        SceneManager.RegisterBuilder(3, Gacha);
    }

    /// <summary>A root object kept inactive while its scene is wired; Activate sets it going.</summary>
    public static GameObject Root(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// A listed RectTransform goes into the constructor and is skipped in the loop, so it is
    /// created only once. The other types are added in the order given. SetParent with false keeps
    /// the new object's local position, rotation and scale at their defaults under the parent.
    /// </summary>
    public static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components.Contains(typeof(RectTransform)) ? new[] { typeof(RectTransform) } : new Type[0]);
        go.transform.SetParent(parent, false);
        foreach (var t in components.Where(t => t != typeof(RectTransform))) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// T is put first, so GetComponent&lt;T&gt; returns the component just added. For example,
    /// Make&lt;O_TitleBackBall&gt;(..., typeof(Rigidbody2D)) adds the ball script before the
    /// rigidbody.
    /// </summary>
    public static T Make<T>(string name, Transform parent, params Type[] more) where T : Component
    {
        return Make(name, parent, more.Prepend(typeof(T)).ToArray()).GetComponent<T>();
    }

    /// <summary>
    /// z is always reset to 0, and a scale of 0 shrinks the object to nothing.
    /// </summary>
    public static GameObject At(this GameObject go, float x, float y, float scale = 1)
    {
        go.transform.localPosition = new Vector3(x, y, 0);
        go.transform.localScale = Vector3.one * scale;
        return go;
    }

    public static GameObject Off(this GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>Gives every unassigned public reference field of c a blank placeholder under c.</summary>
    public static T Fill<T>(T c) where T : Component
    {
        // A field counts as unassigned when Unity's null check fails, so a destroyed object is
        // replaced as well. Fields whose type is not a UnityEngine.Object are left alone.
        foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (typeof(Object).IsAssignableFrom(f.FieldType) && !(f.GetValue(c) as Object))
                f.SetValue(c, Placeholder(f.Name, f.FieldType, c.transform));
        return c;
    }

    /// <summary>
    /// A Sprite needs no GameObject. A GameObject or Transform field gets the new object or its
    /// transform, and a RectTransform field gets an object built with one. Components of the game's
    /// own assembly are filled in turn, so their placeholders nest under them.
    /// </summary>
    public static Object Placeholder(string name, Type type, Transform parent)
    {
        if (type == typeof(Sprite)) return new Sprite(name);
        var go = Make(name, parent, type == typeof(RectTransform) ? new[] { type } : new Type[0]);
        if (type == typeof(GameObject)) return go;
        if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
        var c = go.AddComponent(type);
        return c is MonoBehaviour && type.Assembly == typeof(M_GameManager).Assembly ? Fill(c) : c;
    }

    /// <summary>The named field's placeholder (or assigned object) of c.</summary>
    public static GameObject Field(Component c, string name)
    {
        // GetField finds only public fields, so a wrong name gives null and the GetValue call
        // throws.
        object value = c.GetType().GetField(name).GetValue(c);
        return value as GameObject ?? ((Component)value).gameObject;
    }

    /// <summary>Scene 0, kept across scenes: the managers.</summary>
    public static void Boot()
    {
        // Both roots stay inactive while components are added and the third-party references are
        // set. Their Awake methods therefore run on activation, with the fields already assigned,
        // GameManager first.
        var gm = Root("GameManager");
        gm.AddComponent<M_GameManager>();
        gm.AddComponent<M_EventManager>();
        gm.AddComponent<M_DataManager>();
        Fill(gm.AddComponent<M_SoundManager>());
        gm.AddComponent<M_AppsFlyer>();
        gm.AddComponent<O_Facebook>();
        var tp = Root("ThirdPartyManager");
        var third = tp.AddComponent<M_ThirdPartyManager>();
        third.percentInAppManager = tp.AddComponent<M_InAppManager>();
        third.percentTracker = tp.AddComponent<Percent.Event.PercentTracker>();
        gm.SetActive(true);
        tp.SetActive(true);
    }

    /// <summary>Scene 1: the title.</summary>
    public static void Title()
    {
        var scene = Root("Title");
        var ui = Make<M_TitleUIManager>("TitleUI", scene.transform);
        // Fill must come first, so every Field call below finds an object.
        Fill(ui);
        foreach (var name in new[] { "cover", "wink", "happy", "love", "coinButton", "hiddenMoreGamesButton", "hiddenMoreGamesButtonSub", "gotCoinButton", "rateUsPanel", "gameExitPanel" })
            Field(ui, name).Off();
        // gotCoinButton is in both lists, so it starts hidden and at scale 0.
        foreach (var name in new[] { "noAdsButton", "noAdsButtonSub", "hiddenBallSpeak", "percentBadge", "gotCoinButton" })
            Field(ui, name).At(0, 0, 0);
        ui.title.localScale = new Vector3(0, 1, 1);
        // Each element and its matching ...Pos object are placed apart in local units. For
        // example, startButton sits at y -1500 and startButtonPos at y -500.
        Field(ui, "bestSub").At(-800, 300);
        Field(ui, "bestSubPos").At(0, 300);
        Field(ui, "startButton").At(0, -1500);
        Field(ui, "startButtonPos").At(0, -500);
        Field(ui, "rankingButton").At(-300, -1500);
        Field(ui, "rankingButtonPos").At(-300, -700);
        Field(ui, "rateButton").At(300, -1500);
        Field(ui, "rateButtonPos").At(300, -700);
        Field(ui, "tanObjectPos").At(-1200, 0);
        Field(ui, "hiddenTitleMovePos").At(-1200, 600);
        Make<O_HiddenTitle>("HiddenTitle", scene.transform).titleManager = ui;
        // The three balls below share these two spawn points and one dead line.
        var spawnLeft = Make("createLeftPos", scene.transform).At(-5, 12).transform;
        var spawnRight = Make("createRightPos", scene.transform).At(5, 12).transform;
        var deadLine = Make("deadLine", scene.transform).At(0, -12).transform;
        for (int i = 0; i < 3; i++)
        {
            var ball = Make<O_TitleBackBall>("TitleBackBall", scene.transform, typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(CircleCollider2D));
            ball.createLeftPos = spawnLeft;
            ball.createRightPos = spawnRight;
            ball.deadLine = deadLine;
        }
        // Activated last, so the components' Awake methods see every field already set.
        scene.SetActive(true);
    }
}
