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

/// <summary>
/// All state here is static: the tables are fixed, and only s_fieldPrefabs changes. Install hands
/// the engine its prefab and scene sources, so it is called before Run or Frames; Program calls it
/// once, with the data folder and a per-user folder.
/// </summary>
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
        { "StoryEditor", new[] { typeof(StoryEditor), typeof(bar_shoucangList) } },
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
        { "Effect/glow", new Type[0] },
        { "Game/prefabs/CamFunc", new[] { typeof(CamFunc), typeof(GamePfbDesc) } },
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
        { "UGuiEffectManager.pfb_camera", new[] { typeof(Camera), typeof(UGuiEffectCamera) } },
        { "UGuiEffectManager.pfb_effect", new[] { typeof(UGuiEffect) } },
        { "UGuiEffectManager.pfb_uueffectItem", new[] { typeof(UUEffectShowItem), typeof(RawImage) } },
        { "PanelManager.m_HttpWaitPanelObj", new[] { typeof(HttpWaitPanel) } },
        { "HttpWaitPanel.m_points", new[] { typeof(RectTransform), typeof(RectTransform), typeof(RectTransform) } },
        { "StartPanel.pfb_session", new[] { typeof(SessionSelectItem), typeof(CxUILang), typeof(Text) } },
        { "GamePanel.pfb_storyShowPanel", new[] { typeof(StoryActionShowPanel) } },
        { "DebugPanel.btn_debug", new[] { typeof(FpsDisplay) } },
        // The story editor: its panels' prefabs, the property panel of each action type, the stage.
        { "StoryEditor.pfb_effectEditor", new[] { typeof(SE_StoryEffectEdit) } },
        { "StoryEditor.pfb_selectionsPanel", new[] { typeof(se_selectionsPanel) } },
        { "StoryEditor.pfb_playerinfoPanel", new[] { typeof(se_playerInfoPanel) } },
        { "StoryEditor.pfb_relationEditPanel", new[] { typeof(se_relationEditPanel) } },
        { "StoryEditor.pfb_loopTitlePanel", new[] { typeof(se_loopTitlePanel) } },
        { "StoryEditor.pfb_finishTimePanel", new[] { typeof(se_finishTimePanel) } },
        { "StoryEditorPanel.pfb_storyShowPanel", new[] { typeof(StoryActionShowPanel) } },
        { "StoryActionShowPanel.pfb_imageItem", new[] { typeof(as_imageItem) } },
        { "StoryActionShowPanel.pfb_textItem", new[] { typeof(as_textItem) } },
        { "StoryActionShowPanel.pfb_comItem", new[] { typeof(as_comItem) } },
        { "StorySelectPanel.pfb_storyItem", new[] { typeof(StoryItem) } },
        { "SE_ActionListPanel.pfb_item", new[] { typeof(SE_ActionListItem) } },
        { "SE_PropertyPanel.m_proPanels", new[] { typeof(Pro_CombinAction), typeof(Pro_PlayVoice), typeof(Pro_DelayAction),
            typeof(Pro_ShowText), typeof(Pro_ShowImage), typeof(Pro_ShowDDText), typeof(Pro_ObjectAni), typeof(Pro_ObjectDel),
            typeof(Pro_ActionJump), typeof(Pro_ConnectText), typeof(Pro_SingleAnswer), typeof(Pro_MutipleAnswer),
            typeof(Pro_shakeScreen), typeof(Pro_fadeInOut), typeof(Pro_SingleSelect), typeof(Pro_LoadPrefabs),
            typeof(Pro_CreateTitle), typeof(Pro_ChangeTitle), typeof(Pro_HideTitle), typeof(Pro_ActionJumpStory) } },
        { "Pro_ShowDDText.pfb_item", new[] { typeof(se_ddTextItem) } },
        { "Pro_ObjectDel.pfb_item", new[] { typeof(se_removeItem) } },
        { "StoryExtralPanel.pfb_shoucang", new[] { typeof(extral_shoucang) } },
        { "SE_ChildObjectPanel.pfb_comitem", new[] { typeof(se_comChildItem) } },
        { "SE_ChildObjectPanel.pfb_imageItem", new[] { typeof(se_imageChildItem) } },
        { "SE_ChildObjectPanel.pfb_textItem", new[] { typeof(se_textChildItem) } },
        { "SE_VoiceSelectPanel.pfb_item", new[] { typeof(audio_select_item) } },
        { "SE_ImageSelectPanel.pfb_imageItem", new[] { typeof(ImageSelectItem) } },
        { "StoryShouCangPanel.pfb_item", new[] { typeof(StoryShouCangItem) } },
        { "bar_shoucangList.pfb_item", new[] { typeof(StoryShouCangItem) } },
        { "SE_StoryEffectEdit.pfb_effectItem", new[] { typeof(se_effectItem) } },
        { "se_selectionsPanel.pfb_selectionItem", new[] { typeof(se_selectionItem), typeof(Image) } },
        { "se_relationEditPanel.pfb_relationAlpha", new[] { typeof(se_relationAlphaItem) } },
        { "se_relationEditPanel.pfb_relationDistance", new[] { typeof(se_relationDistanceItem) } },
        { "StoryActionShowPanel.pfb_ddTextItem", new[] { typeof(as_ddTextItem) } },
        { "as_baseItem.pfb_bound", new[] { typeof(as_bound) } },
        { "SE_StoryEffectEdit.m_proPanels", new[] { typeof(se_baseEffectPanel), typeof(se_moveToEffectPanel), typeof(se_rotateToEffectPanel), typeof(se_scaleToEffectPanel), typeof(se_fadeToEffectPanel), typeof(se_colorToEffectPanel), typeof(se_delayEffectPanel), typeof(se_baseEffectPanel), typeof(se_audioEffectPanel), typeof(se_layerEffectPanel) } },
        { "MessagePanel.pfb_label", new[] { typeof(Com_sysmsg_label), typeof(Image), typeof(UIImage) } },
        { "as_ddTextItem.pfb_ddtext", new[] { typeof(ddtext), typeof(Text), typeof(ContentSizeFitter) } },
        { "as_ddTextItem.m_flashItem", new[] { typeof(Image) } },
        { "StoryActionShowPanel.m_FadeImage", new[] { typeof(Image) } },
        { "CamFunc.pfb_item", new[] { typeof(CamFuncItem) } },
        { "StoryExtralPanel.m_altogs", new[] { typeof(Toggle), typeof(Toggle), typeof(Toggle), typeof(Toggle), typeof(Toggle),
            typeof(Toggle), typeof(Toggle), typeof(Toggle), typeof(Toggle) } },
        { "se_finishTimePanel.m_toggle", new[] { typeof(Toggle), typeof(Toggle), typeof(Toggle) } },
        { "StoryActionShowPanel.pfb_selectionItem", new[] { typeof(as_selectionItem), typeof(BoxCollider2D) } },
        { "StoryActionShowPanel.pfb_loopTitle", new[] { typeof(as_loopTitleItem) } },
        { "as_loopTitleItem.m_text", new[] { typeof(ContentSizeFitter) } },
        { "StoryActionShowPanel.pfb_player", new[] { typeof(as_playerItem), typeof(BoxCollider2D) } },
        { "StoryActionShowPanel.pfb_playerArea", new[] { typeof(as_playerArea) } },
        { "StoryActionShowPanel.pfb_buttonItem", new[] { typeof(as_buttonItem) } },
        { "StoryActionShowPanel.pfb_warning", new[] { typeof(UIBaseItem), typeof(Image) } },
    };

    // The options of the ease dropdowns: one per storyBaseEffect.easeType, in the enum's order.
    static readonly string[] Eases = Enum.GetNames(typeof(storyBaseEffect.easeType));

    /// <summary>
    /// What the inspector sets on the object a field holds, as Script.field (Script.field[i] for element
    /// i of an array or list) -> member and value pairs; the member "name" names the object, and
    /// "options" gives its dropdown the options.
    /// </summary>
    public static readonly Dictionary<string, object[]> HeldValues = new Dictionary<string, object[]>
    {
        { "StoryExtralPanel.m_posX", new object[] { "isInt", true, "min", -2000f, "max", 2000f } },
        { "StoryExtralPanel.m_posY", new object[] { "isInt", true, "min", -2000f, "max", 2000f } },
        { "StoryExtralPanel.m_width", new object[] { "isInt", true, "min", 0f, "max", 2000f } },
        { "StoryExtralPanel.m_height", new object[] { "isInt", true, "min", 0f, "max", 2000f } },
        { "StoryExtralPanel.m_rotateZ", new object[] { "isInt", true, "min", -360f, "max", 360f } },
        { "StoryExtralPanel.m_scaleX", new object[] { "min", -10f, "max", 10f } },
        { "StoryExtralPanel.m_scaleY", new object[] { "min", -10f, "max", 10f } },
        { "StoryExtralPanel.m_fontSize", new object[] { "isInt", true, "min", 1f, "max", 200f } },
        { "StoryExtralPanel.m_altogs[0]", new object[] { "name", "0_0" } },
        { "StoryExtralPanel.m_altogs[1]", new object[] { "name", "0_1" } },
        { "StoryExtralPanel.m_altogs[2]", new object[] { "name", "0_2" } },
        { "StoryExtralPanel.m_altogs[3]", new object[] { "name", "1_0" } },
        { "StoryExtralPanel.m_altogs[4]", new object[] { "name", "1_1" } },
        { "StoryExtralPanel.m_altogs[5]", new object[] { "name", "1_2" } },
        { "StoryExtralPanel.m_altogs[6]", new object[] { "name", "2_0" } },
        { "StoryExtralPanel.m_altogs[7]", new object[] { "name", "2_1" } },
        { "StoryExtralPanel.m_altogs[8]", new object[] { "name", "2_2" } },
        { "se_moveToEffectPanel.easeType", new object[] { "options", Eases } },
        { "se_rotateToEffectPanel.easeType", new object[] { "options", Eases } },
        { "se_scaleToEffectPanel.easeType", new object[] { "options", Eases } },
        { "se_fadeToEffectPanel.easeType", new object[] { "options", Eases } },
        { "se_colorToEffectPanel.easeType", new object[] { "options", Eases } },
        { "ColorSelectPanel.v_r", new object[] { "isInt", true, "max", 255f } },
        { "ColorSelectPanel.v_g", new object[] { "isInt", true, "max", 255f } },
        { "ColorSelectPanel.v_b", new object[] { "isInt", true, "max", 255f } },
        { "ColorSelectPanel.v_a", new object[] { "isInt", true, "max", 255f } },
    };

    /// <summary>
    /// Values of serialized fields that are not objects, as Script.field with the script's own type,
    /// set on the prefab before Awake as Unity's prefab files hold them (null: a reference left empty).
    /// </summary>
    public static readonly Dictionary<string, object> FieldValues = new Dictionary<string, object>
    {
        { "Pro_CombinAction.m_type", SE_Config.ActionType.combin_actions },
        { "Pro_PlayVoice.m_type", SE_Config.ActionType.play_voice },
        { "Pro_DelayAction.m_type", SE_Config.ActionType.play_delay },
        { "Pro_ShowText.m_type", SE_Config.ActionType.show_text },
        { "Pro_ShowImage.m_type", SE_Config.ActionType.show_image },
        { "Pro_ShowDDText.m_type", SE_Config.ActionType.show_ddText },
        { "Pro_ObjectAni.m_type", SE_Config.ActionType.object_ani },
        { "Pro_ObjectDel.m_type", SE_Config.ActionType.object_del },
        { "Pro_ActionJump.m_type", SE_Config.ActionType.jump_action },
        { "Pro_ConnectText.m_type", SE_Config.ActionType.connect_text },
        { "Pro_SingleAnswer.m_type", SE_Config.ActionType.single_answer },
        { "Pro_MutipleAnswer.m_type", SE_Config.ActionType.mutiple_answer },
        { "Pro_shakeScreen.m_type", SE_Config.ActionType.shake_screen },
        { "Pro_fadeInOut.m_type", SE_Config.ActionType.fade_inout },
        { "Pro_SingleSelect.m_type", SE_Config.ActionType.single_select },
        { "Pro_LoadPrefabs.m_type", SE_Config.ActionType.load_prefab },
        { "Pro_CreateTitle.m_type", SE_Config.ActionType.create_title },
        { "Pro_ChangeTitle.m_type", SE_Config.ActionType.change_title },
        { "Pro_HideTitle.m_type", SE_Config.ActionType.hide_title },
        { "Pro_ActionJumpStory.m_type", SE_Config.ActionType.jump_story },
        { "as_bound.m_parent", null },          // each set by the script that makes the object
        { "extral_shoucang.m_parent", null },
        { "se_ddTextItem.m_parent", null },
        { "GamePfbDesc.desc", "count|target time|clock speed, for each clock|tolerance; times in hundredths of a second" },
    };

    /// <summary>
    /// Toggles, as Script.field (each toggle of an array or list), and the script's method that their
    /// onValueChanged calls; the toggles of one script share one toggle group.
    /// </summary>
    public static readonly Dictionary<string, string> ToggleHandlers = new Dictionary<string, string>
    {
        { "StoryExtralPanel.m_altogs", "OnAlChanged" },
        { "se_finishTimePanel.m_toggle", "OnToggleChanged" },
        { "Pro_ObjectDel.m_removeAll", "OnRemoveTypeChanged" },
        { "Pro_ObjectDel.m_removeSelect", "OnRemoveTypeChanged" },
        { "Pro_ObjectDel.m_removeOthers", "OnRemoveTypeChanged" },
    };

    /// <summary>Fields, as Script.field, that hold a script of the object another field of the script holds.</summary>
    public static readonly Dictionary<string, string> SameObjects = new Dictionary<string, string>
    {
        { "PanelManager.m_HttpWaitPanel", "m_HttpWaitPanelObj" },
    };

    /// <summary>Asset fields, as Script.field, and the Resources path of the asset they hold.</summary>
    public static readonly Dictionary<string, string> AssetFields = new Dictionary<string, string>
    {
        { "StartScene.m_bg", "Game/sounds/bg" },
    };

    /// <summary>Asset list fields, as Script.field, and the Resources paths of the assets they hold.</summary>
    public static readonly Dictionary<string, string[]> AssetLists = new Dictionary<string, string[]>
    {
        { "FontInstance.fontList", new[] { "Fonts/sans", "Fonts/serif" } },
    };

    /// <summary>
    /// Prefabs built for pfb_* fields, keyed by Script.field. Every instance of a script that
    /// reaches the same key gets the same prefab object rather than a fresh build. Install empties
    /// it.
    /// </summary>
    static readonly Dictionary<string, GameObject> s_fieldPrefabs = new Dictionary<string, GameObject>();

    /// <summary>Points the player at its data folders and hands the engine the scene and prefab source.</summary>
    public static void Install(string dataPath, string persistentDataPath)
    {
        // The engine is reset first and the cache is cleared with it, so a prefab built under an
        // earlier install is not handed out again.
        Engine.Reset();
        s_fieldPrefabs.Clear();
        Engine.SetFolders(dataPath, persistentDataPath);
        // Only the file-name part of the Resources path names the built object, so
        // "Panels/StartPanel" gives an object named StartPanel. A path missing from Prefabs yields
        // null instead of a build.
        Engine.PrefabSource = path => Prefabs.TryGetValue(path, out Type[] scripts) ? BuildPrefab(System.IO.Path.GetFileName(path), scripts) : null;
        Engine.SceneSource = OpenScene;
    }

    /// <summary>
    /// Builds a scene's root from the Scenes table and instantiates it, so the scene's scripts run
    /// on a copy of the built object.
    /// </summary>
    static void OpenScene(string name)
    {
        // An unknown scene name is logged and nothing is created, so the scene stays as it was.
        if (!Scenes.TryGetValue(name, out Type[] scripts))
        {
            Debug.LogError("no scene named " + name);
            return;
        }
        GameObject root = UnityEngine.Object.Instantiate(BuildPrefab(name, scripts));
        // The copy is renamed to the bare scene name, whatever name Instantiate gave it; Tree
        // prints this name as the root.
        root.name = name;
        Debug.Log("scene " + name + " loaded");
    }

    /// <summary>
    /// A prefab: a GameObject with a RectTransform and the scripts, whose serialized fields of a
    /// component or GameObject type are filled before Awake, each with a new child built the same way.
    /// </summary>
    public static GameObject BuildPrefab(string name, Type[] scripts)
    {
        // Each call starts an empty ancestor chain, so Owner never reaches into an object built by
        // another call, such as a shared pfb_* prefab.
        return Engine.BuildAsset(() => Build(name, scripts, new List<GameObject>()));
    }

    /// <summary>
    /// Makes one object and fills its scripts' fields, which may build children recursively through
    /// Child. The chain is the stack of objects under construction, outermost first.
    /// </summary>
    static GameObject Build(string name, Type[] scripts, List<GameObject> chain)
    {
        var go = new GameObject(name, typeof(RectTransform));
        // The GetComponent check adds each type once. The RectTransform already exists, so listing
        // RectTransform adds nothing. The same holds when Scripts puts a field's own type next to
        // an identical table entry, as with SplashScene.m_image giving RawImage twice.
        foreach (Type t in scripts) if (go.GetComponent(t) == null) go.AddComponent(t);
        // The object is on the chain while its own fields are filled, so a field typed as one of
        // its own scripts resolves to that script through Owner.
        chain.Add(go);
        foreach (Component c in go.GetComponents<Component>())
            if (!(c is Transform)) { Fill(c, go, chain); WireToggles(c); }
        // Popping the object here keeps the chain to the current line of ancestors, so siblings
        // never see each other through Owner.
        chain.RemoveAt(chain.Count - 1);
        return go;
    }

    /// <summary>
    /// Gives a component's serialized fields the values a prefab file would hold. Fields are taken
    /// class by class, from the concrete type up to, but not including, MonoBehaviour. For built-in
    /// components the walk ends when BaseType runs out.
    /// </summary>
    static void Fill(Component c, GameObject go, List<GameObject> chain)
    {
        for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Readonly and [NonSerialized] fields are skipped. So is any non-public field
                // without [SerializeField], matching which fields Unity serializes.
                if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                // FieldValues is keyed by the component's concrete type, not the declaring class.
                // A base-class field such as m_type can therefore get a different value for each
                // Pro_* subclass. A listed value, null included, ends the field's handling.
                if (FieldValues.TryGetValue(c.GetType().Name + "." + f.Name, out object set)) { f.SetValue(c, set); continue; }
                object value = f.GetValue(c);
                // Null strings, arrays and concrete lists are replaced by empty ones, as
                // deserialization leaves them. value is updated for arrays and lists so the list
                // branches below see the new instance.
                if (value == null && f.FieldType == typeof(string)) f.SetValue(c, "");
                else if (value == null && f.FieldType.IsArray) f.SetValue(c, value = Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (value == null && typeof(IList).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) f.SetValue(c, value = Activator.CreateInstance(f.FieldType));
                // The remaining tables are keyed by the declaring class, so one entry such as
                // as_baseItem.pfb_bound covers every subclass that inherits the field.
                string key = t.Name + "." + f.Name;
                // Fields marked [HideInInspector] are left alone. So are fields that already hold
                // a live Unity object, for example one placed there by a field initializer or an
                // earlier step.
                if (f.IsDefined(typeof(HideInInspector), true) || (value is UnityEngine.Object o && o != null)) continue;
                // The branches below are tried in order and only the first that fits applies. A
                // field matching none, such as an int, an enum or an abstract component type,
                // keeps its default.
                if (AssetFields.TryGetValue(key, out string path)) f.SetValue(c, Resources.Load(path, f.FieldType));
                else if (value is IList assets && AssetLists.TryGetValue(key, out string[] paths))
                    foreach (string p in paths) assets.Add(Resources.Load(p, f.FieldType.GetGenericArguments()[0]));
                else if (f.Name.StartsWith("pfb_")) f.SetValue(c, FieldPrefab(key));
                else if (f.FieldType == typeof(GameObject)) f.SetValue(c, Values(key, Child(f.Name, Scripts(key), go, chain)));
                else if (value is IList list && FieldScripts.TryGetValue(key, out Type[] elements))
                {
                    // An array is replaced by one sized to the table. For example,
                    // se_finishTimePanel.m_toggle becomes a Toggle[3]. A list keeps its instance
                    // and is appended to.
                    if (list.IsFixedSize) f.SetValue(c, list = Array.CreateInstance(f.FieldType.GetElementType(), elements.Length));
                    for (int i = 0; i < elements.Length; i++)
                    {
                        // Each element gets its own child, named field plus index, with the
                        // Script.field[i] values applied. For StoryExtralPanel.m_altogs, child
                        // m_altogs3 carries one Toggle and is renamed "1_0".
                        Component e = Values(key + "[" + i + "]", Child(f.Name + i, new[] { elements[i] }, go, chain)).GetComponent(elements[i]);
                        if (list.IsFixedSize) list[i] = e; else list.Add(e);
                    }
                }
                else if (SameObjects.TryGetValue(key, out string other))
                    f.SetValue(c, ((GameObject)t.GetField(other).GetValue(c)).GetComponent(f.FieldType));
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                    f.SetValue(c, Owner(f.FieldType, chain) ?? Values(key, Child(f.Name, Scripts(key, f.FieldType), go, chain)).GetComponent(f.FieldType));
            }
    }

    /// <summary>
    /// Gives the toggles that this script's ToggleHandlers entries name a handler and a ToggleGroup
    /// on the script's own object.
    /// </summary>
    static void WireToggles(Component c)
    {
        // The group is made only when the first toggle is wired, then shared by every entry of
        // this script. So Pro_ObjectDel's three toggles form one group, and a script with no
        // entries gets none.
        ToggleGroup group = null;
        // The trailing dot keeps a type whose name is a prefix of another from taking that type's
        // entries.
        foreach (var pair in ToggleHandlers.Where(p => p.Key.StartsWith(c.GetType().Name + ".")))
        {
            // GetField with only a name finds public fields, so a listed field must be public.
            object held = c.GetType().GetField(pair.Key.Substring(pair.Key.IndexOf('.') + 1)).GetValue(c);
            // An array or list of toggles wires each one. Any other value is cast to a single
            // Toggle.
            foreach (Toggle toggle in held as IEnumerable<Toggle> ?? new[] { (Toggle)held })
                Engine.WireToggle(toggle, group = group ?? c.gameObject.AddComponent<ToggleGroup>(), (MonoBehaviour)c, pair.Value);
        }
    }

    /// <summary>
    /// Applies HeldValues for a key to an object, then returns that object so calls can be chained.
    /// A key with no entry returns it unchanged.
    /// </summary>
    static GameObject Values(string key, GameObject go)
    {
        if (!HeldValues.TryGetValue(key, out object[] values)) return go;
        // The entry is read as pairs, member then value. For example, StoryExtralPanel.m_posX sets
        // isInt true, min -2000f and max 2000f.
        for (int i = 0; i < values.Length; i += 2)
        {
            string member = (string)values[i];
            if (member == "name") { go.name = (string)values[i + 1]; continue; }
            // The options list needs a Dropdown on the object, so an options entry only suits a
            // field whose object carries one.
            if (member == "options") { go.GetComponent<Dropdown>().AddOptions(((string[])values[i + 1]).ToList()); continue; }
            // A plain member is set on every component of the object that has a field of that
            // name. The value's boxed type must match the field, which is why the ranges are
            // written as floats.
            foreach (Component c in go.GetComponents<Component>())
            {
                FieldInfo f = c.GetType().GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) f.SetValue(c, values[i + 1]);
            }
        }
        return go;
    }

    /// <summary>
    /// The field's own type comes first, so Build adds it before the table's scripts.
    /// Scripts("SplashScene.m_text", typeof(Text)) gives Text twice, and Build keeps one.
    /// </summary>
    static Type[] Scripts(string key, params Type[] own)
    {
        return FieldScripts.TryGetValue(key, out Type[] more) ? own.Concat(more).ToArray() : own;
    }

    // A script that points at a script of an object it stands in gets that object's, not a new one.
    static Component Owner(Type type, List<GameObject> chain)
    {
        // Every object has a Transform, so matching one would always return the outermost object.
        // A Transform-typed field gets a child of its own instead.
        if (typeof(Transform).IsAssignableFrom(type)) return null;
        // The search runs from the outermost ancestor to the object being built, so the outermost
        // carrier of the type wins.
        foreach (GameObject go in chain)
        {
            Component c = go.GetComponent(type);
            if (c != null) return c;
        }
        return null;
    }

    /// <summary>
    /// The child is built, with its own fields filled, before it is parented. Throughout, the chain
    /// still holds the parent and its ancestors.
    /// </summary>
    static GameObject Child(string name, Type[] scripts, GameObject parent, List<GameObject> chain)
    {
        GameObject child = Build(name, scripts, chain);
        // Passing false keeps the child's local position, rotation and scale rather than adjusting
        // them to hold a world position.
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>
    /// Returns the prefab for a pfb_* field. The prefab is built on first request under the part of
    /// the key after the dot, such as pfb_storyShowPanel.
    /// </summary>
    static GameObject FieldPrefab(string key)
    {
        // A pfb_* field with no table entry is left null after the warning.
        if (!FieldScripts.TryGetValue(key, out Type[] scripts))
        {
            Debug.LogWarning("the host's table has no prefab for " + key);
            return null;
        }
        // The cache is keyed by Script.field, not by script types. GamePanel.pfb_storyShowPanel
        // and StoryEditorPanel.pfb_storyShowPanel therefore get separate prefabs, even though both
        // carry StoryActionShowPanel.
        if (!s_fieldPrefabs.TryGetValue(key, out GameObject pfb))
            s_fieldPrefabs[key] = pfb = BuildPrefab(key.Substring(key.IndexOf('.') + 1), scripts);
        return pfb;
    }

    /// <summary>Opens a scene and runs frames of dt seconds for the given time.</summary>
    public static void Run(string scene, float seconds, float dt = 1 / 30f)
    {
        // A null scene skips loading, so frames run on whatever scene is already open.
        if (scene != null) UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        Frames(seconds, dt);
    }

    /// <summary>The objects of the scene, as a tree down to the given depth.</summary>
    public static string Tree(int depth)
    {
        // Lists every root the engine reports, one line per object, children indented below their
        // parent.
        var sb = new System.Text.StringBuilder();
        foreach (GameObject go in Engine.Roots()) Tree(go.transform, depth, "", sb);
        return sb.ToString();
    }

    /// <summary>
    /// depth counts levels including t itself. Depth 1 prints only t, and Program's 5 prints roots
    /// and four levels below.
    /// </summary>
    static void Tree(Transform t, int depth, string indent, System.Text.StringBuilder sb)
    {
        // An object whose own active flag is off is not printed, and neither are any of its
        // children, active or not.
        if (!t.gameObject.activeSelf || depth == 0) return;
        var scripts = t.GetComponents<MonoBehaviour>().Select(m => m.GetType().Name);
        Text label = t.GetComponent<Text>();
        // A line holds the name, the MonoBehaviour type names in brackets when there are any, and
        // a Text's non-empty text in quotes.
        sb.AppendLine(indent + t.name + (scripts.Any() ? " [" + string.Join(", ", scripts) + "]" : "") + (label != null && label.text.Length > 0 ? " \"" + label.text + "\"" : ""));
        foreach (Transform child in t) Tree(child, depth - 1, indent + "  ", sb);
    }

    /// <summary>
    /// Steps the engine in fixed frames of dt seconds, covering the given time.
    /// </summary>
    public static void Frames(float seconds, float dt = 1 / 30f)
    {
        // The half-frame margin absorbs float drift in t, so the count is seconds/dt rounded. For
        // example, 12 s at 1/30 runs 360 steps, whether t ends a hair under or over 12. Zero or
        // negative seconds run no steps.
        for (float t = 0; t < seconds - dt / 2; t += dt) Engine.Step(dt);
    }
}
