// Stand-in for the engine's scenes (stubs/Player): builds each program's objects, as plainly as the
// scripts' lookups by name allow, with a collider where a touch must hit and blank art.
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>A new start of a program ("game01" or "launcher"): the engine reset, the scene built, its main script added.</summary>
    public static GameObject Boot(string program, string dataPath = null)
    {
        ResetStatics();
        Engine.Reset(dataPath);
        // The scripts' Windows paths (C:\FentaDor\...) are plain file names here, kept in the data folder.
        System.IO.Directory.SetCurrentDirectory(Application.persistentDataPath);
        GameObject canvas = Node(null, "Canvas", 540, 960);
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
        new GameObject("Main Camera", typeof(Camera));
        switch (program)
        {
            case "game01":
                Game01(canvas);
                return new GameObject("Game01", typeof(Game01MainScript));
            case "launcher":
                Launcher(canvas);
                return new GameObject("Launcher", typeof(LauncherMainScript));
            default:
                throw new ArgumentException("unknown program: " + program);
        }
    }

    private static void Game01(GameObject canvas)
    {
        Node(canvas, "ConnectPanel", 540, 960, typeof(Image));

        GameObject ready = Node(canvas, "ShooterPanel", 540, 960);
        Node(ready, "Ver Text", 540, 1800, typeof(Text));
        GameObject two = Node(ready, "TwoBtn", 540, 700);
        Button(two, "Home Button", 340, 700);
        Button(two, "Agree Button", 740, 700);
        GameObject three = Node(ready, "ThreeBtn", 540, 700);
        Button(three, "Back Button", 240, 700);
        Button(three, "Agree Button", 540, 700);
        Button(three, "Home Button", 840, 700);

        GameObject shoot = Node(Node(canvas, "PlayerUI", 540, 960), "ShootPanel", 540, 960);
        GameObject target = Node(shoot, "Target", 540, 1100);
        Node(target, "TargetPlate", 540, 1100, typeof(Image)).AddComponent<BoxCollider2D>().size = new Vector2(600, 600);
        Node(shoot, "BulletList", 540, 960);
        GameObject menu = Node(Node(shoot, "Buttons", 540, 960, typeof(Animator)), "Menu Button", 60, 136);
        Collider(menu, 100, 100);
        Button(menu, "Back Button", 180, 136, "Back Select Image", 100);
        Button(menu, "Clear Button", 300, 136, "Clear Select Image", 100);
        Button(menu, "CP Button", 420, 136, "CP Select Image", 100);
        Node(shoot, "HIT", 540, 960, typeof(Text), typeof(MovedHitEFF));

        GameObject notify = Node(canvas, "NotifyPanel", 540, 960);
        Node(notify, "GoodShoot", 540, 960, typeof(Text)).GetComponent<Text>().text = "GOOD SHOOT";
        Node(notify, "TimeOut", 540, 960, typeof(Text)).GetComponent<Text>().text = "TIME OUT";

        GameObject result = Node(canvas, "GameResult", 540, 960);
        GameObject resultButtons = Node(result, "TwoBtn", 540, 700);
        Button(resultButtons, "Agree Button", 340, 700);
        Button(resultButtons, "Home Button", 740, 700);

        GameObject bullet = new GameObject("Bullet");
        Node(bullet, "Count Text", 0, 0, typeof(Text));
        Node(bullet, "Anim", 0, 0, typeof(Image), typeof(PrefabBulletAnim));
        Resources.Register("Prefab/Bullet", bullet);
    }

    /// <summary>The launcher's panels, all active: each page finds its objects in StartA, then Start closes them.</summary>
    private static void Launcher(GameObject canvas)
    {
        GameObject boot = Node(canvas, "BootPanel", 540, 960);
        Node(boot, "Ver Text", 540, 1850, typeof(Text));
        Node(boot, "Quadrangle Image", 540, 960, typeof(Image));
        Node(boot, "Inch Image", 540, 1200, typeof(Image));
        Node(boot, "Line Image", 540, 400, typeof(Image));

        GameObject warning = Node(canvas, "WarningPanel", 540, 960);
        GameObject pages = Node(warning, "WarningPages", 540, 960);
        for (int i = 0; i < 3; i++)
            Node(pages, "Warning_" + i, 540, 1100, typeof(Image));
        Button(warning, "Agree Button", 540, 300);
        GameObject bootCheck = Node(warning, "Boot Check Image", 540, 960, typeof(Image));
        Node(bootCheck, "Loading Image", 540, 960, typeof(Image));
        bootCheck.SetActive(false);

        GameObject post = Node(canvas, "CommandPostUIPanel", 540, 960);
        Collider(Node(post, "Setting Image", 100, 1820, typeof(Image)), 150, 150);
        GameObject tabs = Node(post, "Tab Background Image", 540, 960, typeof(Image));
        string[] tabNames = { "Recent Tab Image", "Favorites Tab Image", "A-Z Tab Image" };
        for (int i = 0; i < 3; i++)
        {
            GameObject tab = Node(tabs, tabNames[i], 540, 960, typeof(Image));
            Node(tab, "On", 340 + i * 250, 1820, typeof(Image));
            Node(tab, "Off", 340 + i * 250, 1820, typeof(Image));
            Collider(Node(tabs, "Tab " + i, 340 + i * 250, 1820), 240, 100);
        }
        Node(Node(Node(tabs, "Item View", 540, 960), "Viewport", 540, 960), "Thumbnail Root", 540, 960, typeof(ListLayout));
        GameObject runCheck = Node(post, "Package Run Check Image", 540, 960, typeof(Image));
        Node(runCheck, "Loding Image", 540, 960, typeof(Image));
        Node(runCheck, "Run Text", 540, 800, typeof(Text));

        GameObject master = Node(canvas, "MasterCommandPanel", 540, 960);
        Node(master, "Title Image", 540, 1500, typeof(Image));
        Button(master, "Master Button", 300, 900);
        Button(master, "Slave Button", 780, 900);
        Button(master, "Back Button", 540, 400);

        GameObject setting = Node(canvas, "Setting Panel", 540, 960);
        Node(setting, "Registration Text", 540, 1800, typeof(Text));
        GameObject list = Node(setting, "Setting List", 540, 960);
        string[] items = { "Type Item", "SB Item", "Volume Item", "Shot Point Item", "Subtype Item", "Sensor Check Item", "Product Register Item",
            "Login Check Item", "Update Check Item", "Factory Reset Item", "Save Item", "Back Item", "Quit Item" };
        for (int i = 0; i < items.Length; i++)
        {
            GameObject item = Node(list, items[i], 540, 1650 - i * 110, typeof(Image));
            Collider(item, 900, 100);
            Node(item, "Select Image", 540, 1650 - i * 110, typeof(Image)).SetActive(false);
            Node(item, "Value Text", 800, 1650 - i * 110, typeof(Text));
            if (i > 4)
                continue;
            Collider(Node(item, "Left Button", 650, 1650 - i * 110, typeof(Image)), 100, 100);
            Collider(Node(item, "Right Button", 950, 1650 - i * 110, typeof(Image)), 100, 100);
        }

        GameObject sensor = Node(canvas, "SensorCheck Panel", 540, 960);
        GameObject sensors = Node(sensor, "Sensor", 540, 1400);
        for (int i = 1; i <= 4; i++)
            Node(sensors, "sensor " + i, 100 + i * 180, 1400, typeof(Image));
        Node(sensors, "Disconnect Text", 540, 1300, typeof(Text));
        GameObject arcade = Node(sensor, "Arcade", 540, 1000);
        for (int i = 1; i <= 6; i++)
            Node(arcade, "arcade " + i, i * 150, 1000, typeof(Image));
        Node(arcade, "Disconnect Text", 540, 900, typeof(Text));
        Node(Node(sensor, "Sensor Overlay Image", 540, 700, typeof(Image)), "Sensor Result Text", 540, 700, typeof(Text));
        Button(sensor, "Back Button", 540, 300);

        GameObject product = Node(canvas, "ProductPanel", 540, 960);
        Node(product, "Serial Text", 540, 1400, typeof(Text));
        Node(product, "Message Text", 540, 1200, typeof(Text));
        Button(product, "Register Button", 540, 900);
        Button(product, "Setting Button", 300, 500);
        Button(product, "Quit Button", 780, 500);

        GameObject update = Node(canvas, "UpdateUIPanel", 540, 960);
        Node(update, "Info Text", 540, 960, typeof(Text));
        for (int i = 1; i <= 3; i++)
            Node(update, "Circle" + i + " Image", 540, 1300, typeof(Image));

        GameObject notice = Node(canvas, "NoticePanel", 540, 960, typeof(Image));
        Node(notice, "Notice Text", 540, 1100, typeof(Text));
        Button(notice, "OK Button", 540, 700);
        Button(notice, "Yes Button", 300, 700);
        Button(notice, "No Button", 780, 700);

        GameObject package = Node(null, "UserPackageGame", 540, 960, typeof(Image));
        Collider(package, 900, 160);
        Node(package, "Thumbnail Image", 200, 960, typeof(Image));
        Node(package, "Bookmark Image", 950, 960, typeof(Image));
        Node(package, "New Game Image", 900, 1000, typeof(Image));
        Node(package, "Action Image", 540, 960, typeof(Image));
        Node(package, "Thumbnail Text", 540, 960, typeof(Text));
        Resources.Register("Prefab/UserPackageGame", package);
    }

    /// <summary>The package list's layout group: items one under another, as the command post's first slots.</summary>
    private class ListLayout : MonoBehaviour
    {
        private void Update()
        {
            for (int i = 0; i < transform.childCount; i++)
                transform.GetChild(i).localPosition = new Vector3(0, 705 - i * 173, 1);
        }
    }

    /// <summary>A child at a screen point (origin bottom left); world positions are screen points less the centre.</summary>
    public static GameObject Node(GameObject parent, string name, float x, float y, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent.transform);
        go.transform.position = new Vector3(x - 540, y - 960, 0);
        return go;
    }

    private static void Collider(GameObject go, float w, float h)
    {
        go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
    }

    /// <summary>A touchable button whose first child is its select image.</summary>
    private static GameObject Button(GameObject parent, string name, float x, float y, string select = "Select Image", float size = 300)
    {
        GameObject go = Node(parent, name, x, y, typeof(Image));
        Collider(go, size, size / 2);
        Node(go, select, x, y, typeof(Image)).SetActive(false);
        return go;
    }

    private static List<(FieldInfo field, object value)> s_statics;

    /// <summary>
    /// A new start in the same process begins as a new process would: the scripts' statics (singleton
    /// instances, counters, flags) get back the values they had before the first start.
    /// </summary>
    private static void ResetStatics()
    {
        if (s_statics == null)
        {
            const BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly;
            s_statics = new List<(FieldInfo, object)>();
            foreach (Type type in typeof(Game01MainScript).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                for (Type t = type; t != null; t = t.BaseType)
                {
                    if (t != type && !(t.IsGenericType && t.Assembly == type.Assembly))
                        continue;
                    RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    foreach (FieldInfo f in t.GetFields(statics).Where(f => !f.IsLiteral && !f.IsInitOnly))
                        s_statics.Add((f, f.GetValue(null)));
                }
            }
        }
        foreach ((FieldInfo field, object value) in s_statics)
            field.SetValue(null, value);
    }
}
