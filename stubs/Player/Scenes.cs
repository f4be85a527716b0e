// Stand-in for the engine's scenes (stubs/Player): builds each program's objects, as plainly as the
// scripts' lookups by name allow, with a collider where a touch must hit and blank art.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>A new start of a program ("game01" or "launcher"): the engine reset, the scene built, its main script added.</summary>
    public static GameObject Boot(string program, string dataPath = null)
    {
        ResetSingletons();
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

    /// <summary>Singletons keep their instance in statics; a new start in the same process begins without them.</summary>
    private static void ResetSingletons()
    {
        foreach (Type type in typeof(Game01MainScript).Assembly.GetTypes())
        {
            for (Type t = type.BaseType; t != null; t = t.BaseType)
            {
                if (!t.IsGenericType || (t.GetGenericTypeDefinition() != typeof(Singleton<>) && t.GetGenericTypeDefinition() != typeof(SingletonA<>)))
                    continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                {
                    if (f.Name == "_instance") f.SetValue(null, null);
                    if (f.Name == "_bCreateSingleton") f.SetValue(null, false);
                }
            }
        }
    }
}
