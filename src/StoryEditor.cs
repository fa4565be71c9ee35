/*
 * Acts as the single scene controller for a story editing UI. Awake registers the static instance
 * and leaves only the story select panel showing; other code then opens each picker or dialog
 * panel through it, passing a callback along. ShowPopMsg shows a timed message, and the countdown
 * in Update hides it. Three ShouCang lists of actions, effects and ExtralData records are kept in
 * memory and mirrored to byte files under Application.persistentDataPath: each Add reloads its
 * file, appends and rewrites it, while Delete removes from the loaded list and rewrites.
 * ObjectState and its subclasses hold an object's values after a chain of effects.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Collections;
using System;

public class StoryEditor : MonoBehaviour
{
    /// <summary>
    /// Awake sets this, and Valied and Instance read it, so both report nothing until Awake has
    /// run; a later StoryEditor's Awake replaces it.
    /// </summary>
    static StoryEditor _instance;

    public Text m_popText;

    /// <summary>
    /// Seconds the pop message has left; ShowPopMsg sets it to 3 and Update counts it down.
    /// </summary>
    float m_popDelay;

    public StorySelectPanel _storySelectPanel;
    public StoryEditorPanel _storyEditorPanel;
    public SE_VoiceSelectPanel _voiceSelectPanel;
    public SE_ImageSelectPanel _imageSelectPanel;
    public StoryMessagePanel _messagePanel;
    public ColorSelectPanel _colorSelectPanel;
    public SE_InputPanel _inputPanel;
    public StoryShouCangPanel _storyShouCangPanel;
    public StoryDescPanel _storyDescPanel;

    public GameObject pfb_effectEditor;
    public GameObject pfb_selectionsPanel;
    public GameObject pfb_playerinfoPanel;
    public GameObject pfb_relationEditPanel;
    public GameObject pfb_loopTitlePanel;
    public GameObject pfb_finishTimePanel;

    /// <summary>
    /// Loaded from sc.byte by InitActionShouCang and written back in list order by
    /// SaveActionShouCang.
    /// </summary>
    [HideInInspector]
    public List<SE_BaseAction> m_ActionShouCang = new List<SE_BaseAction>();
    /// <summary>
    /// Loaded from effect_sc.byte with each entry's m_desc, and written back by SaveEffectShouCang.
    /// </summary>
    [HideInInspector]
    public List<storyBaseEffect> m_AllEffectShouCang = new List<storyBaseEffect>();
    /// <summary>
    /// Loaded from and saved to extral_sc.byte.
    /// </summary>
    [HideInInspector]
    public List<ExtralData> m_ExtralShouCang = new List<ExtralData>();

    /// <summary>
    /// The stream carries no field tags, so read and write must list the fields in the same order:
    /// pos, size, scale, rotate, fontSize, fontcolor, font, fontal.
    /// </summary>
    public class ExtralData
    {
        public FVector2 pos;
        public FVector2 size;
        public FVector2 scale;
        public int rotate;
        public int fontSize;
        public IColor fontcolor;
        public int font;
        public int fontal;

        public void read(BitRecover br)
        {
            pos = br.getVector2();
            size = br.getVector2();
            scale = br.getVector2();
            rotate = br.getInt();
            fontSize = br.getInt();
            fontcolor = br.getColor();
            font = br.getInt();
            fontal = br.getInt();
        }

        public void write(BitRecover br)
        {
            br.addBytes(pos);
            br.addBytes(size);
            br.addBytes(scale);
            br.addBytes(rotate);
            br.addBytes(fontSize);
            br.addBytes(fontcolor);
            br.addBytes(font);
            br.addBytes(fontal);
        }
    }

    /// <summary>
    /// processEffect moves each field straight to the effect's target value and does not step
    /// through values between.
    /// </summary>
    public class ObjectState
    {
        public enum Type
        {
            none,
            Image,
            text
        }

        public int uuid;
        public Type type = Type.none;
        public Vector2 pos;
        public Vector2 scale;
        public Vector2 baseScale;
        public Vector3 rotate;
        public string name = string.Empty;
        public IColor color = IColor.white;
        /// <summary>
        /// Any effect type not listed here leaves the state unchanged.
        /// </summary>
        public void processEffect(storyBaseEffect effect)
        {
            switch (effect.m_type)
            {
                case storyBaseEffect.EffectType.moveTo:
                    _process(effect as storyMoveToEffect);
                    break;
                case storyBaseEffect.EffectType.fadeTo:
                    _process(effect as storyFadeToEffect);
                    break;
                case storyBaseEffect.EffectType.rotateTo:
                    _process(effect as storyRotateToEffect);
                    break;
                case storyBaseEffect.EffectType.scaleTo:
                    _process(effect as storyScaleToEffect);
                    break;
                case storyBaseEffect.EffectType.colorTo:
                    _process(effect as storyColorToEffect);
                    break;
                case storyBaseEffect.EffectType.queue:
                    _process(effect as storyQueueEffect);
                    break;
            }
        }

        void _process(storyMoveToEffect effect)
        {
            pos = new Vector2((float)effect.x, (float)effect.y);
        }
        void _process(storyFadeToEffect effect)
        {
            // The effect's alpha is scaled by 255 and truncated: 0.5 gives (int)127.5, which is
            // 127.
            color.a = (int)(effect.a * 255);
        }
        void _process(storyRotateToEffect effect)
        {
            rotate = new Vector3((float)effect.x, (float)effect.y, (float)effect.z);
        }
        void _process(storyScaleToEffect effect)
        {
            scale = new Vector2((float)effect.x, (float)effect.y);
        }
        void _process(storyColorToEffect effect)
        {
            color = effect.color;
        }
        /// <summary>
        /// Applies the queued effects in list order, so a later one wins: moveTo (1,2) then moveTo
        /// (3,4) leaves pos at (3,4). Nested queues recurse through processEffect.
        /// </summary>
        void _process(storyQueueEffect effect)
        {
            for (int i = 0; i < effect.m_effectList.Count; i++)
            {
                processEffect(effect.m_effectList[i]);
            }
        }
    }
    /// <summary>
    /// The constructor sets type to Image, and the size starts at 100 by 100 with a white font
    /// color.
    /// </summary>
    public class ImageState : ObjectState
    {
        public Vector2 size = new Vector2(100, 100);
        public string text;
        public int fontSize;
        public int font;
        public IColor fontColor = IColor.white;
        public List<base_child_data> childObjects = new List<base_child_data>();
        public ImageState()
        {
            type = Type.Image;
        }
    }
    public class TextState : ObjectState
    {
        public int m_w;
        public int m_h;
        public int m_size;
        public int m_time;
        public string m_text;
        public int font;
        public TextState()
        {
            type = Type.text;
        }
    }

    /// <summary>
    /// True once an instance has run Awake.
    /// </summary>
    public static bool Valied
    {
        get
        {
            return _instance != null;
        }
    }

    public static StoryEditor Instance
    {
        get
        {
            return _instance;
        }
    }

    public bool Review { get; set; }

    /// <summary>
    /// Reading this property has a side effect: in Review mode it shows a pop message and returns
    /// false, so read it once, just before an edit.
    /// </summary>
    public bool checkEditAble
    {
        get
        {
            if (Review)
            {
                ShowPopMsg("预览模式不允许进行这项操作");
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Besides registering the instance, this turns Review off, hides the pop text and every panel
    /// except the story select panel, and loads the UI language strings.
    /// </summary>
    void Awake()
    {
        _instance = this;
        Review = false;
        as_baseItem.useBound = true;
        m_popText.gameObject.SetActive(false);
        _storySelectPanel.gameObject.SetActive(true);
        _storyEditorPanel.gameObject.SetActive(false);
        _voiceSelectPanel.gameObject.SetActive(false);
        _imageSelectPanel.gameObject.SetActive(false);
        _messagePanel.gameObject.SetActive(false);
        _colorSelectPanel.gameObject.SetActive(false);
        _inputPanel.gameObject.SetActive(false);
        _storyShouCangPanel.gameObject.SetActive(false);
        _storyDescPanel.gameObject.SetActive(false);
        CxLanguage.CxLanguage.Instance.LoadUILangs();
        var m = SoundManager.Instance;
    }

    /// <summary>
    /// True only when the object the EventSystem has selected carries an InputField; when nothing
    /// is selected the result is false.
    /// </summary>
    public static bool IsFocusOnInputText()
    {
        if (EventSystem.current.currentSelectedGameObject == null) return false;
        if (EventSystem.current.currentSelectedGameObject.GetComponent<InputField>() != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns a new list on each call. It stays empty when no editor panel is assigned; otherwise
    /// StoryData.GetAllItems fills it, and GetCurrentMainItems does the same through GetMainItems.
    /// </summary>
    public List<SE_BaseAction> GetCurentAllItems()
    {
        List<SE_BaseAction> result = new List<SE_BaseAction>();
        if (_storyEditorPanel != null)
        {
            _storyEditorPanel.m_StoryData.GetAllItems(result);
        }
        return result;
    }

    public List<SE_BaseAction> GetCurrentMainItems()
    {
        List<SE_BaseAction> result = new List<SE_BaseAction>();
        if (_storyEditorPanel != null)
        {
            _storyEditorPanel.m_StoryData.GetMainItems(result);
        }
        return result;
    }

    public void ShowStorySelect()
    {
        _storySelectPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Each call restarts the three-second timer, so a newer message replaces the text and gets the
    /// full time.
    /// </summary>
    public void ShowPopMsg(string note)
    {
        m_popDelay = 3.0f;
        m_popText.gameObject.SetActive(true);
        m_popText.text = note;
    }

    public void ShowDescPanel(string title, string desc)
    {
        _storyDescPanel.gameObject.SetActive(true);
        _storyDescPanel.SetDesc(title, desc);
    }

    /// <summary>
    /// The coroutine waits for the end of the frame, then marks one RectTransform for layout
    /// rebuild per frame, walking up from t. For t, its parent and the root, that is three marks
    /// over three frames. The walk stops at the first parent that has no RectTransform.
    /// </summary>
    public void lateUpdateLayout(RectTransform t, bool keepPos = false)
    {
        StartCoroutine(_lateupdateLayout(t, keepPos));
    }

    IEnumerator _lateupdateLayout(RectTransform t, bool keepPos = false)
    {
        yield return new WaitForEndOfFrame();
        RectTransform _t = t;
        while (_t != null)
        {
            LayoutRebuilder.MarkLayoutForRebuild(_t);
            yield return new WaitForEndOfFrame();
            _t = _t.parent == null ? null : _t.parent.GetComponent<RectTransform>();
        }
    }

    /// <summary>
    /// Hides the pop text once the countdown drops below zero. m_popDelay stays negative afterward,
    /// so the check stays idle until the next ShowPopMsg.
    /// </summary>
    void Update()
    {
        if (m_popDelay > 0)
        {
            m_popDelay -= Time.deltaTime;
            if (m_popDelay < 0)
            {
                m_popText.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// As with the other openers here, the panel is activated before it receives its data, so any
    /// Awake or OnEnable it has runs first. ac and showCancel are passed through unchanged.
    /// </summary>
    public void ShowMessage(string note , System.Action<bool> ac = null , bool showCancel = false)
    {
        _messagePanel.gameObject.SetActive(true);
        _messagePanel.SetData(note , ac , showCancel);
    }

    public void StartEditStory(string storyId, StoryData data)
    {
        _storyEditorPanel.gameObject.SetActive(true);
        _storyEditorPanel.StartEditStory(storyId, data);
    }

    public void GetInput(string title, Action<string> func)
    {
        _inputPanel.gameObject.SetActive(true);
        _inputPanel.Init(title, func);
    }
    public void GetVoice(string v , Action<string> func)
    {
        _voiceSelectPanel.gameObject.SetActive(true);
        _voiceSelectPanel.Show(v, func);
    }
    public void GetImage(Action<string , int, int> func)
    {
        _imageSelectPanel.gameObject.SetActive(true);
        _imageSelectPanel.SetData(func);
    }

    /// <summary>
    /// The action and effect pickers share _storyShouCangPanel and differ only in whether
    /// ShowAction or ShowEffect is called.
    /// </summary>
    public void GetActionShouCang(Action<SE_BaseAction> func)
    {
        _storyShouCangPanel.gameObject.SetActive(true);
        _storyShouCangPanel.ShowAction(func);
    }
    public void GetEffectShouCang(Action<storyBaseEffect> func)
    {
        _storyShouCangPanel.gameObject.SetActive(true);
        _storyShouCangPanel.ShowEffect(func);
    }

    public void GetColor(Color c, Action<Color> func)
    {
        _colorSelectPanel.gameObject.SetActive(true);
        _colorSelectPanel.SetData(c, func);
    }

    public StoryData EditData
    {
        get
        {
            return _storyEditorPanel.m_StoryData;
        }
    }

    /// <summary>
    /// sc.byte holds an int version and an int count, then for each action an int type followed by
    /// that action's own bytes. When readBytes returns null the list stays empty.
    /// </summary>
    public void InitActionShouCang()
    {
        m_ActionShouCang.Clear();
        string file = Application.persistentDataPath + "/sc.byte";
        var _b = UGFileUtil.readBytes(file);
        if (_b != null)
        {
            // The reads are bracketed by StoryData.StartRead, first with _actionSC and afterward
            // with _storyData. The second call is reached even when the loop stops early.
            StoryData.StartRead(StoryData.ReadType._actionSC);

            BitRecover br = new BitRecover();
            br.StartRead(_b);
            // The file's version is stored in the static StoryData.s_currentVersion before any
            // action is read, and it stays set after loading.
            StoryData.s_currentVersion = br.getInt();
            int _cnt = br.getInt();
            for (int i = 0; i < _cnt; i++)
            {
                int type = br.getInt();
                // An unknown type reads no bytes, so it and the records after it cannot be read
                // and are left out.
                var action = SE_BaseAction.create((SE_Config.ActionType)type);
                if(action != null)
                {
                    action.readBytes(br);
                }
                else
                {
                    break;
                }
                m_ActionShouCang.Add(action);
            }

            br.EndRead();

            StoryData.StartRead(StoryData.ReadType._storyData);
        }
    }

    /// <summary>
    /// Reloads from disk before appending, so the entry is added to the file's current contents
    /// rather than to whatever the list held before.
    /// </summary>
    public void AddActionShouCang(SE_BaseAction action)
    {
        InitActionShouCang();
        m_ActionShouCang.Add(action);
        SaveActionShouCang();
    }
    /// <summary>
    /// No reload happens here: this removes the first list entry equal to action and rewrites the
    /// file from the list as it stands.
    /// </summary>
    public void DeleteActionShouCang(SE_BaseAction action)
    {
        m_ActionShouCang.Remove(action);
        SaveActionShouCang();
    }
    /// <summary>
    /// The header is StoryData.VERSION, not the version that was read. The count follows, then each
    /// action's type int and bytes, in the layout InitActionShouCang expects.
    /// </summary>
    public void SaveActionShouCang()
    {
        BitRecover br = new BitRecover();
        br.StartBytes();
        br.addBytes(StoryData.VERSION);
        br.addBytes(m_ActionShouCang.Count);
        for (int i = 0; i < m_ActionShouCang.Count; i++)
        {
            br.addBytes((int)m_ActionShouCang[i].actionType);
            m_ActionShouCang[i].writeBytes(br);
        }
        string file = Application.persistentDataPath + "/sc.byte";
        UGFileUtil.writeBytes(file, br.EndBytes());
    }

    /// <summary>
    /// Works like InitActionShouCang, except that each record is an int type, a description string,
    /// then the effect's bytes, and the reads run under _effectSC.
    /// </summary>
    public void InitEffectShouCang()
    {
        m_AllEffectShouCang.Clear();
        string file = Application.persistentDataPath + "/effect_sc.byte";
        var _b = UGFileUtil.readBytes(file);
        if(_b != null)
        {
            StoryData.StartRead(StoryData.ReadType._effectSC);

            BitRecover br = new BitRecover();
            br.StartRead(_b);
            StoryData.s_currentVersion = br.getInt();
            int _cnt = br.getInt();
            for (int i = 0; i < _cnt; i++)
            {
                int type = br.getInt();
                // The description sits between the type and the body in the stream, so it is read
                // before create and stored on the effect only after readBytes.
                string _desc = br.getString();
                var effect = storyBaseEffect.create((storyBaseEffect.EffectType)type);
                if (effect != null)
                {
                    effect.readBytes(br);
                    effect.m_desc = _desc;
                }
                else
                {
                    // As with actions, an unknown type stops the load, and the effects read before
                    // it are kept.
                    break;
                }
                m_AllEffectShouCang.Add(effect);
            }

            br.EndRead();

            StoryData.StartRead(StoryData.ReadType._storyData);
        }
    }

    /// <summary>
    /// Reloads effect_sc.byte first, so the new effect is appended to the file's current contents.
    /// </summary>
    public void AddEffectShouCang(storyBaseEffect effect)
    {
        InitEffectShouCang();
        m_AllEffectShouCang.Add(effect);
        SaveEffectShouCang();
    }
    public void DeleteEffectShouCang(storyBaseEffect effect)
    {
        m_AllEffectShouCang.Remove(effect);
        SaveEffectShouCang();
    }
    /// <summary>
    /// Each effect's type and m_desc are written before its body, the order InitEffectShouCang
    /// reads back.
    /// </summary>
    public void SaveEffectShouCang()
    {
        BitRecover br = new BitRecover();
        br.StartBytes();
        br.addBytes(StoryData.VERSION);
        br.addBytes(m_AllEffectShouCang.Count);
        for (int i = 0; i < m_AllEffectShouCang.Count; i++)
        {
            br.addBytes((int)m_AllEffectShouCang[i].m_type);
            br.addBytes(m_AllEffectShouCang[i].m_desc);
            m_AllEffectShouCang[i].writeBytes(br);
        }
        string file = Application.persistentDataPath + "/effect_sc.byte";
        UGFileUtil.writeBytes(file , br.EndBytes());
    }

    /// <summary>
    /// extral_sc.byte holds an int version, an int count and the fixed ExtralData fields of each
    /// record. No StoryData read type is set, because ExtralData.read reads its fields directly.
    /// </summary>
    public void InitExtralShouCang()
    {
        m_ExtralShouCang.Clear();
        string file = Application.persistentDataPath + "/extral_sc.byte";
        var _b = UGFileUtil.readBytes(file);
        if (_b != null)
        {
            BitRecover br = new BitRecover();
            br.StartRead(_b);
            int _ver = br.getInt();
            int _cnt = br.getInt();
            for (int i = 0; i < _cnt; i++)
            {
                ExtralData _data = new ExtralData();
                _data.read(br);
                m_ExtralShouCang.Add(_data);
            }
            br.EndRead();
        }
    }

    public void AddExtralShouCang(ExtralData data)
    {
        InitExtralShouCang();
        m_ExtralShouCang.Add(data);
        SaveExtralShouCang();
    }

    public void DeleteExtralShouCang(ExtralData data)
    {
        m_ExtralShouCang.Remove(data);
        SaveExtralShouCang();
    }
    public void SaveExtralShouCang()
    {
        BitRecover br = new BitRecover();
        br.StartBytes();
        // The header version written here is the constant 1.
        br.addBytes(1);
        br.addBytes(m_ExtralShouCang.Count);
        for (int i = 0; i < m_ExtralShouCang.Count; i++)
        {
            m_ExtralShouCang[i].write(br);
        }
        string file = Application.persistentDataPath + "/extral_sc.byte";
        UGFileUtil.writeBytes(file, br.EndBytes());
    }
}
