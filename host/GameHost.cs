// The host: the Unity player's part, and no more. Unity builds scenes and prefabs from asset files
// that this repository does not hold; the host builds them instead, from the tables below, and
// hands them to the engine stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class GameHost
{
    /// <summary>The scene the player opens first.</summary>
    public const string BootScene = "Boot";

    /// <summary>Each scene's root and the scripts it carries.</summary>
    public static readonly Dictionary<string, Type[]> Scenes = new Dictionary<string, Type[]>
    {
        { BootScene, new[] { typeof(_startGame) } },
        { "SplashScene", new[] { typeof(SplashScene) } },
        { "StartScene", new[] { typeof(StartScene) } },
        { "GameScene", new[] { typeof(GameScene) } },
        { "StoryEditor", new[] { typeof(StoryEditor) } },
    };

    /// <summary>Each prefab that Resources.Load asks for, and the scripts it carries.</summary>
    public static readonly Dictionary<string, Type[]> Prefabs = new Dictionary<string, Type[]>
    {
        { "CoreSource/PanelManager", new[] { typeof(PanelManager) } },
        { "CoreSource/UGuiEffectManager", new[] { typeof(UGuiEffectManager) } },
        { "CoreSource/FontInstance", new[] { typeof(FontInstance) } },
        { "CoreSource/ComTipPanel", new[] { typeof(ComTipPanel) } },
        { "Panels/StartPanel", new[] { typeof(StartPanel) } },
        { "Panels/DebugPanel", new[] { typeof(DebugPanel) } },
        { "Panels/GamePanel", new[] { typeof(GamePanel) } },
        { "Panels/GameUI", new[] { typeof(GameUI) } },
        { "Panels/NoticePanel", new[] { typeof(NoticePanel) } },
        { "Game/prefabs/CamFunc", new[] { typeof(CamFunc) } },
    };

    /// <summary>
    /// Fields, as Script.field, and the scripts of what they hold: for a pfb_* field its prefab, for
    /// an array or list one child per script, for another field the child object, beside the field's
    /// own type.
    /// </summary>
    public static readonly Dictionary<string, Type[]> FieldScripts = new Dictionary<string, Type[]>
    {
        { "SplashScene.m_image", new[] { typeof(RawImage) } },
        { "SplashScene.m_text", new[] { typeof(Text) } },
        { "PanelManager.pfb_layerRoot", new[] { typeof(LayerRoot), typeof(Canvas) } },
        { "LayerRoot.pfb_panelRoot", new[] { typeof(Canvas) } },
        { "UGuiEffectManager.pfb_camera", new[] { typeof(Camera) } },
        { "UGuiEffectManager.pfb_effect", new[] { typeof(UGuiEffect) } },
        { "UGuiEffectManager.pfb_uueffectItem", new[] { typeof(UUEffectShowItem), typeof(RawImage) } },
        { "HttpWaitPanel.m_points", new[] { typeof(RectTransform), typeof(RectTransform), typeof(RectTransform) } },
        { "StartPanel.pfb_session", new[] { typeof(SessionSelectItem), typeof(CxUILang), typeof(Text) } },
        { "GamePanel.pfb_storyShowPanel", new[] { typeof(StoryActionShowPanel) } },
        { "StoryActionShowPanel.m_FadeImage", new[] { typeof(Image) } },
        { "StoryActionShowPanel.pfb_textItem", new[] { typeof(as_textItem) } },
        { "StoryActionShowPanel.pfb_imageItem", new[] { typeof(as_imageItem) } },
        { "StoryActionShowPanel.pfb_comItem", new[] { typeof(as_comItem) } },
        { "StoryActionShowPanel.pfb_ddTextItem", new[] { typeof(as_ddTextItem) } },
        { "StoryActionShowPanel.pfb_selectionItem", new[] { typeof(as_selectionItem) } },
        { "StoryActionShowPanel.pfb_loopTitle", new[] { typeof(as_loopTitleItem) } },
        { "StoryActionShowPanel.pfb_player", new[] { typeof(as_playerItem) } },
        { "StoryActionShowPanel.pfb_playerArea", new[] { typeof(as_playerArea) } },
        { "StoryActionShowPanel.pfb_buttonItem", new[] { typeof(as_buttonItem) } },
        { "StoryActionShowPanel.pfb_warning", new[] { typeof(UIBaseItem), typeof(Image) } },
        { "as_ddTextItem.m_flashItem", new[] { typeof(Image) } },
        { "as_ddTextItem.pfb_ddtext", new[] { typeof(ddtext), typeof(Text), typeof(ContentSizeFitter) } },
        { "CamFunc.pfb_item", new[] { typeof(CamFuncItem) } },
    };

    /// <summary>Asset fields, as Script.field, and the Resources path of the asset they hold.</summary>
    public static readonly Dictionary<string, string> AssetFields = new Dictionary<string, string>
    {
        { "StartScene.m_bg", "Game/sounds/bg" },
        { "FontInstance.fontList", "Game/font/font" },
    };

    static readonly Dictionary<string, GameObject> s_fieldPrefabs = new Dictionary<string, GameObject>();

    /// <summary>Points the player at its data folders and hands the engine the scene and prefab source.</summary>
    public static void Install(string dataPath, string persistentDataPath)
    {
        Engine.Reset();
        s_fieldPrefabs.Clear();
        Engine.SetFolders(dataPath, persistentDataPath);
        Engine.PrefabSource = path => Prefabs.TryGetValue(path, out Type[] scripts) ? BuildPrefab(System.IO.Path.GetFileName(path), scripts) : null;
        Engine.SceneSource = OpenScene;
    }

    static void OpenScene(string name)
    {
        if (!Scenes.TryGetValue(name, out Type[] scripts))
        {
            Debug.LogError("no scene named " + name);
            return;
        }
        GameObject root = UnityEngine.Object.Instantiate(BuildPrefab(name, scripts));
        root.name = name;
        Debug.Log("scene " + name + " loaded");
    }

    /// <summary>
    /// A prefab: a GameObject with a RectTransform and the scripts, whose serialized fields of a
    /// component or GameObject type are filled before Awake, each with a new child built the same way.
    /// </summary>
    public static GameObject BuildPrefab(string name, Type[] scripts)
    {
        return Engine.BuildAsset(() => Build(name, scripts, new List<GameObject>()));
    }

    static GameObject Build(string name, Type[] scripts, List<GameObject> chain)
    {
        var go = new GameObject(name, typeof(RectTransform));
        foreach (Type t in scripts) if (go.GetComponent(t) == null) go.AddComponent(t);
        chain.Add(go);
        foreach (Component c in go.GetComponents<Component>())
            if (!(c is Transform)) Fill(c, go, chain);
        chain.RemoveAt(chain.Count - 1);
        return go;
    }

    static void Fill(Component c, GameObject go, List<GameObject> chain)
    {
        for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                object value = f.GetValue(c);
                if (value == null && f.FieldType == typeof(string)) f.SetValue(c, "");
                else if (value == null && f.FieldType.IsArray) f.SetValue(c, value = Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (value == null && typeof(IList).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) f.SetValue(c, value = Activator.CreateInstance(f.FieldType));
                if (f.IsDefined(typeof(HideInInspector), true) || (value is UnityEngine.Object o && o != null)) continue;
                string key = t.Name + "." + f.Name;
                if (AssetFields.TryGetValue(key, out string path))
                {
                    if (value is IList assets) assets.Add(Resources.Load(path, f.FieldType.GetGenericArguments()[0]));   // a list holds the one asset
                    else f.SetValue(c, Resources.Load(path, f.FieldType));
                }
                else if (f.Name.StartsWith("pfb_")) f.SetValue(c, FieldPrefab(key));
                else if (f.FieldType == typeof(GameObject)) f.SetValue(c, Child(f.Name, Scripts(key), go, chain));
                else if (value is IList list && FieldScripts.TryGetValue(key, out Type[] elements))
                {
                    if (list.IsFixedSize) f.SetValue(c, list = Array.CreateInstance(f.FieldType.GetElementType(), elements.Length));
                    for (int i = 0; i < elements.Length; i++)
                    {
                        Component e = Child(f.Name + i, new[] { elements[i] }, go, chain).GetComponent(elements[i]);
                        if (list.IsFixedSize) list[i] = e; else list.Add(e);
                    }
                }
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                    f.SetValue(c, Owner(f.FieldType, chain) ?? Child(f.Name, Scripts(key, f.FieldType), go, chain).GetComponent(f.FieldType));
            }
    }

    static Type[] Scripts(string key, params Type[] own)
    {
        return FieldScripts.TryGetValue(key, out Type[] more) ? own.Concat(more).ToArray() : own;
    }

    // A script that points at a script of an object it stands in gets that object's, not a new one.
    static Component Owner(Type type, List<GameObject> chain)
    {
        if (typeof(Transform).IsAssignableFrom(type)) return null;
        foreach (GameObject go in chain)
        {
            Component c = go.GetComponent(type);
            if (c != null) return c;
        }
        return null;
    }

    static GameObject Child(string name, Type[] scripts, GameObject parent, List<GameObject> chain)
    {
        GameObject child = Build(name, scripts, chain);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static GameObject FieldPrefab(string key)
    {
        if (!FieldScripts.TryGetValue(key, out Type[] scripts))
        {
            Debug.LogWarning("the host's table has no prefab for " + key);
            return null;
        }
        if (!s_fieldPrefabs.TryGetValue(key, out GameObject pfb))
            s_fieldPrefabs[key] = pfb = BuildPrefab(key.Substring(key.IndexOf('.') + 1), scripts);
        return pfb;
    }

    /// <summary>Opens a scene and runs frames of dt seconds for the given time.</summary>
    public static void Run(string scene, float seconds, float dt = 1 / 30f)
    {
        if (scene != null) UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        Frames(seconds, dt);
    }

    /// <summary>The objects of the scene, as a tree down to the given depth.</summary>
    public static string Tree(int depth)
    {
        var sb = new System.Text.StringBuilder();
        foreach (GameObject go in Engine.Roots()) Tree(go.transform, depth, "", sb);
        return sb.ToString();
    }

    static void Tree(Transform t, int depth, string indent, System.Text.StringBuilder sb)
    {
        if (!t.gameObject.activeSelf || depth == 0) return;
        var scripts = t.GetComponents<MonoBehaviour>().Select(m => m.GetType().Name);
        sb.AppendLine(indent + t.name + (scripts.Any() ? " [" + string.Join(", ", scripts) + "]" : ""));
        foreach (Transform child in t) Tree(child, depth - 1, indent + "  ", sb);
    }

    public static void Frames(float seconds, float dt = 1 / 30f)
    {
        for (float t = 0; t < seconds - dt / 2; t += dt) Engine.Step(dt);
    }
}
