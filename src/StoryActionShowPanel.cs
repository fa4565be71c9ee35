/*
 * Plays a story as a chain of actions on one UI panel and also places the same items for editing,
 * with Model switching between the two. Every placed item is kept in m_object under its uuid, and
 * the Add, Reset and Remove methods create, update or destroy entries there. Review starts in
 * StartReview, which copies the story's action list. After that, _nextAction takes the next action
 * from the m_ChildActions queue or the top-level list and sends it to one _processAction overload.
 * Each overload either calls _nextAction at once or leaves a wait: a timed delay counted in
 * Update, the DD text finish, a prefab finish event, a fade or shake callback, or a player choice
 * in an answer action. Per-action state lives in m_prame and is reset on every advance, and the
 * stories behind story jumps are stacked in m_storyList.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// In edit mode items get drop panels and editor bound highlights. In review mode Update drives
/// timers, player movement and visibility rules.
/// </summary>
public class StoryActionShowPanel : RTBase
{
    /// <summary>
    /// Holds the state of the action now playing. reset() clears the lists, the wait flags, the
    /// finish timer and the pop item, but it does not touch doDelay, doDelayTime, delayFunc,
    /// m_finisDelay or m_bFixedPlayer.
    /// </summary>
    public class _prame
    {
        /// <summary>
        /// Set while a DD text action is showing. ShowDDFinish advances only when this is true.
        /// </summary>
        public bool m_waitDDFinish;
        /// <summary>
        /// Positions within the action's m_items, in the order the player triggered them. In
        /// multiple answer mode a wrong pick adds -1. checkConnect judges the sequence.
        /// </summary>
        public List<int> m_connectIndexs = new List<int>();
        /// <summary>
        /// Update moves the player from the rocker only while this is true. The answer actions set
        /// it.
        /// </summary>
        public bool m_playerCanMove = false;
        /// <summary>
        /// MovePlayer sets this when the position changes and LateUpdate clears it, so it is true
        /// only between a moving Update and that frame's LateUpdate.
        /// </summary>
        public bool m_playerMoved = false;
        /// <summary>
        /// Selection items whose distance relation is marked as an obstacle. MovePlayer keeps the
        /// player clear of them, and the fog and warning checks treat them as blocking line of
        /// sight.
        /// </summary>
        public List<_obstacle> m_obstacle = new List<_obstacle>();
        /// <summary>
        /// Fog items, registered from state_miwu selections, whose fade follows line of sight from
        /// the player.
        /// </summary>
        public List<_miwu> m_miwu = new List<_miwu>();
        /// <summary>
        /// Items registered from state_gangshao selections. The first one the player can see
        /// through no obstacle sets off the warning sequence.
        /// </summary>
        public List<as_selectionItem> m_gangshao = new List<as_selectionItem>();
        /// <summary>
        /// Items from state_pingbi selections. They deactivate the normal selections they overlap.
        /// </summary>
        public List<as_selectionItem> m_pingbi = new List<as_selectionItem>();
        /// <summary>
        /// The state_enable selections, which are the only items updatePingBi can hide.
        /// </summary>
        public List<as_selectionItem> m_normalSelections = new List<as_selectionItem>();

        /// <summary>
        /// Only non-null when SetFinishTime accepted a timer. Update then counts it down and ends
        /// the answer action on expiry.
        /// </summary>
        public SE_FinishTime m_finisTime = null;
        /// <summary>
        /// Seconds left on the finish timer. It can go below zero on the frame the timer expires.
        /// </summary>
        public float m_finisDelay = 0f;

        /// <summary>
        /// One-shot timer for delayFunc, used by the warning sequence. While it runs, Update skips
        /// everything else in review and OnSelectionTriggerEntered ignores triggers.
        /// </summary>
        public bool doDelay = false;
        public float doDelayTime = 0f;
        public System.Action delayFunc = null;

        /// <summary>
        /// Seconds until the current action counts as finished. -1 means no wait, and any positive
        /// value makes _nextAction return without advancing.
        /// </summary>
        public float m_dealy = -1f;
        public bool m_bFixedPlayer = false;
        /// <summary>
        /// The info item whose pop-up is open. Update closes the pop-up when the player walks far
        /// enough away.
        /// </summary>
        public as_selectionItem m_popItem = null;

        /// <summary>
        /// Only a timer with a type other than none and a positive time is kept. _nextAction resets
        /// m_finisTime to null before each action, so a rejected timer leaves the action untimed.
        /// </summary>
        public void SetFinishTime(SE_FinishTime data)
        {
            if (data != null && data.m_type != SE_Config.FinishType.none && data.m_time > 0)
            {
                m_finisTime = data;
                m_finisDelay = data.m_time;
            }
        }

        /// <summary>
        /// Returns 0 when the recorded indexes are exactly 0..count-1 in order. It returns -1 while
        /// fewer or more than count are recorded, -3 when the full list holds a negative entry, and
        /// -2 when it is full and valid but out of order. For count 3: [0,2] gives -1, [0,-1,2]
        /// gives -3, [0,2,1] gives -2, [0,1,2] gives 0. The length test comes first, so order and
        /// bad picks are judged only once the list is full.
        /// </summary>
        public int checkConnect(int count)
        {
            if (count != m_connectIndexs.Count)
            {
                return -1;
            }
            for (int i = 0; i < m_connectIndexs.Count; i++)
            {
                if (m_connectIndexs[i] < 0)
                {
                    return -3;
                }
            }
            for (int i = 0; i < m_connectIndexs.Count; i++)
            {
                if (m_connectIndexs[i] != i)
                {
                    return -2;
                }
            }
            return 0;
        }

        /// <summary>
        /// Called by _nextAction before every action and by StartReview and StopReview. The
        /// order-independent doDelay fields survive it.
        /// </summary>
        public void reset()
        {
            m_dealy = -1;
            m_waitDDFinish = false;
            m_playerCanMove = false;
            m_playerMoved = false;
            m_connectIndexs.Clear();
            m_obstacle.Clear();
            m_miwu.Clear();
            m_gangshao.Clear();
            m_normalSelections.Clear();

            m_pingbi.Clear();
            m_finisTime = null;
            m_popItem = null;
        }

        /// <summary>
        /// The obstacle flag is checked again here, so a non-obstacle relation is ignored even if a
        /// caller passes one.
        /// </summary>
        public void addObstacle(as_selectionItem item, SE_relationDistance data)
        {
            if (item != null && data.m_bObstacle)
            {
                _obstacle _item = new _obstacle();
                _item.item = item;
                _item.data = data;
                m_obstacle.Add(_item);
            }
        }

        /// <summary>
        /// Entries start with _show true. A fog item that the player already sees clearly therefore
        /// fades to transparent on the first updateMiwu pass.
        /// </summary>
        public void addMiwu(as_selectionItem item)
        {
            _miwu _item = new _miwu();
            _item._show = true;
            _item._item = item;
            m_miwu.Add(_item);
        }

        public void addGangShao(as_selectionItem item)
        {
            m_gangshao.Add(item);
        }

        public void addNormalSelections(as_selectionItem item)
        {
            m_normalSelections.Add(item);
        }

        public void addPingBi(as_selectionItem item)
        {
            m_pingbi.Add(item);
        }
    }

    /// <summary>
    /// Pairs an obstacle item with its relation, whose m_minDis plus half the player's width is the
    /// clearance MovePlayer keeps.
    /// </summary>
    public class _obstacle
    {
        public as_selectionItem item;
        public SE_relationDistance data;
    }

    /// <summary>
    /// _show records the last fade target, true meaning faded to opaque, so a new fade starts only
    /// when line of sight changes.
    /// </summary>
    public class _miwu
    {
        public bool _show;
        public as_selectionItem _item;
    }

    /// <summary>
    /// Edit lays items out with drop panels and bound highlights. Review runs playback, enables
    /// selection colliders and wires button clicks.
    /// </summary>
    [HideInInspector]
    public SE_Config.e_model Model = SE_Config.e_model.edit;
    /// <summary>
    /// The panel's own UIBaseItem, added in Awake if the object lacks one. StartReview and
    /// StopReview clear its actions.
    /// </summary>
    UIBaseItem UB;

    public bool isReview
    {
        get
        {
            return Model == SE_Config.e_model.review;
        }
    }
    public StoryTouchPanel m_touchPanel;
    public UIBaseItem m_FadeImage;
    public Text m_finishTimeText;

    /// <summary>
    /// Every placed item by uuid. The player and its area are kept in their own fields instead. Add
    /// methods reuse an existing entry with the same uuid rather than creating a second object.
    /// </summary>
    Dictionary<int, as_baseItem> m_object = new Dictionary<int, as_baseItem>();

    public GameObject pfb_textItem;
    public GameObject pfb_imageItem;
    public GameObject pfb_comItem;
    public GameObject pfb_ddTextItem;

    public GameObject pfb_selectionItem;
    public GameObject pfb_loopTitle;
    public GameObject pfb_player;
    public GameObject pfb_playerArea;
    public GameObject pfb_buttonItem;
    public GameObject pfb_warning;

    public GameObject topBlack;

    public as_titleItem m_titleItem;
    public GameObject m_popItem;

    /// <summary>
    /// Text, image, DD text and loaded prefabs go under the back container. Selections and buttons
    /// go under m_SelectionContent, which MovePlayer scrolls when the player area moves. Loop
    /// titles, the player and its area go under the top container, and the root container is what
    /// the shake moves.
    /// </summary>
    public RectTransform m_backContainer;
    public RectTransform m_topContainer;
    public RectTransform m_SelectionContent;
    public RectTransform m_rootContainer;

    /// <summary>
    /// The root container must carry a UIBaseItem because the shake action fetches it with
    /// GetComponent and runs its move queue there.
    /// </summary>
    void Awake()
    {
        UB = GetComponent<UIBaseItem>();
        if (UB == null)
        {
            UB = gameObject.AddComponent<UIBaseItem>();
        }
        if (m_rootContainer.GetComponent<UIBaseItem>() == null)
        {
            m_rootContainer.gameObject.AddComponent<UIBaseItem>();
        }
        m_touchPanel.gameObject.SetActive(false);
        m_FadeImage.gameObject.SetActive(false);
        HideTitle();
        m_finishTimeText.gameObject.SetActive(false);

        topBlack.SetActive(false);
        // The fast DD text listener lives as long as the panel and is removed in OnDestroy.
        EventDispatcher.AddListener<bool>(EventName.EV_FastDDText, EV_FastDDText);
    }

    void OnDestroy()
    {
        EventDispatcher.RemoveListener<bool>(EventName.EV_FastDDText, EV_FastDDText);
        // The prefab-finish listener is added per load_prefab action. Removing it here covers a
        // panel destroyed while a prefab is still pending.
        EventDispatcher.RemoveListener(EventName.EV_SinglePrefabFinish, EV_SinglePrefabFinish);
    }

    /// <summary>
    /// Copied onto each DD text item when it is created or updated. Outside the editor StartReview
    /// overwrites it from PlayerData.
    /// </summary>
    private bool m_fastDDText = false;
    void EV_FastDDText(bool fast)
    {
        m_fastDDText = fast;
    }
    private _prame m_prame = new _prame();

    [HideInInspector]
    public as_playerItem m_player = null;
   [HideInInspector]
    public as_playerArea m_playerArea = null;
    /// <summary>
    /// Runs only in review. A pending doDelay pauses the action delay, movement, the visibility
    /// rules and the finish timer until its callback fires.
    /// </summary>
    void Update()
    {
        if (isReview)
        {
            if (m_prame.doDelay)
            {
                m_prame.doDelayTime -= Time.deltaTime;
                if (m_prame.doDelayTime < 0)
                {
                    // doDelay is cleared before the callback because the callback calls
                    // OnSelectionTriggerEntered, which returns without effect while doDelay is
                    // true.
                    m_prame.doDelay = false;
                    if (m_prame.delayFunc != null)
                    {
                        m_prame.delayFunc();
                    }
                }
                return;
            }
            else
            {
                if (m_prame.m_dealy > 0)
                {
                    m_prame.m_dealy -= Time.deltaTime;
                    if (m_prame.m_dealy <= 0.0f)
                    {
                        // Restores the -1 sentinel before advancing, so _nextAction does not see a
                        // wait still in progress.
                        m_prame.m_dealy = -1;
                        _nextAction();
                    }
                }
                if (m_prame.m_playerCanMove && m_player != null && m_touchPanel.m_rocker.m_move)
                {
                    MovePlayer(m_touchPanel.m_rocker.m_dict, m_touchPanel.m_rocker.maxDisTance);
                    if (m_prame.m_popItem != null)
                    {
                        // The distance is the player's position in the pop item's local space,
                        // measured from the pop item's pivot. With a 100x60 pop item and a 40x40
                        // player the limit is 100 + 20 + 40 = 160 units, and the pop-up closes
                        // once the player is farther than that.
                        Vector2 pos = m_prame.m_popItem.RT.InverseTransformPoint(m_player.RT.position);
                        float distance = Mathf.Max(m_prame.m_popItem.RT.rect.width, m_prame.m_popItem.RT.rect.height)
                          + 20f + Mathf.Max(m_player.RT.rect.width, m_player.RT.rect.height);
                        if (Vector2.Distance(pos, Vector2.zero) > distance)
                        {
                            ShowPopItem(false, Vector2.zero);
                            m_titleItem.RecoverTitle();
                            m_prame.m_popItem = null;
                        }
                    }
                }
            }
            // These run on every review frame without a doDelay pending, answer action or not.
            // Each returns at once when its list is empty.
            updatePingBi();
            updateMiwu();
            updateGangshao();

            // The countdown also refreshes the on-screen text. When it drops below zero,
            // _processFinishTime ends the action, and the reset in _nextAction clears m_finisTime
            // so it fires only once.
            if (m_prame.m_finisTime != null && m_prame.m_finisTime.m_type != SE_Config.FinishType.none)
            {
                m_prame.m_finisDelay -= Time.deltaTime;
                freshFinishTime(m_prame.m_finisDelay, m_prame.m_finisTime.m_type);
                if (m_prame.m_finisDelay < 0)
                {
                    _processFinishTime(m_prame.m_finisTime.m_type);
                }
            }
        }
    }

    /// <summary>
    /// Only the three answer actions have a timeout outcome. For any other current action the timer
    /// is dropped.
    /// </summary>
    private void _processFinishTime(SE_Config.FinishType type)
    {
        switch (m_Action.actionType)
        {
            case SE_Config.ActionType.connect_text:
                _processFinishTime(m_Action as SE_actionConnectText, type);
                break;
            case SE_Config.ActionType.single_answer:
                _processFinishTime(m_Action as SE_actionSingleAnswer, type);
                break;
            case SE_Config.ActionType.mutiple_answer:
                _processFinishTime(m_Action as SE_actionMutipleAnswer, type);
                break;
            default:
                m_prame.m_finisTime = null;
                break;
        }
    }

    /// <summary>
    /// On failed, the action and then its error action are pushed to the front, giving a queue of
    /// [error, action, ...], so the error action plays and then the same puzzle starts again. On
    /// finish, the right action plays next. The items are removed before advancing in every case.
    /// </summary>
    void _processFinishTime(SE_actionConnectText action, SE_Config.FinishType type)
    {
        if (type == SE_Config.FinishType.failed)
        {
            m_ChildActions.Insert(0, action);
            m_ChildActions.Insert(0, action.m_errorAction);
        }
        else if (type == SE_Config.FinishType.finish)
        {
            m_ChildActions.Insert(0, action.m_rightAction);
        }
        RemoveConnectText(action);
        _nextAction();
    }

    /// <summary>
    /// On finish, the first right item's own action runs, as if the player had picked it. With no
    /// right items nothing is queued and play simply advances.
    /// </summary>
    void _processFinishTime(SE_actionSingleAnswer action, SE_Config.FinishType type)
    {
        if (type == SE_Config.FinishType.failed)
        {
            m_ChildActions.Insert(0, action);
            m_ChildActions.Insert(0, action.m_errorAction);
        }
        else if (type == SE_Config.FinishType.finish)
        {
            if (action.m_items.Count > 0)
            {
                m_ChildActions.Insert(0, action.m_items[0].m_action);
            }
        }
        RemoveSingleAnswer(action);
        _nextAction();
    }
    /// <summary>
    /// Same outcome rules as the connect text timeout, with the multiple answer items removed.
    /// </summary>
    void _processFinishTime(SE_actionMutipleAnswer action, SE_Config.FinishType type)
    {
        if (type == SE_Config.FinishType.failed)
        {
            m_ChildActions.Insert(0, action);
            m_ChildActions.Insert(0, action.m_errorAction);
        }
        else if (type == SE_Config.FinishType.finish)
        {
            m_ChildActions.Insert(0, action.m_rightAction);
        }
        RemoveMutipleAnswer(action);
        _nextAction();
    }

    /// <summary>
    /// Shows whole seconds and hundredths after the localized prefix. 3.456 becomes "3:45"
    /// ((int)345.6 = 345, 345 % 100 = 45), and a negative value is shown as "0:00".
    /// </summary>
    void freshFinishTime(float time, SE_Config.FinishType type)
    {
        m_finishTimeText.gameObject.SetActive(true);
        if (time < 0)
        {
            time = 0;
        }
        string text = CxLanguage.CxLanguage.Instance.GetUIText("timeleft");
        text += string.Format("{0}:{1:d2}", (int)time, (int)(time * 100.0f) % 100);
        m_finishTimeText.text = text;
    }

    /// <summary>
    /// Ends the one-frame window in which PlayerMoved reports a move.
    /// </summary>
    void LateUpdate()
    {
        if (isReview)
        {
            if (m_prame.m_playerMoved)
            {
                m_prame.m_playerMoved = false;
            }
        }
    }

    /// <summary>
    /// An unknown uuid does nothing. The key is removed whether or not an object was found.
    /// </summary>
    public void RemoveItem(int uuid)
    {
        as_baseItem _item;
        m_object.TryGetValue(uuid, out _item);
        if (_item != null)
        {
            GameObject.DestroyObject(_item.gameObject);
        }
        m_object.Remove(uuid);
    }

    /// <summary>
    /// Destroys every placed item, the player and its area, and hides the title and the pop-up.
    /// m_prame lists are not touched here; the callers reset them.
    /// </summary>
    public void RemoveAllItems()
    {
        foreach (as_baseItem _item in m_object.Values)
        {
            GameObject.DestroyObject(_item.gameObject);
        }
        m_object.Clear();
        if (m_player != null)
        {
            GameObject.DestroyObject(m_player.gameObject);
            m_player = null;
        }
        if (m_playerArea != null)
        {
            GameObject.DestroyObject(m_playerArea.gameObject);
            m_playerArea = null;
        }
        HideTitle();
        ShowPopItem(false, Vector2.zero);
    }

    /// <summary>
    /// Only the three show actions are handled. Any other type is ignored.
    /// </summary>
    public void AddItem(SE_BaseAction action)
    {
        if (action == null)
        {
            return;
        }
        if (action.actionType == SE_Config.ActionType.show_text)
        {
            AddText(action as SE_actionShowText);
        }
        else if (action.actionType == SE_Config.ActionType.show_image)
        {
            AddImage(action as SE_actionShowImage);
        }
        else if (action.actionType == SE_Config.ActionType.show_ddText)
        {
            AddDDText(action as SE_actionShowDDText);
        }
    }

    /// <summary>
    /// Creates or updates by uuid. Pivot and anchors are centred, so m_pos is an offset from the
    /// back container's centre. The return value is the typing time to wait on, per-character time
    /// times text length, only when typing is on and waitEnd is set, and -1 otherwise. With 0.05 s
    /// per character and 40 characters it returns 2.
    /// </summary>
    public float AddText(SE_actionShowText data)
    {
        as_baseItem _item = null;
        m_object.TryGetValue(data.uuid, out _item);
        if (_item == null)
        {
            GameObject obj = GameObject.Instantiate<GameObject>(pfb_textItem);
            obj.SetActive(true);
            as_textItem item = obj.GetComponent<as_textItem>();
            obj.name = "text_" + data.uuid;
            item.RT.SetParent(m_backContainer);
            item.RT.localScale = data.m_scale.vector();
            item.RT.localEulerAngles = data.m_rotate.vector();
            item.RT.sizeDelta = data.m_size.vector();
            //add pivot info
            item.RT.pivot = Vector2.one * 0.5f;
            item.RT.anchorMax = Vector2.one * 0.5f;
            item.RT.anchorMin = Vector2.one * 0.5f;
            item.RT.anchoredPosition = data.m_pos.vector();
            item.m_text.color = data.m_fontColor.color();
            item.m_text.fontSize = data.m_fontSize;
            item.m_text.font = FontInstance.Instance.GetFont(data.font);
            item.m_text.alignment = (TextAnchor)data.m_fontAl;

            m_object[data.uuid] = item;
            _item = item;
            // A positive m_time with m_onebyone types the text one character at a time at that
            // interval. -1 shows it all at once.
            if (data.m_onebyone && data.m_time > 0)
            {
                item.SetData(data.m_text, data.m_time);
            }
            else
            {
                item.SetData(data.m_text, -1);
            }

            // Only edit-mode items get a UGDropPanel through SetDrog. Review items get none.
            if (!isReview)
            {
                _item.SetDrog(obj.AddComponent<UGDropPanel>());
            }

        }
        else
        {
            as_textItem item = _item as as_textItem;
            // Running actions are cleared before new values are applied, so leftover effects do
            // not keep changing the transform.
            _item.UB.removeAllAction();
            item.RT.localScale = data.m_scale.vector();
            item.RT.localEulerAngles = data.m_rotate.vector();
            item.RT.sizeDelta = data.m_size.vector();
            item.RT.anchoredPosition = data.m_pos.vector();
            item.m_text.color = data.m_fontColor.color();
            item.m_text.fontSize = data.m_fontSize;
            item.m_text.font = FontInstance.Instance.GetFont(data.font);
            item.m_text.alignment = (TextAnchor)data.m_fontAl;
            if (data.m_onebyone && data.m_time > 0)
            {
                item.SetData(data.m_text, data.m_time);
            }
            else
            {
                item.SetData(data.m_text, -1);
            }
        }
        // In edit, every bound is hidden and then this item's bound is shown by object name, so
        // the highlight moves to the item just placed.
        if (!isReview)
        {
            EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
            if (_item != null)
            {
                EventDispatcher.Broadcast<string>(EventName.EV_SEShowBount, _item.name);
            }
        }

        if (data.m_onebyone && data.m_time > 0 && data.waitEnd)
        {
            return data.m_time * data.m_text.Length;
        }
        return -1;
    }

    /// <summary>
    /// Update only. A missing uuid is ignored, and unlike AddText it sends no bound events and
    /// returns no time.
    /// </summary>
    public void ResetText(SE_actionShowText data)
    {
        as_baseItem _item = null;
        m_object.TryGetValue(data.uuid, out _item);
        if (_item != null)
        {
            as_textItem item = _item as as_textItem;
            _item.UB.removeAllAction();
            item.RT.localScale = data.m_scale.vector();
            item.RT.localEulerAngles = data.m_rotate.vector();
            item.RT.sizeDelta = data.m_size.vector();
            item.RT.anchoredPosition = data.m_pos.vector();
            item.m_text.color = data.m_fontColor.color();
            item.m_text.fontSize = data.m_fontSize;
            item.m_text.font = FontInstance.Instance.GetFont(data.font);
            item.m_text.alignment = (TextAnchor)data.m_fontAl;
            if (data.m_onebyone && data.m_time > 0)
            {
                item.SetData(data.m_text, data.m_time);
            }
            else
            {
                item.SetData(data.m_text, -1);
            }
        }
    }

    /// <summary>
    /// Creates or updates a DD text by uuid. It returns no time because the DD text action waits
    /// for ShowDDFinish instead of a delay.
    /// </summary>
    public void AddDDText(SE_actionShowDDText data)
    {
        as_baseItem _item = null;
        m_object.TryGetValue(data.uuid, out _item);
        if (_item == null)
        {
            GameObject obj = GameObject.Instantiate<GameObject>(pfb_ddTextItem);
            obj.SetActive(true);
            as_ddTextItem item = obj.GetComponent<as_ddTextItem>();
            obj.name = "ddtext_" + data.uuid;
            item.RT.SetParent(m_backContainer);
            item.RT.localScale = data.m_scale.vector();
            item.RT.localEulerAngles = data.m_rotate.vector();
            item.RT.sizeDelta = data.m_size.vector();
            //add pivot info
            item.RT.pivot = Vector2.one * 0.5f;
            item.RT.anchorMax = Vector2.one * 0.5f;
            item.RT.anchorMin = Vector2.one * 0.5f;
            item.RT.anchoredPosition = data.m_pos.vector();

            m_object[data.uuid] = item;
            _item = item;
            // The fast flag is set before SetData, which receives the action data.
            item.m_fastModel = m_fastDDText;
            item.SetData(data);
            item.m_ShowPanel = this;

            if (!isReview)
            {
                _item.SetDrog(obj.AddComponent<UGDropPanel>());
            }
        }
        else
        {
            as_ddTextItem item = _item as as_ddTextItem;
            item.RT.localScale = data.m_scale.vector();
            item.RT.localEulerAngles = data.m_rotate.vector();
            item.RT.sizeDelta = data.m_size.vector();
            item.RT.anchoredPosition = data.m_pos.vector();
            item.m_fastModel = m_fastDDText;
            item.SetData(data);
        }
        if (!isReview)
        {
            EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
            if (_item != null)
            {
                EventDispatcher.Broadcast<string>(EventName.EV_SEShowBount, _item.name);
            }
        }
    }

    public void ResetDDText(SE_actionShowDDText data)
    {
        as_baseItem _item = null;
        m_object.TryGetValue(data.uuid, out _item);
        if (_item != null)
        {
            as_ddTextItem item = _item as as_ddTextItem;
            item.RT.localScale = data.m_scale.vector();
            item.RT.localEulerAngles = data.m_rotate.vector();
            item.RT.sizeDelta = data.m_size.vector();
            item.RT.anchoredPosition = data.m_pos.vector();
            item.m_fastModel = m_fastDDText;
            item.SetData(data);
        }
    }

    /// <summary>
    /// Creates or updates an image with caption by uuid. The return is the caption's typing time
    /// whenever typing is on, without the waitEnd test AddText applies; _processAction checks
    /// waitEnd for images.
    /// </summary>
    public float AddImage(SE_actionShowImage data)
    {
        as_baseItem _item = null;
        m_object.TryGetValue(data.uuid, out _item);
        if (_item == null)
        {
            GameObject obj = GameObject.Instantiate<GameObject>(pfb_imageItem);
            obj.SetActive(true);
            as_imageItem item = obj.GetComponent<as_imageItem>();
            obj.name = "image_" + data.uuid;
            item.RT.SetParent(m_backContainer);
            item.RT.localScale = data.m_scale.vector();
            item.RT.sizeDelta = data.m_size.vector();
            //add pivot info
            item.RT.pivot = Vector2.one * 0.5f;
            item.RT.anchorMax = Vector2.one * 0.5f;
            item.RT.anchorMin = Vector2.one * 0.5f;
            item.RT.anchoredPosition = data.m_pos.vector();

            item.RT.localEulerAngles = data.m_rotate.vector();
            item.m_text.fontSize = data.m_fontSize;
            item.m_text.color = data.m_fontColor.color();
            item.m_text.font = FontInstance.Instance.GetFont(data.m_font);

            item.SetImage(data.m_path);
            if (data.m_onebyone && data.m_time > 0)
            {
                item.SetText(data.m_text, data.m_time);
            }
            else
            {
                item.SetText(data.m_text, -1);
            }
            //UI布局
            item.m_ShowPanel = this;
            // The item's child object list is replaced and then rebuilt through FreshChildObjects
            // on both create and update.
            item.m_ChildDatas = data.m_childObjects;
            item.FreshChildObjects();
            m_object[data.uuid] = item;
            _item = item;
            if (!isReview)
            {
                _item.SetDrog(obj.AddComponent<UGDropPanel>());
            }
        }
        else
        {
            as_imageItem item = _item as as_imageItem;
            _item.UB.removeAllAction();
            item.RT.localScale = data.m_scale.vector();
            item.RT.sizeDelta = data.m_size.vector();
            item.RT.anchoredPosition = data.m_pos.vector();
            item.RT.localEulerAngles = data.m_rotate.vector();
            item.m_text.fontSize = data.m_fontSize;
            item.m_text.color = data.m_fontColor.color();
            item.m_text.font = FontInstance.Instance.GetFont(data.m_font);

            item.SetImage(data.m_path);
            if (data.m_onebyone && data.m_time > 0)
            {
                item.SetText(data.m_text, data.m_time);
            }
            else
            {
                item.SetText(data.m_text, -1);
            }
            //UI布局
            item.m_ChildDatas = data.m_childObjects;
            item.FreshChildObjects();
        }
        if (!isReview)
        {
            EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
            if (_item != null)
            {
                EventDispatcher.Broadcast<string>(EventName.EV_SEShowBount, _item.name);
            }
        }

        if (data.m_onebyone && data.m_time > 0)
        {
            return data.m_time * data.m_text.Length;
        }
        return -1;
    }

    /// <summary>
    /// Update only; a missing uuid is ignored.
    /// </summary>
    public void ResetImage(SE_actionShowImage data)
    {
        as_baseItem _item = null;
        m_object.TryGetValue(data.uuid, out _item);
        if (_item != null)
        {
            as_imageItem item = _item as as_imageItem;
            _item.UB.removeAllAction();
            item.RT.localScale = data.m_scale.vector();
            item.RT.sizeDelta = data.m_size.vector();
            item.RT.anchoredPosition = data.m_pos.vector();
            item.RT.localEulerAngles = data.m_rotate.vector();
            item.m_text.fontSize = data.m_fontSize;
            item.m_text.color = data.m_fontColor.color();
            item.m_text.font = FontInstance.Instance.GetFont(data.m_font);

            item.SetImage(data.m_path);
            if (data.m_onebyone && data.m_time > 0)
            {
                item.SetText(data.m_text, data.m_time);
            }
            else
            {
                item.SetText(data.m_text, -1);
            }
            //UI布局
            item.m_ChildDatas = data.m_childObjects;
            item.FreshChildObjects();
        }
    }

    /// <summary>
    /// Buttons sit under the selection container. In review a new button reports clicks to
    /// _onButtonClicked. The update branch keeps whatever m_func the button already has.
    /// </summary>
    public void AddButton(SE_selectionInfo data)
    {
        as_baseItem _item = null;
        m_object.TryGetValue(data.uuid, out _item);
        if (_item == null)
        {
            GameObject obj = GameObject.Instantiate<GameObject>(pfb_buttonItem);
            obj.SetActive(true);
            as_buttonItem item = obj.GetComponent<as_buttonItem>();
            obj.name = "button_" + data.uuid;
            item.RT.SetParent(m_SelectionContent);
            item.RT.localScale = data.m_scale.vector();
            item.RT.sizeDelta = data.m_size.vector();
            item.RT.pivot = Vector2.one * 0.5f;
            item.RT.anchorMax = Vector2.one * 0.5f;
            item.RT.anchorMin = Vector2.one * 0.5f;
            item.RT.anchoredPosition = data.m_pos.vector();
            item.RT.localEulerAngles = data.m_rotate.vector();
            item.SetData(data);
            //UI布局
            item.m_ShowPanel = this;
            m_object[data.uuid] = item;
            _item = item;
            if (!isReview)
            {
                _item.SetDrog(obj.AddComponent<UGDropPanel>());
            }
            else
            {
                item.m_func = _onButtonClicked;
            }
        }
        else
        {
            as_buttonItem item = _item as as_buttonItem;
            _item.UB.removeAllAction();
            item.RT.localScale = data.m_scale.vector();
            item.RT.sizeDelta = data.m_size.vector();
            item.RT.anchoredPosition = data.m_pos.vector();
            item.RT.localEulerAngles = data.m_rotate.vector();

            item.SetData(data);
        }
        if (!isReview)
        {
            EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
            EventDispatcher.Broadcast<string>(EventName.EV_SEShowBount, _item.name);
        }
    }

    /// <summary>
    /// Creates or updates a selection by uuid. The review-only registration into the m_prame state
    /// lists and the relation components happens only when the item is first created; the update
    /// branch reapplies only transform and data. In edit the collider is off.
    /// </summary>
    public void AddSelection(SE_selectionInfo data)
    {
        as_baseItem _item = null;
        m_object.TryGetValue(data.uuid, out _item);
        if (_item == null)
        {
            GameObject obj = GameObject.Instantiate<GameObject>(pfb_selectionItem);
            obj.SetActive(true);
            as_selectionItem item = obj.GetComponent<as_selectionItem>();
            obj.name = "selection_" + data.uuid;
            item.RT.SetParent(m_SelectionContent);
            item.RT.localScale = data.m_scale.vector();
            item.RT.sizeDelta = data.m_size.vector();
            item.RT.pivot = Vector2.one * 0.5f;
            item.RT.anchorMax = Vector2.one * 0.5f;
            item.RT.anchorMin = Vector2.one * 0.5f;
            item.RT.anchoredPosition = data.m_pos.vector();
            item.RT.localEulerAngles = data.m_rotate.vector();
            item.SetData(data);
            //UI布局
            item.m_ShowPanel = this;
            m_object[data.uuid] = item;
            _item = item;
            if (!isReview)
            {
                _item.SetDrog(obj.AddComponent<UGDropPanel>());
                item.m_collider.enabled = false;
            }
            else
            {
                // In review the data decides whether the collider is on.
                item.m_collider.enabled = data.colliderEnable();
                if (data.m_itemState == SE_Config.itemState.state_miwu)
                {
                    m_prame.addMiwu(item);
                }
                else if (data.m_itemState == SE_Config.itemState.state_gangshao)
                {
                    m_prame.addGangShao(item);
                }
                else if (data.m_itemState == SE_Config.itemState.state_enable)
                {
                    m_prame.addNormalSelections(item);
                }
                else if (data.m_itemState == SE_Config.itemState.state_pingbi)
                {
                    m_prame.addPingBi(item);
                }

                // An alpha relation adds a relation_alpha component that drives the item's image
                // and text. A distance relation either registers the item as an obstacle or adds a
                // relation_distance component.
                if (data.m_relations.Count > 0)
                {
                    for (int i = 0; i < data.m_relations.Count; i++)
                    {
                        if (data.m_relations[i].relationType == SE_Config.RelationType.relation_alpha)
                        {
                            relation_alpha a = obj.AddComponent<relation_alpha>();
                            a.m_showPanel = this;
                            a.AddImageTarget(item.m_image);
                            a.AddTextTarget(item.m_text);
                            a.SetData(data.m_relations[i] as SE_relationAlpha);
                        }
                        else if (data.m_relations[i].relationType == SE_Config.RelationType.relation_distance)
                        {
                            SE_relationDistance relation = data.m_relations[i] as SE_relationDistance;
                            if (relation.m_bObstacle)
                            {
                                m_prame.addObstacle(item, relation);
                            }
                            else
                            {
                                relation_distance a = obj.AddComponent<relation_distance>();
                                a.m_showPanel = this;
                                a.SetData(data.m_relations[i] as SE_relationDistance);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            as_selectionItem item = _item as as_selectionItem;
            _item.UB.removeAllAction();
            item.RT.localScale = data.m_scale.vector();
            item.RT.sizeDelta = data.m_size.vector();
            item.RT.anchoredPosition = data.m_pos.vector();
            item.RT.localEulerAngles = data.m_rotate.vector();
            item.SetData(data);
        }
        // Reactivating here brings back an item that updatePingBi turned off when the same uuid is
        // added again.
        _item.gameObject.SetActive(true);
        if (!isReview)
        {
            EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
            EventDispatcher.Broadcast<string>(EventName.EV_SEShowBount, _item.name);
        }
    }

    /// <summary>
    /// Selections and buttons share SE_selectionInfo and m_object, so the stored item's m_type
    /// picks which component is updated. Other types are left as they are apart from the cleared
    /// actions.
    /// </summary>
    public void ResetSelection(SE_selectionInfo data)
    {
        as_baseItem _item = null;
        m_object.TryGetValue(data.uuid, out _item);
        if (_item != null)
        {
            _item.UB.removeAllAction();
            if (_item.m_type == as_baseItem.ItemType.selection)
            {
                as_selectionItem item = _item as as_selectionItem;
                if (item != null)
                {
                    item.RT.localScale = data.m_scale.vector();
                    item.RT.sizeDelta = data.m_size.vector();
                    item.RT.anchoredPosition = data.m_pos.vector();
                    item.RT.localEulerAngles = data.m_rotate.vector();
                    item.SetData(data);
                }
            }
            else if (_item.m_type == as_baseItem.ItemType.button)
            {
                as_buttonItem item = _item as as_buttonItem;
                if (item != null)
                {
                    item.RT.localScale = data.m_scale.vector();
                    item.RT.sizeDelta = data.m_size.vector();
                    item.RT.anchoredPosition = data.m_pos.vector();
                    item.RT.localEulerAngles = data.m_rotate.vector();
                    item.SetData(data);
                }
            }
        }
    }

    /// <summary>
    /// Loop titles go under the top container. The answer actions append picked texts to them.
    /// </summary>
    public void AddLoopTitle(SE_ImageTextInfo data)
    {
        as_baseItem _item = null;
        m_object.TryGetValue(data.uuid, out _item);
        if (_item == null)
        {
            GameObject obj = GameObject.Instantiate<GameObject>(pfb_loopTitle);
            obj.SetActive(true);
            as_loopTitleItem item = obj.GetComponent<as_loopTitleItem>();
            obj.name = "looptitle_" + data.uuid;
            item.RT.SetParent(m_topContainer);
            item.RT.localScale = data.m_scale.vector();
            item.RT.sizeDelta = data.m_size.vector();
            item.RT.pivot = Vector2.one * 0.5f;
            item.RT.anchorMax = Vector2.one * 0.5f;
            item.RT.anchorMin = Vector2.one * 0.5f;
            item.RT.anchoredPosition = data.m_pos.vector();
            item.RT.localEulerAngles = data.m_rotate.vector();
            item.SetData(data);
            //UI布局
            item.m_ShowPanel = this;
            m_object[data.uuid] = item;
            _item = item;
            if (!isReview)
            {
                _item.SetDrog(obj.AddComponent<UGDropPanel>());
            }
        }
        else
        {
            as_loopTitleItem item = _item as as_loopTitleItem;
            _item.UB.removeAllAction();
            item.RT.localScale = data.m_scale.vector();
            item.RT.sizeDelta = data.m_size.vector();
            item.RT.anchoredPosition = data.m_pos.vector();
            item.RT.localEulerAngles = data.m_rotate.vector();
            item.SetData(data);
        }
        if (!isReview)
        {
            EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
            EventDispatcher.Broadcast<string>(EventName.EV_SEShowBount, _item.name);
        }
    }

    public void ResetLoopTitle(SE_ImageTextInfo data)
    {
        as_baseItem _item = null;
        m_object.TryGetValue(data.uuid, out _item);
        if (_item != null)
        {
            as_loopTitleItem item = _item as as_loopTitleItem;
            _item.UB.removeAllAction();
            item.RT.localScale = data.m_scale.vector();
            item.RT.sizeDelta = data.m_size.vector();
            item.RT.anchoredPosition = data.m_pos.vector();
            item.RT.localEulerAngles = data.m_rotate.vector();
            item.SetData(data);
        }
    }

    /// <summary>
    /// Player and area are destroyed together and the fields set to null, so AddPlayer creates both
    /// again next time.
    /// </summary>
    public void RemovePlayer()
    {
        if (m_player != null)
        {
            GameObject.DestroyObject(m_player.gameObject);
            m_player = null;
        }
        if (m_playerArea != null)
        {
            GameObject.DestroyObject(m_playerArea.gameObject);
            m_playerArea = null;
        }
    }

    /// <summary>
    /// There is at most one player. The first call creates the player and its area and broadcasts
    /// EV_SEPlayerAdd; later calls update both. The area is centred on the midpoint of m_areaLT and
    /// m_areaRB and sized RB.x-LT.x by LT.y-RB.y, with y growing upward. LT (-300, 200) and RB
    /// (300, -200) give centre (0, 0) and size 600x400.
    /// </summary>
    public void AddPlayer(SE_PlayerInfo data)
    {
        if (m_player == null)
        {
            GameObject obj = GameObject.Instantiate<GameObject>(pfb_player);
            obj.SetActive(true);
            m_player = obj.GetComponent<as_playerItem>();
            obj.name = "playerItem";
            m_player.RT.SetParent(m_topContainer);
            m_player.RT.localScale = data.m_scale.vector();
            m_player.RT.sizeDelta = data.m_size.vector();
            m_player.RT.pivot = Vector2.one * 0.5f;
            m_player.RT.anchorMax = Vector2.one * 0.5f;
            m_player.RT.anchorMin = Vector2.one * 0.5f;

            m_player.RT.anchoredPosition = data.m_pos.vector();
            m_player.RT.localEulerAngles = data.m_rotate.vector();
            m_player.SetData(data);
            m_player.m_ShowPanel = this;
            if (!isReview)
            {
                m_player.SetDrog(obj.AddComponent<UGDropPanel>());
            }
            obj = GameObject.Instantiate<GameObject>(pfb_playerArea);
            obj.SetActive(true);
            m_playerArea = obj.GetComponent<as_playerArea>();
            m_playerArea.RT.SetParent(m_topContainer);

            m_playerArea.SetData(data);
            m_playerArea.RT.localScale = Vector2.one;
            m_playerArea.RT.anchoredPosition = (data.m_areaLT + data.m_areaRB).vector() / 2.0f;
            m_playerArea.m_showPanel = this;
            float w = (data.m_areaRB.x - data.m_areaLT.x);
            float h = (data.m_areaLT.y - data.m_areaRB.y);
            m_playerArea.RT.sizeDelta = new Vector2(w, h);
            m_playerArea.StartFade();
            EventDispatcher.Broadcast(EventName.EV_SEPlayerAdd);
        }
        else
        {
            m_player.UB.removeAllAction();
            m_player.RT.localScale = data.m_scale.vector();
            m_player.RT.sizeDelta = data.m_size.vector();
            m_player.RT.anchoredPosition = data.m_pos.vector();
            m_player.RT.localEulerAngles = data.m_rotate.vector();
            m_player.SetData(data);
            m_playerArea.SetData(data);
            m_playerArea.RT.anchoredPosition = (data.m_areaLT + data.m_areaRB).vector() / 2.0f;
            m_playerArea.m_showPanel = this;
            float w = (data.m_areaRB.x - data.m_areaLT.x);
            float h = (data.m_areaLT.y - data.m_areaRB.y);
            m_playerArea.RT.sizeDelta = new Vector2(w, h);

            m_playerArea.StartFade();
        }
        // The highlight uses the player's object name, "playerItem".
        if (!isReview)
        {
            EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
            EventDispatcher.Broadcast<string>(EventName.EV_SEShowBount, m_player.name);
        }
    }

    /// <summary>
    /// Requires m_playerArea to exist whenever m_player does, as AddPlayer creates them together.
    /// The area gets position, size and a fade here but no SetData.
    /// </summary>
    public void ResetPlayer(SE_PlayerInfo data)
    {
        if (m_player != null)
        {
            m_player.UB.removeAllAction();
            m_player.RT.localScale = data.m_scale.vector();
            m_player.RT.sizeDelta = data.m_size.vector();
            m_player.RT.anchoredPosition = data.m_pos.vector();
            m_player.RT.localEulerAngles = data.m_rotate.vector();
            m_player.SetData(data);
            m_playerArea.RT.anchoredPosition = (data.m_areaLT + data.m_areaRB).vector() / 2.0f;
            m_playerArea.m_showPanel = this;
            float w = (data.m_areaRB.x - data.m_areaLT.x);
            float h = (data.m_areaLT.y - data.m_areaRB.y);
            m_playerArea.RT.sizeDelta = new Vector2(w, h);

            m_playerArea.StartFade();
        }
    }

    /// <summary>
    /// Builds a connect puzzle: title, wrong items, right items, then the player. In review each
    /// item's effects start right after it is added. The final hide-bounds broadcast clears the
    /// per-item highlights the Add calls made.
    /// </summary>
    public void AddConnectText(SE_actionConnectText data)
    {
        AddLoopTitle(data.m_title);
        for (int i = 0; i < data.m_errorItems.Count; i++)
        {
            AddSelection(data.m_errorItems[i]);
            if (isReview)
            {
                SE_selectionInfo item = data.m_errorItems[i];
                // In review SelectObject only looks up and casts, returning the item just added.
                as_selectionItem _item = SelectObject<as_selectionItem>(item.uuid);
                for (int j = 0; j < item.m_effects.Count; j++)
                {
                    AcAction ac = item.m_effects[j].createUIEffect();
                    if (ac != null)
                    {
                        _item.UB.runAction(ac);
                    }
                }
            }
        }
        for (int i = 0; i < data.m_items.Count; i++)
        {
            AddSelection(data.m_items[i]);
            if (isReview)
            {
                SE_selectionInfo item = data.m_items[i];
                as_selectionItem _item = SelectObject<as_selectionItem>(item.uuid);
                for (int j = 0; j < item.m_effects.Count; j++)
                {
                    AcAction ac = item.m_effects[j].createUIEffect();
                    if (ac != null)
                    {
                        _item.UB.runAction(ac);
                    }
                }
            }
        }
        AddPlayer(data.m_player);
        EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
        m_prame.m_bFixedPlayer = true;
    }

    /// <summary>
    /// Removes the title, both item lists and the player, which is everything AddConnectText
    /// created.
    /// </summary>
    public void RemoveConnectText(SE_actionConnectText data)
    {
        RemoveItem(data.m_title.uuid);
        for (int i = 0; i < data.m_items.Count; i++)
        {
            RemoveItem(data.m_items[i].uuid);
        }
        for (int i = 0; i < data.m_errorItems.Count; i++)
        {
            RemoveItem(data.m_errorItems[i].uuid);
        }
        RemovePlayer();
    }

    /// <summary>
    /// Single select uses buttons only, with no player or title.
    /// </summary>
    public void AddSingleSelect(SE_actionSingleSelect data)
    {
        for (int i = 0; i < data.m_items.Count; i++)
        {
            AddButton(data.m_items[i]);
        }
        EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
    }

    public void RemoveSingleSelect(SE_actionSingleSelect data)
    {
        for (int i = 0; i < data.m_items.Count; i++)
        {
            RemoveItem(data.m_items[i].uuid);
        }
    }

    /// <summary>
    /// Same layout as AddConnectText without a title.
    /// </summary>
    public void AddSingleAnswer(SE_actionSingleAnswer data)
    {
        for (int i = 0; i < data.m_errorItems.Count; i++)
        {
            AddSelection(data.m_errorItems[i]);
            if (isReview)
            {
                SE_selectionInfo item = data.m_errorItems[i];
                as_selectionItem _item = SelectObject<as_selectionItem>(item.uuid);
                for (int j = 0; j < item.m_effects.Count; j++)
                {
                    AcAction ac = item.m_effects[j].createUIEffect();
                    if (ac != null)
                    {
                        _item.UB.runAction(ac);
                    }
                }
            }
        }
        for (int i = 0; i < data.m_items.Count; i++)
        {
            AddSelection(data.m_items[i]);
            if (isReview)
            {
                SE_selectionInfo item = data.m_items[i];
                as_selectionItem _item = SelectObject<as_selectionItem>(item.uuid);
                for (int j = 0; j < item.m_effects.Count; j++)
                {
                    AcAction ac = item.m_effects[j].createUIEffect();
                    if (ac != null)
                    {
                        _item.UB.runAction(ac);
                    }
                }
            }
        }
        AddPlayer(data.m_player);
        EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
        m_prame.m_bFixedPlayer = true;
    }

    /// <summary>
    /// Everything AddSingleAnswer created except the player goes through RemoveItem; the player
    /// goes through RemovePlayer.
    /// </summary>
    public void RemoveSingleAnswer(SE_actionSingleAnswer data)
    {
        for (int i = 0; i < data.m_items.Count; i++)
        {
            RemoveItem(data.m_items[i].uuid);
        }
        for (int i = 0; i < data.m_errorItems.Count; i++)
        {
            RemoveItem(data.m_errorItems[i].uuid);
        }
        RemovePlayer();
    }

    /// <summary>
    /// Same layout as AddConnectText, with a title that collects the picked texts.
    /// </summary>
    public void AddMutipleAnswer(SE_actionMutipleAnswer data)
    {
        AddLoopTitle(data.m_title);
        for (int i = 0; i < data.m_errorItems.Count; i++)
        {
            AddSelection(data.m_errorItems[i]);
            if (isReview)
            {
                SE_selectionInfo item = data.m_errorItems[i];
                as_selectionItem _item = SelectObject<as_selectionItem>(item.uuid);
                for (int j = 0; j < item.m_effects.Count; j++)
                {
                    AcAction ac = item.m_effects[j].createUIEffect();
                    if (ac != null)
                    {
                        _item.UB.runAction(ac);
                    }
                }
            }
        }
        for (int i = 0; i < data.m_items.Count; i++)
        {
            AddSelection(data.m_items[i]);
            if (isReview)
            {
                SE_selectionInfo item = data.m_items[i];
                as_selectionItem _item = SelectObject<as_selectionItem>(item.uuid);
                for (int j = 0; j < item.m_effects.Count; j++)
                {
                    AcAction ac = item.m_effects[j].createUIEffect();
                    if (ac != null)
                    {
                        _item.UB.runAction(ac);
                    }
                }
            }
        }
        AddPlayer(data.m_player);
        EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
        m_prame.m_bFixedPlayer = true;
    }

    public void RemoveMutipleAnswer(SE_actionMutipleAnswer data)
    {
        RemoveItem(data.m_title.uuid);
        for (int i = 0; i < data.m_items.Count; i++)
        {
            RemoveItem(data.m_items[i].uuid);
        }
        for (int i = 0; i < data.m_errorItems.Count; i++)
        {
            RemoveItem(data.m_errorItems[i].uuid);
        }
        RemovePlayer();
    }

    /// <summary>
    /// Returns null when the uuid is missing or the item is another type. In edit it also moves the
    /// bound highlight to the item.
    /// </summary>
    public T SelectObject<T>(int uuid) where T : as_baseItem
    {
        as_baseItem _item;
        m_object.TryGetValue(uuid, out _item);
        if (!isReview)
        {
            EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
            if (_item != null)
            {
                EventDispatcher.Broadcast<string>(EventName.EV_SEShowBount, _item.name);
            }
        }
        return _item as T;
    }

    /// <summary>
    /// The title is told whether review is running.
    /// </summary>
    public void ShowTitle(SE_actionTitle data)
    {
        m_titleItem.gameObject.SetActive(true);
        m_titleItem.SetData(data, isReview);
    }

    public void ChangeTitle(SE_actionChangeTitle data)
    {
        m_titleItem.ChangeTitle(data);
    }

    public void HideTitle()
    {
        m_titleItem.gameObject.SetActive(false);
    }
    /// <summary>
    /// When shown, the pop-up moves to the given anchored position and its sibling index is set to
    /// the selection container's child count, which pushes it to or near the end of its sibling
    /// draw order.
    /// </summary>
    private void ShowPopItem(bool b, Vector2 pos)
    {
        m_popItem.SetActive(b);
        if (b)
        {
            m_popItem.GetComponent<RectTransform>().anchoredPosition = pos;
            m_popItem.GetComponent<RectTransform>().SetSiblingIndex(m_SelectionContent.childCount);
        }
    }

    /// <summary>
    /// True only on the frame MovePlayer changed the position; see LateUpdate.
    /// </summary>
    public bool PlayerMoved
    {
        get
        {
            return m_prame.m_playerMoved;
        }
    }

    /// <summary>
    /// Moves the player by the rocker offset dict scaled to its maximum r. The step is per call and
    /// not scaled by frame time: speed 6, dict (25, 0) and r 50 give a step of (3, 0). The step is
    /// clamped to the area in fixed view, then shortened or slid by each obstacle, and then either
    /// applied or, in moving view, turned into scrolling of the selection container.
    /// </summary>
    public void MovePlayer(Vector2 dict, float r)
    {
        if (m_player == null)
        {
            return;
        }
        // spd, x and y are the raw per-call step before any clamping.
        float spd = m_player.m_Data.m_moveSpeed;
        float x = spd * dict.x / r;
        float y = spd * dict.y / r;

        SE_PlayerInfo data = m_player.m_Data;
        Vector2 oldPos = m_player.RT.anchoredPosition;
        Vector2 LT = data.m_areaLT.vector();
        Vector2 RB = data.m_areaRB.vector();
        Vector2 newPos = oldPos + new Vector2(x, y);
        //移动逻辑
        if (!data.m_areaMove)
        {
            //不改变视野, 玩家在视野内
            if (newPos.x < LT.x)
            {
                newPos.x = LT.x;
                // Each clamp restarts the area fade, making the boundary visible where the player
                // hits it.
                m_playerArea.StartFade();
            }
            else if (newPos.x > RB.x)
            {
                newPos.x = RB.x;
                m_playerArea.StartFade();
            }
            if (newPos.y < RB.y)
            {
                newPos.y = RB.y;
                m_playerArea.StartFade();
            }
            else if (newPos.y > LT.y)
            {
                newPos.y = LT.y;
                m_playerArea.StartFade();
            }
        }
        //遮挡判断
        for (int i = 0; i < m_prame.m_obstacle.Count; i++)
        {
            _obstacle item = m_prame.m_obstacle[i];
            Vector2[] poly = item.item.WorldBoundPolygon;
            for (int j = 0; j < poly.Length; j++)
            {
                poly[j] = m_player.ParentRT.InverseTransformPoint(poly[j]);
            }
            Vector2 retP = Vector2.zero;
            // curDis is the player's current distance to the obstacle. A move that ends closer
            // than curDis inside the clearance is refused, and a move away from it is always
            // allowed.
            float curDis = CxMath2D.ptopointset(poly, m_player.RT.anchoredPosition, out retP);
            Vector2 oldEndPos = newPos;
            while (true)
            {
                float disTance = CxMath2D.ptopointset(poly, newPos, out retP);
                if (disTance < item.data.m_minDis + m_player.RT.rect.width / 2 && disTance < curDis)
                {
                    // Halves the step toward the current position until it clears the rule. When
                    // it shrinks below 0.0001 the player stays put. A blocked step of 8 units is
                    // tried at 4, 2, 1 and so on.
                    newPos = (m_player.RT.anchoredPosition + newPos) / 2.0f;
                    if (Vector2.Distance(newPos, m_player.RT.anchoredPosition) < 0.0001f)
                    {
                        newPos = m_player.RT.anchoredPosition;
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            // If the step was cut, each axis of the uncut target is tried alone: first new x with
            // target y, then target x with new y. Each is accepted if it is clear or no closer, so
            // the player slides along an edge. A passing second test replaces the first.
            if (!oldEndPos.Equals(newPos))
            {
                Vector2 pos1 = new Vector2(newPos.x, oldEndPos.y);
                float _dsToPolygon = CxMath2D.ptopointset(poly, pos1, out retP);
                if (_dsToPolygon >= item.data.m_minDis + m_player.RT.rect.width / 2 || _dsToPolygon >= curDis)
                {
                    newPos = pos1;
                }
                pos1 = new Vector2(oldEndPos.x, newPos.y);
                _dsToPolygon = CxMath2D.ptopointset(poly, pos1, out retP);
                if (_dsToPolygon >= item.data.m_minDis + m_player.RT.rect.width / 2 || _dsToPolygon >= curDis)
                {
                    newPos = pos1;
                }
            }
        }

        // Moving view clamps the player to the area and shifts the selection container by the
        // clamped-off amount, scrolling the scene instead. With RB.x 300 and a target x of 310,
        // the player stops at 300 and the container moves by -10.
        if (!newPos.Equals(m_player.RT.anchoredPosition))
        {
            if (data.m_areaMove)
            {
                Vector2 _pos = newPos;
                if (_pos.x < LT.x)
                {
                    _pos.x = LT.x;
                    m_playerArea.StartFade();
                }
                else if (_pos.x > RB.x)
                {
                    _pos.x = RB.x;
                    m_playerArea.StartFade();
                }
                if (_pos.y < RB.y)
                {
                    _pos.y = RB.y;
                    m_playerArea.StartFade();
                }
                else if (_pos.y > LT.y)
                {
                    _pos.y = LT.y;
                    m_playerArea.StartFade();
                }
                m_player.RT.anchoredPosition = _pos;
                m_SelectionContent.anchoredPosition += (m_player.RT.anchoredPosition - newPos);
            }
            else
            {
                m_player.RT.anchoredPosition = newPos;
            }

            m_prame.m_playerMoved = true;
            m_prame.m_bFixedPlayer = true;
        }
    }

    /// <summary>
    /// Each frame the obstacle polygons are rebuilt in the player's parent space, and each fog
    /// item's pivot is tested by whether the segment from the player to it crosses any of them. A
    /// blocked item fades to opaque over 0.5 s and a visible one fades to transparent. m_player is
    /// used without a check, so it must exist whenever m_miwu has entries.
    /// </summary>
    void updateMiwu()
    {
        if (m_prame.m_miwu.Count == 0)
        {
            return;
        }
        List<Vector2[]> polygons = new List<Vector2[]>();
        for (int j = 0; j < m_prame.m_obstacle.Count; j++)
        {
            _obstacle item = m_prame.m_obstacle[j];
            Vector2[] poly = item.item.WorldBoundPolygon;
            for (int i = 0; i < poly.Length; i++)
            {
                poly[i] = m_player.ParentRT.InverseTransformPoint(poly[i]);
            }
            polygons.Add(poly);
        }
        for (int i = 0; i < m_prame.m_miwu.Count; i++)
        {
            _miwu item = m_prame.m_miwu[i];
            if (item == null || item._item == null)
            {
                continue;
            }
            // TransformPoint of the origin gives the item's pivot in world space, which is then
            // brought into the player's parent space.
            Vector2 _pos = item._item.RT.TransformPoint(Vector2.zero);
            _pos = m_player.ParentRT.InverseTransformPoint(_pos);
            bool _hide = false;
            for (int j = 0; j < polygons.Count; j++)
            {
                Vector2[] _poly = polygons[j];
                if (CxMath2D.intersect(m_player.RT.anchoredPosition, _pos, _poly))
                {
                    _hide = true;
                    break;
                }
            }
            if (_hide && !item._show)
            {
                item._item.UB.removeAllAction();
                item._show = true;
                item._item.UB.runAction(new AcFadeTo(0.5f, 1));
            }
            else if (!_hide && item._show)
            {
                item._item.UB.removeAllAction();
                item._show = false;
                item._item.UB.runAction(new AcFadeTo(0.5f, 0));
            }
        }
    }

    /// <summary>
    /// Uses the same line-of-sight test as updateMiwu. The first warning item in clear view sets
    /// off onGuangShaoTrigger and the method returns, so at most one triggers per frame. The
    /// started doDelay then stops Update from calling this again for 3 seconds.
    /// </summary>
    void updateGangshao()
    {
        if (m_prame.m_gangshao.Count == 0)
        {
            return;
        }
        List<Vector2[]> polygons = new List<Vector2[]>();
        for (int j = 0; j < m_prame.m_obstacle.Count; j++)
        {
            _obstacle item = m_prame.m_obstacle[j];
            Vector2[] poly = item.item.WorldBoundPolygon;
            for (int i = 0; i < poly.Length; i++)
            {
                poly[i] = m_player.ParentRT.InverseTransformPoint(poly[i]);
            }
            polygons.Add(poly);
        }
        for (int i = 0; i < m_prame.m_gangshao.Count; i++)
        {
            as_selectionItem item = m_prame.m_gangshao[i];
            if (item == null)
            {
                continue;
            }
            Vector2 _pos = item.RT.TransformPoint(Vector2.zero);
            _pos = m_player.ParentRT.InverseTransformPoint(_pos);
            bool _trigger = false;
            for (int j = 0; j < polygons.Count; j++)
            {
                Vector2[] _poly = polygons[j];
                if (CxMath2D.intersect(m_player.RT.anchoredPosition, _pos, _poly))
                {
                    _trigger = true;
                    break;
                }
            }
            if (!_trigger)
            {
                onGuangShaoTrigger(item);
                return;
            }
        }
    }

    /// <summary>
    /// Places a warning marker at the item and, if there is a player, another at the player. Each
    /// marker runs two endless 0.5 s queues, one fading between 1 and 0.3 and one scaling between
    /// 1.5 and 1. After 3 seconds the callback destroys the markers and, if still in review,
    /// reports the item as triggered through OnSelectionTriggerEntered.
    /// </summary>
    void onGuangShaoTrigger(as_selectionItem item)
    {
        GameObject obj_onPlayer = null;
        GameObject obj_onselection = GameObject.Instantiate<GameObject>(pfb_warning);
        obj_onselection.SetActive(true);
        UIBaseItem UB = obj_onselection.GetComponent<UIBaseItem>();
        UB.RT.SetParent(item.RT.parent);
        UB.RT.localScale = Vector2.one;
        UB.RT.anchoredPosition = item.RT.anchoredPosition;
        item.UB.removeAllAction();
        AcQueue acs = new AcQueue();
        acs.addAction(new AcFadeTo(0.5f, 1));
        acs.addAction(new AcFadeTo(0.5f, 0.3f));
        acs.setRepeat(-1);
        UB.runAction(acs);
        acs = new AcQueue();
        acs.addAction(new AcScaleTo(0.5f, 1.5f, 1.5f, 1));
        acs.addAction(new AcScaleTo(0.5f, 1.0f, 1.0f, 1));
        acs.setRepeat(-1);
        UB.runAction(acs);

        if (m_player != null)
        {
            obj_onPlayer = GameObject.Instantiate<GameObject>(pfb_warning);
            obj_onPlayer.SetActive(true);
            UB = obj_onPlayer.GetComponent<UIBaseItem>();
            UB.RT.SetParent(m_player.RT.parent);
            UB.RT.localScale = Vector2.one;
            UB.RT.anchoredPosition = m_player.RT.anchoredPosition;
            acs = new AcQueue();
            acs.addAction(new AcFadeTo(0.5f, 1));
            acs.addAction(new AcFadeTo(0.5f, 0.3f));
            acs.setRepeat(-1);
            UB.runAction(acs);
            acs = new AcQueue();
            acs.addAction(new AcScaleTo(0.5f, 1.5f, 1.5f, 1));
            acs.addAction(new AcScaleTo(0.5f, 1.0f, 1.0f, 1));
            acs.setRepeat(-1);
            UB.runAction(acs);
        }
        m_prame.doDelay = true;
        m_prame.doDelayTime = 3.0f;
        // The callback keeps the two marker objects and the item, and only acts if review is still
        // running when it fires.
        m_prame.delayFunc = delegate
        {
            if (isReview)
            {
                if (obj_onPlayer != null)
                {
                    GameObject.DestroyObject(obj_onPlayer);
                }
                GameObject.DestroyObject(obj_onselection);
                OnSelectionTriggerEntered(item.m_Data);
            }
        };
    }

    /// <summary>
    /// For each state_pingbi item, every active normal selection for which CxMath2D.polygonRelation
    /// against its bounds returns anything other than 3 is deactivated. Inactive items are skipped
    /// on later frames, and AddSelection of the same uuid turns them back on.
    /// </summary>
    void updatePingBi()
    {
        if (m_prame.m_pingbi.Count == 0)
        {
            return;
        }
        List<Vector2[]> polygons = new List<Vector2[]>();
        for (int i = 0; i < m_prame.m_pingbi.Count; i++)
        {
            as_selectionItem item = m_prame.m_pingbi[i];
            if (item == null)
            {
                continue;
            }
            Vector2[] polygon = item.WorldBoundPolygon;
            for (int j = 0; j < m_prame.m_normalSelections.Count; j++)
            {
                item = m_prame.m_normalSelections[j];
                if (item == null || !item.gameObject.activeSelf)
                {
                    continue;
                }
                Vector2[] polygon1 = item.WorldBoundPolygon;
                if (CxMath2D.polygonRelation(polygon, polygon1) != 3)
                {
                    item.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Entry point for a triggered selection. It does nothing outside review, with no current
    /// action, or while the warning delay runs, and only the three answer actions react.
    /// </summary>
    public void OnSelectionTriggerEntered(SE_selectionInfo data)
    {
        if (!isReview || m_Action == null || m_prame.doDelay)
        {
            return;
        }
        switch (m_Action.actionType)
        {
            case SE_Config.ActionType.connect_text:
                _onSelectionTrigger(m_Action as SE_actionConnectText, data);
                break;
            case SE_Config.ActionType.single_answer:
                _onSelectionTrigger(m_Action as SE_actionSingleAnswer, data);
                break;
            case SE_Config.ActionType.mutiple_answer:
                _onSelectionTrigger(m_Action as SE_actionMutipleAnswer, data);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A right item appends its index and is judged by checkConnect: 0 plays the right action, -1
    /// moves its text to the title and removes it, and any other result replays the error action
    /// and then the puzzle. With three right items picked 0, 2, 1, the first two give -1 and the
    /// third gives -2, so a wrong order is only caught when the last item is picked. A wrong item
    /// locks, opens its info pop-up, or fails the puzzle, depending on its state.
    /// </summary>
    void _onSelectionTrigger(SE_actionConnectText action, SE_selectionInfo data)
    {
        for (int i = 0; i < action.m_items.Count; i++)
        {
            SE_selectionInfo item = action.m_items[i];
            if (item == data)
            {
                m_prame.m_connectIndexs.Add(i);
                int checkValue = m_prame.checkConnect(action.m_items.Count);
                if (checkValue == 0)
                {
                    m_ChildActions.Insert(0, action.m_rightAction);
                    RemoveConnectText(action);
                    _nextAction();
                }
                else if (checkValue == -1)
                {
                    as_loopTitleItem Item = SelectObject<as_loopTitleItem>(action.m_title.uuid);
                    if (Item != null)
                    {
                        Item.AddText(data.m_text, false);
                    }
                    RemoveItem(data.uuid);
                }
                else
                {
                    m_ChildActions.Insert(0, action);
                    m_ChildActions.Insert(0, action.m_errorAction);
                    RemoveConnectText(action);
                    _nextAction();
                }
                return;
            }
        }
        for (int i = 0; i < action.m_errorItems.Count; i++)
        {
            SE_selectionInfo item = action.m_errorItems[i];
            if (item == data)
            {
                if (item.m_itemState == SE_Config.itemState.state_refuse)
                {
                    as_selectionItem _item = SelectObject<as_selectionItem>(item.uuid);
                    if (_item != null)
                    {
                        _item.ShowLock(true);
                    }
                }
                else if (item.m_itemState == SE_Config.itemState.state_info)
                {
                    as_selectionItem _item = SelectObject<as_selectionItem>(item.uuid);
                    if (_item != null)
                    {
                        ShowPopItem(true, _item.RT.anchoredPosition);
                        m_titleItem.PopShow(item.m_info);
                        m_prame.m_popItem = _item;
                    }
                }
                else
                {
                    m_ChildActions.Insert(0, action);
                    m_ChildActions.Insert(0, action.m_errorAction);
                    RemoveConnectText(action);
                    _nextAction();
                }
                return;
            }
        }
    }

    /// <summary>
    /// Any right item wins at once and plays its own action. Wrong items act as in the connect
    /// puzzle.
    /// </summary>
    void _onSelectionTrigger(SE_actionSingleAnswer action, SE_selectionInfo data)
    {
        for (int i = 0; i < action.m_items.Count; i++)
        {
            SE_selectionInfo item = action.m_items[i];
            if (item == data)
            {
                m_ChildActions.Insert(0, item.m_action);
                RemoveSingleAnswer(action);
                _nextAction();
                return;
            }
        }
        for (int i = 0; i < action.m_errorItems.Count; i++)
        {
            SE_selectionInfo item = action.m_errorItems[i];
            if (item == data)
            {
                if (item.m_itemState == SE_Config.itemState.state_refuse)
                {
                    as_selectionItem _item = SelectObject<as_selectionItem>(item.uuid);
                    if (_item != null)
                    {
                        _item.ShowLock(true);
                    }
                }
                else if (item.m_itemState == SE_Config.itemState.state_info)
                {
                    as_selectionItem _item = SelectObject<as_selectionItem>(item.uuid);
                    if (_item != null)
                    {
                        ShowPopItem(true, _item.RT.anchoredPosition);
                        m_titleItem.PopShow(item.m_info);
                        m_prame.m_popItem = _item;
                    }
                }
                else
                {
                    m_ChildActions.Insert(0, action);
                    m_ChildActions.Insert(0, action.m_errorAction);
                    RemoveSingleAnswer(action);
                    _nextAction();
                }
                return;
            }
        }
    }

    /// <summary>
    /// Acts only while a single select is current and the clicked button's data is one of its
    /// items. The button's action is queued only if it holds at least one child action. The buttons
    /// are then removed and play advances.
    /// </summary>
    void _onButtonClicked(as_buttonItem item)
    {
        Debug.Log("button clicked:" + item.name);
        if (m_Action != null && m_Action.actionType == SE_Config.ActionType.single_select)
        {
            SE_actionSingleSelect action = m_Action as SE_actionSingleSelect;
            if (action.m_items.Contains(item.m_data))
            {
                if (item.m_data.m_action != null && item.m_data.m_action.ActionCount > 0)
                {
                    m_ChildActions.Insert(0, item.m_data.m_action);
                }
                RemoveSingleSelect(m_Action as SE_actionSingleSelect);
                _nextAction();
            }
        }
    }

    /// <summary>
    /// Order does not matter here, because -2 counts as success. A wrong item without refuse or
    /// info state appends -1, which counts toward the total and spoils the result at the end. With
    /// two right items, picks 1 then 0 give [1, 0] and -2, which is success. Picks 0 then a wrong
    /// item give [0, -1] and -3, which replays the error action and then the puzzle.
    /// </summary>
    void _onSelectionTrigger(SE_actionMutipleAnswer action, SE_selectionInfo data)
    {
        for (int i = 0; i < action.m_items.Count; i++)
        {
            SE_selectionInfo item = action.m_items[i];
            if (item == data)
            {
                m_prame.m_connectIndexs.Add(i);
                int checkValue = m_prame.checkConnect(action.m_items.Count);
                if (checkValue == 0 || checkValue == -2)
                {
                    m_ChildActions.Insert(0, action.m_rightAction);
                    RemoveMutipleAnswer(action);
                    _nextAction();
                }
                else if (checkValue == -1)
                {
                    as_loopTitleItem Item = SelectObject<as_loopTitleItem>(action.m_title.uuid);
                    if (Item != null)
                    {
                        Item.AddText(data.m_text, true);
                    }
                    RemoveItem(data.uuid);
                }
                else if (checkValue == -3)
                {
                    m_ChildActions.Insert(0, action);
                    m_ChildActions.Insert(0, action.m_errorAction);
                    RemoveMutipleAnswer(action);
                    _nextAction();
                }
            }
        }
        for (int i = 0; i < action.m_errorItems.Count; i++)
        {
            SE_selectionInfo item = action.m_errorItems[i];
            if (item == data)
            {
                if (item.m_itemState == SE_Config.itemState.state_refuse)
                {
                    as_selectionItem _item = SelectObject<as_selectionItem>(item.uuid);
                    if (_item != null)
                    {
                        _item.ShowLock(true);
                    }
                }
                else if (item.m_itemState == SE_Config.itemState.state_info)
                {
                    as_selectionItem _item = SelectObject<as_selectionItem>(item.uuid);
                    if (_item != null)
                    {
                        ShowPopItem(true, _item.RT.anchoredPosition);
                        m_titleItem.PopShow(item.m_info);
                        m_prame.m_popItem = _item;
                    }
                }
                else
                {
                    m_prame.m_connectIndexs.Add(-1);
                    int checkValue = m_prame.checkConnect(action.m_items.Count);
                    if (checkValue == -1)
                    {
                        as_loopTitleItem Item = SelectObject<as_loopTitleItem>(action.m_title.uuid);
                        if (Item != null)
                        {
                            Item.AddText(data.m_text, true);
                        }
                        RemoveItem(data.uuid);
                    }
                    else if (checkValue == -3)
                    {
                        m_ChildActions.Insert(0, action);
                        m_ChildActions.Insert(0, action.m_errorAction);
                        RemoveMutipleAnswer(action);
                        _nextAction();
                    }
                }
                return;
            }
        }
    }

    /// <summary>
    /// Advances only while a load_prefab action is current, and it unsubscribes itself first, so
    /// one finish event advances once.
    /// </summary>
    void EV_SinglePrefabFinish()
    {
        if (m_Action != null && m_Action.actionType == SE_Config.ActionType.load_prefab)
        {
            EventDispatcher.RemoveListener(EventName.EV_SinglePrefabFinish, EV_SinglePrefabFinish);
            _nextAction();
        }
    }

    /// <summary>
    /// Stack of stories. StopReview pops the top and StartReview pushes it back, so the playing
    /// story is the last entry.
    /// </summary>
    private List<StoryData> m_storyList = new List<StoryData>();
    // For each story under the top one, the step after its jump with `finishReturn`.
    private List<int> m_returnIndexs = new List<int>();

    /// <summary>
    /// A copy of the playing story's top-level actions.
    /// </summary>
    List<SE_BaseAction> m_ActionsList = new List<SE_BaseAction>();

    /// <summary>
    /// Top-level actions by actionUUID, used by jump actions. With duplicate ids the later action
    /// wins.
    /// </summary>
    Dictionary<int, SE_BaseAction> m_ActionsDict = new Dictionary<int, SE_BaseAction>();

    /// <summary>
    /// Actions to play before the next top-level one, taken from the front. Combined actions,
    /// outcomes and retries are inserted here.
    /// </summary>
    List<SE_BaseAction> m_ChildActions = new List<SE_BaseAction>();

    SE_BaseAction m_Action = null;
    /// <summary>
    /// Index of the last top-level action taken. -1 means none yet.
    /// </summary>
    int m_ActionIndex;

    /// <summary>
    /// startIndex is the 0-based index of the first action to play, and 0 or below starts from the
    /// beginning. It is stored minus one because _nextAction increments before reading: 3 becomes
    /// 2, and the first action played is index 3. The story is pushed onto m_storyList, all items
    /// and per-action state are cleared, and play begins.
    /// </summary>
    public void StartReview(StoryData data, int startIndex)
    {
        // Stories new enough for languages get their texts refreshed for the current language. In
        // the editor, the editor's chosen language is loaded first.
        if (StoryData.s_currentVersion >= StoryData.V_language)
        {
            if (StoryEditor.Valied)
            {
                CxLanguage.CxLanguage.Instance.LoadLangs(CxLanguage.CxLanguage_Editor.Instance.LangType);
            }
            freshLanguage _lang = new freshLanguage(CxLanguage.CxLanguage.Instance);
            _lang.StartFresh(data, string.Empty);
        }
        if (!StoryEditor.Valied)
        {
            m_fastDDText = PlayerData.Data.fastDDText;
        }
        Debug.Log("====>Story Review Start");
        m_storyList.Add(data);
        if (startIndex <= 0)
        {
            startIndex = -1;
        }
        else
        {
            startIndex -= 1;
        }
        Model = SE_Config.e_model.review;
        if (StoryEditor.Valied)
        {
            StoryEditor.Instance.Review = true;
        }
        EventDispatcher.Broadcast(EventName.EV_StoryReViewChange);
        m_touchPanel.gameObject.SetActive(true);
        m_touchPanel.SetRockerEnable(false);
        if (StoryEditor.Valied)
        {
            SoundManager.Instance.StopAll();
        }
        UB.removeAllAction();
        RemoveAllItems();
        m_Action = null;
        m_ActionIndex = startIndex;
        topBlack.SetActive(true);
        m_prame.reset();
        m_SelectionContent.anchoredPosition = Vector2.zero;
        m_rootContainer.anchoredPosition = Vector2.zero;
        // The story's list is copied, so jumps and index changes never touch data.ActionList.
        m_ActionsList = new List<SE_BaseAction>(data.ActionList);
        m_ActionsDict.Clear();
        m_ChildActions.Clear();
        for (int i = 0; i < m_ActionsList.Count; i++)
        {
            m_ActionsDict[m_ActionsList[i].actionUUID] = m_ActionsList[i];
        }
        _nextAction();
    }

    /// <summary>
    /// Ends the playing story and tears down its items, timers and queues. With goContinue it
    /// starts the next story from the stack. Otherwise, or when the stack is empty, it clears both
    /// stacks and broadcasts EV_SEStopReview. topBlack is hidden even when review was not running.
    /// </summary>
    public void StopReview(bool goContinue, StoryData nextStory = null, bool finishReturn= false)
    {
        topBlack.SetActive(false);
        if (!isReview)
        {
            return;
        }
        Model = SE_Config.e_model.edit;
        if (StoryEditor.Valied)
        {
            StoryEditor.Instance.Review = false;
        }
        EventDispatcher.Broadcast(EventName.EV_StoryReViewChange);
        m_touchPanel.gameObject.SetActive(false);
        Debug.Log("======>Story Review Finished");
        m_FadeImage.removeAllAction();
        m_FadeImage.gameObject.SetActive(false);
        m_Action = null;
        m_prame.reset();
        m_finishTimeText.gameObject.SetActive(false);
        m_SelectionContent.anchoredPosition = Vector2.zero;
        m_rootContainer.anchoredPosition = Vector2.zero;

        m_ActionsList.Clear();
        m_ActionsDict.Clear();
        m_ChildActions.Clear();
        if (SoundManager.Valied)
        {
            if (StoryEditor.Valied)
            {
                SoundManager.Instance.StopAll();
            }
        }
        UB.removeAllAction();
        RemoveAllItems();
        if (goContinue)
        {
            if (m_storyList.Count > 0)
            {
                // Ending a story pops it. A jump with `finishReturn` keeps the current story
                // underneath, so it goes on once the jumped-to story ends. For example, with
                // stack [A] and A jumping to B with `finishReturn`, the stack becomes [A,B], B
                // plays, and A goes on from the step after the jump.
                if (nextStory == null || !finishReturn)
                {
                    m_storyList.RemoveAt(m_storyList.Count - 1);
                }
                else
                {
                    m_returnIndexs.Add(m_ActionIndex + 1);
                }
            }
            if (nextStory != null)
            {
                m_storyList.Add(nextStory);
            }
            if (m_storyList.Count > 0)
            {
                StoryData item = m_storyList[m_storyList.Count - 1];
                m_storyList.RemoveAt(m_storyList.Count - 1);
                // A saved return index is used only when no new story is pushed, which means the
                // story that ended ran out of actions. A fresh jump target always starts from its
                // beginning. The index is popped only when it is positive, which every saved index
                // is, since the jump's own index is at least 0.
                int index = nextStory == null && m_returnIndexs.Count > 0 ? m_returnIndexs[m_returnIndexs.Count - 1] : -1;
                if (index > 0) m_returnIndexs.RemoveAt(m_returnIndexs.Count - 1);
                StartReview(item, index);
                return;
            }
        }
        // Reached when goContinue is false or no story is left to play.
        m_storyList.Clear();
        m_returnIndexs.Clear();
        EventDispatcher.Broadcast(EventName.EV_SEStopReview);
    }

    /// <summary>
    /// Advances playback while no timed wait is running. It turns the rocker off if movement was
    /// on, resets per-action state, the timer text and the scroll offsets, then takes the front
    /// child action or the next top-level one. Past the last top-level action it ends the story
    /// through StopReview. Many actions call back here at once, so a run of instant actions plays
    /// within one frame as nested calls.
    /// </summary>
    void _nextAction()
    {
        if (m_Action != null)
        {
            LogUitl.debugLog("Action Finish==>desc:" + m_Action.desc + "   type:" + m_Action.actionType.ToString());
        }
        if (m_prame.m_dealy > 0)
        {
            return;
        }
        if (m_prame.m_playerCanMove)
        {
            m_touchPanel.SetRockerEnable(false);
        }
        m_prame.reset();
        m_finishTimeText.gameObject.SetActive(false);
        m_SelectionContent.anchoredPosition = Vector2.zero;
        m_rootContainer.anchoredPosition = Vector2.zero;

        if (m_ChildActions.Count > 0)
        {
            m_Action = m_ChildActions[0];
            m_ChildActions.RemoveAt(0);
        }
        else
        {
            // With an empty list and index -1 the story ends at once, since -1 >= -1.
            if (m_ActionIndex >= m_ActionsList.Count - 1)
            {
                StopReview(true, null, false);
                return;
            }
            m_ActionIndex++;
            m_Action = m_ActionsList[m_ActionIndex];
        }
        LogUitl.debugLog("Action Start==>desc:" + m_Action.desc + "   type:" + m_Action.actionType.ToString());
        _startAction(m_Action);
    }

    /// <summary>
    /// Public completion signal for the DD text action. It acts only while one is waiting, and
    /// sends EV_ShowDDText false to pair with the true sent at its start.
    /// </summary>
    public void ShowDDFinish()
    {
        if (m_prame.m_waitDDFinish)
        {
            m_prame.m_waitDDFinish = false;
            EventDispatcher.Broadcast<bool>(EventName.EV_ShowDDText, false);
            _nextAction();
        }
    }

    /// <summary>
    /// The touch panel is turned on for every action, and single select and load prefab turn it off
    /// again. An unknown type only logs an error, and nothing advances from here.
    /// </summary>
    void _startAction(SE_BaseAction action)
    {
        m_touchPanel.gameObject.SetActive(true);
        switch (action.actionType)
        {
            case SE_Config.ActionType.combin_actions:
                _processAction(action as SE_actionCombin);
                break;
            case SE_Config.ActionType.play_delay:
                _processAction(action as SE_actionDelay);
                break;
            case SE_Config.ActionType.play_voice:
                _processAction(action as SE_actionVoicePlay);
                break;
            case SE_Config.ActionType.stop_voice:
                _processAction(action as SE_actionVoiceStop);
                break;
            case SE_Config.ActionType.show_text:
                _processAction(action as SE_actionShowText);
                break;
            case SE_Config.ActionType.show_image:
                _processAction(action as SE_actionShowImage);
                break;
            case SE_Config.ActionType.show_ddText:
                _processAction(action as SE_actionShowDDText);
                break;
            case SE_Config.ActionType.object_ani:
                _processAction(action as SE_actionObjectAni);
                break;
            case SE_Config.ActionType.object_del:
                _processAction(action as SE_actionRemoveObject);
                break;
            case SE_Config.ActionType.jump_action:
                _processAction(action as SE_actionJump);
                break;
            case SE_Config.ActionType.connect_text:
                _processAction(action as SE_actionConnectText);
                break;
            case SE_Config.ActionType.single_answer:
                _processAction(action as SE_actionSingleAnswer);
                break;
            case SE_Config.ActionType.mutiple_answer:
                _processAction(action as SE_actionMutipleAnswer);
                break;
            case SE_Config.ActionType.shake_screen:
                _processAction(action as SE_actionShakeScreen);
                break;
            case SE_Config.ActionType.fade_inout:
                _processAction(action as SE_actionFadeInOut);
                break;
            case SE_Config.ActionType.single_select:
                _processAction(action as SE_actionSingleSelect);
                break;
            case SE_Config.ActionType.load_prefab:
                _processAction(action as SE_actionLoadPrefab);
                break;
            case SE_Config.ActionType.create_title:
                _processAction(action as SE_actionTitle);
                break;
            case SE_Config.ActionType.change_title:
                _processAction(action as SE_actionChangeTitle);
                break;
            case SE_Config.ActionType.hide_title:
                _processAction(action as SE_actionHideTitle);
                break;
            case SE_Config.ActionType.jump_story:
                _processAction(action as SE_actionJumpStory);
                break;
            default:
                Debug.LogError("not process action:" + action.actionType.ToString());
                break;
        }
    }

    /// <summary>
    /// A positive delay leaves _nextAction waiting until Update counts it down. A zero or negative
    /// delay advances at once.
    /// </summary>
    void _processAction(SE_actionDelay action)
    {
        m_prame.m_dealy = (float)action.delayTime;
        _nextAction();
    }

    /// <summary>
    /// Empty text is skipped. The wait is the longest of the typing time and every effect's time,
    /// as long as each effect reports one. Once any effect's actionTime returns false, later
    /// effects are not asked and the action does not wait. Typing 2 s with effects of 1.5 s and 3 s
    /// waits 3 s.
    /// </summary>
    void _processAction(SE_actionShowText action)
    {
        if (string.IsNullOrEmpty(action.m_text))
        {
            _nextAction();
            return;
        }
        float _actionTime = AddText(action);
        as_textItem _item = SelectObject<as_textItem>(action.uuid);
        bool _waitEnd = true;
        for (int i = 0; i < action.m_effects.Count; i++)
        {
            AcAction ac = action.m_effects[i].createUIEffect();
            if (ac != null)
            {
                _item.UB.runAction(ac);
                {
                    float delay = 0.0f;
                    _waitEnd = _waitEnd && action.m_effects[i].actionTime(out delay);
                    if (_waitEnd)
                    {
                        if (delay > _actionTime)
                        {
                            _actionTime = delay;
                        }
                    }
                }
            }
        }

        if (_waitEnd && action.waitEnd && _actionTime > 0)
        {
            m_prame.m_dealy = _actionTime;
        }
        else
        {
            _nextAction();
        }
    }

    /// <summary>
    /// Waits until ShowDDFinish is called.
    /// </summary>
    void _processAction(SE_actionShowDDText action)
    {
        EventDispatcher.Broadcast<bool>(EventName.EV_ShowDDText, true);
        AddDDText(action);
        m_prame.m_waitDDFinish = true;
    }

    /// <summary>
    /// Same wait rule as show text, but there is no empty-text skip, and waitEnd is checked only
    /// here because AddImage returns the typing time regardless.
    /// </summary>
    void _processAction(SE_actionShowImage action)
    {
        float _actionTime = AddImage(action);
        as_imageItem _item = SelectObject<as_imageItem>(action.uuid);
        bool _waitEnd = true;
        for (int i = 0; i < action.m_effects.Count; i++)
        {
            AcAction ac = action.m_effects[i].createUIEffect();
            if (ac != null)
            {
                _item.UB.runAction(ac);
                {
                    float delay = 0.0f;
                    _waitEnd = _waitEnd && action.m_effects[i].actionTime(out delay);
                    if (_waitEnd)
                    {
                        if (delay > _actionTime)
                        {
                            _actionTime = delay;
                        }
                    }
                }
            }
        }

        if (_waitEnd && action.waitEnd && _actionTime > 0)
        {
            m_prame.m_dealy = _actionTime;
        }
        else
        {
            _nextAction();
        }
    }

    void _processAction(SE_actionVoiceStop action)
    {
        SoundManager.Instance.StopAll();
        _nextAction();
    }

    /// <summary>
    /// Background sound never waits. A voice with loop 0 is set to 1 on the action data itself.
    /// With waitEnd and a positive loop count it waits clip length times loops: a 2.5 s clip with 2
    /// loops waits 5 s. A missing clip plays nothing and advances.
    /// </summary>
    void _processAction(SE_actionVoicePlay action)
    {
        // Starting from -1 lets the final check tell whether a wait was set here.
        m_prame.m_dealy = -1;
        if (action.m_bg)
        {
            AudioClip clip = ResourceManager.Instance.LoadResource<AudioClip>("Game/sounds/" + action.voice);
            if (clip != null)
            {
                SoundManager.Instance.PlayBGSound(clip, action.voice, false);
            }
        }
        else
        {
            AudioClip clip = ResourceManager.Instance.LoadResource<AudioClip>("Game/sounds/" + action.voice);
            if (clip != null)
            {
                if (action.loop == 0)
                {
                    action.loop = 1;
                }
                SoundManager.Instance.PlayVoice(clip, action.loop, false);
                if (action.waitEnd && action.loop > 0)
                {
                    m_prame.m_dealy = clip.length * action.loop;
                }
            }
        }
        if (m_prame.m_dealy < 0)
        {
            _nextAction();
        }
    }

    /// <summary>
    /// Children are inserted in reverse at the front, so they play in their own order before
    /// anything already queued. Children [a, b, c] ahead of [x] give [a, b, c, x].
    /// </summary>
    void _processAction(SE_actionCombin action)
    {
        for (int i = action.ActionCount - 1; i >= 0; i--)
        {
            m_ChildActions.Insert(0, action.ActionAt(i));
        }
        _nextAction();
    }

    /// <summary>
    /// A missing target is logged and skipped. The item's running actions are cleared, then the
    /// same effect wait rule as show text applies, with a base time of 0.
    /// </summary>
    void _processAction(SE_actionObjectAni action)
    {
        as_baseItem _item;
        m_object.TryGetValue(action.uuid, out _item);
        if (_item == null)
        {
            Debug.Log("SE_actionObjectAni Object not Found:" + action.uuid);
            _nextAction();
            return;
        }
        _item.UB.removeAllAction();
        float _actionTime = 0.0f;
        bool _waitEnd = true;
        for (int i = 0; i < action.effects.Count; i++)
        {
            AcAction ac = action.effects[i].createUIEffect();
            if (ac != null)
            {
                _item.UB.runAction(ac);
                {
                    float delay = 0.0f;
                    _waitEnd = _waitEnd && action.effects[i].actionTime(out delay);
                    if (_waitEnd)
                    {
                        if (delay > _actionTime)
                        {
                            _actionTime = delay;
                        }
                    }
                }
            }
        }
        if (_waitEnd && action.waitEnd && _actionTime > 0)
        {
            m_prame.m_dealy = _actionTime;
        }
        else
        {
            _nextAction();
        }
    }

    /// <summary>
    /// remove_others walks a copy of the keys because RemoveItem changes the dictionary, which
    /// would break a live enumeration. Every type advances afterwards.
    /// </summary>
    void _processAction(SE_actionRemoveObject action)
    {
        if (action.m_removeType == SE_Config.RemoveType.remove_all)
        {
            RemoveAllItems();
        }
        else if (action.m_removeType == SE_Config.RemoveType.remove_others)
        {
            foreach (int item in new List<int>(m_object.Keys))
            {
                if (!action.m_targets.Contains(item))
                {
                    RemoveItem(item);
                }
            }
        }
        else if (action.m_removeType == SE_Config.RemoveType.remove_select)
        {
            for (int i = 0; i < action.m_targets.Count; i++)
            {
                RemoveItem(action.m_targets[i]);
            }
        }
        _nextAction();
    }

    /// <summary>
    /// The target must be a top-level action. The index is set one before it and the child queue is
    /// cleared, so pending nested actions are dropped and the target plays next. An unknown target
    /// just continues.
    /// </summary>
    void _processAction(SE_actionJump action)
    {
        SE_BaseAction jumpAction = null;
        m_ActionsDict.TryGetValue(action.targetUUID, out jumpAction);
        if (jumpAction != null)
        {
            int index = m_ActionsList.IndexOf(jumpAction);
            if (index >= 0)
            {
                m_ActionIndex = index - 1;
                m_ChildActions.Clear();
                _nextAction();
                return;
            }
        }
        _nextAction();
    }

    /// <summary>
    /// Waits for a selection trigger or the finish timer. The rocker and movement are turned on,
    /// and _nextAction turns the rocker off when the puzzle ends.
    /// </summary>
    void _processAction(SE_actionConnectText action)
    {
        AddConnectText(action);
        m_touchPanel.SetRockerEnable(true);
        m_prame.m_playerCanMove = true;
        m_prame.SetFinishTime(action.m_finishTime);
    }

    /// <summary>
    /// Waits like the connect puzzle; any right pick or the timer ends it.
    /// </summary>
    void _processAction(SE_actionSingleAnswer action)
    {
        AddSingleAnswer(action);
        m_touchPanel.SetRockerEnable(true);
        m_prame.m_playerCanMove = true;
        m_prame.SetFinishTime(action.m_finishTime);
    }

    /// <summary>
    /// Waits like the connect puzzle; the full set of picks or the timer ends it.
    /// </summary>
    void _processAction(SE_actionMutipleAnswer action)
    {
        AddMutipleAnswer(action);
        m_touchPanel.SetRockerEnable(true);
        m_prame.m_playerCanMove = true;
        m_prame.SetFinishTime(action.m_finishTime);
    }

    /// <summary>
    /// Builds a queue of 0.05 s moves, each to a random sign of the shake offsets on both axes,
    /// until the total reaches m_shakeTime. About 0.3 s gives six moves. A final callback advances,
    /// so the action waits for the shake to end. A zero time queues only the callback.
    /// </summary>
    void _processAction(SE_actionShakeScreen action)
    {
        AcQueue ac = new AcQueue();
        float shakeTime = 0.0f;
        System.Random random = new System.Random(System.DateTime.Now.Millisecond);
        while (shakeTime < action.m_shakeTime)
        {
            shakeTime += 0.05f;
            int _x = random.Next(0, 100) < 50 ? 1 : -1;
            int _y = random.Next(0, 100) < 50 ? 1 : -1;
            AcMoveTo acMoveTo = new AcMoveTo(0.05f, _x * action.m_shakeX, _y * action.m_shakeY);
            ac.addAction(acMoveTo);
        }
        ac.addAction(new AcCallFuncOAction(delegate (GameObject _obj)
        {
            _nextAction();
        }));
        m_rootContainer.GetComponent<UIBaseItem>().removeAllAction();
        m_rootContainer.GetComponent<UIBaseItem>().runAction(ac);
    }

    /// <summary>
    /// Sets the black overlay's starting alpha and queues the fade steps. Fade in and fade in-out
    /// start opaque, and fade out and fade out-in start transparent. The two-way types use half the
    /// time for each step. The callback hides the overlay after the types that end transparent and
    /// leaves it shown after the ones that end black, then advances.
    /// </summary>
    void _processAction(SE_actionFadeInOut action)
    {
        AcQueue ac = new AcQueue();
        Color _c = Color.black;
        switch (action.m_fadeType)
        {
            case SE_Config.EFadeType.fadeIn:
                {
                    _c.a = 1;
                    ac.addAction(new AcFadeTo(action.m_fadeTime, 0));
                }
                break;
            case SE_Config.EFadeType.fadeOut:
                {
                    _c.a = 0;
                    ac.addAction(new AcFadeTo(action.m_fadeTime, 1));
                }
                break;
            case SE_Config.EFadeType.fadeInOut:
                {
                    _c.a = 1;
                    ac.addAction(new AcFadeTo(action.m_fadeTime / 2, 0));
                    ac.addAction(new AcFadeTo(action.m_fadeTime / 2, 1));
                }
                break;
            case SE_Config.EFadeType.fadeOutIn:
                {
                    _c.a = 0;
                    ac.addAction(new AcFadeTo(action.m_fadeTime / 2, 1));
                    ac.addAction(new AcFadeTo(action.m_fadeTime / 2, 0));
                }
                break;
        }
        ac.addAction(new AcCallFuncOAction(delegate (GameObject _obj)
        {
            if (m_Action != null)
            {
                SE_actionFadeInOut _action = m_Action as SE_actionFadeInOut;
                if (_action.m_fadeType == SE_Config.EFadeType.fadeIn
                    || _action.m_fadeType == SE_Config.EFadeType.fadeOutIn)
                {
                    m_FadeImage.gameObject.SetActive(false);
                }
            }
            _nextAction();
        }));
        m_FadeImage.gameObject.SetActive(true);
        m_FadeImage.setAlpha(_c.a);
        m_FadeImage.removeAllAction();
        m_FadeImage.runAction(ac);
    }

    /// <summary>
    /// Waits for _onButtonClicked, with the touch panel off.
    /// </summary>
    void _processAction(SE_actionSingleSelect action)
    {
        AddSingleSelect(action);
        m_touchPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// The finish listener is added before loading so the event can advance play. Game parameters
    /// go to GameManager before the prefab is instantiated. The prefab is stretched to fill the
    /// back container with anchors 0 to 1 and zero size delta, and play waits for
    /// EV_SinglePrefabFinish.
    /// </summary>
    void _processAction(SE_actionLoadPrefab action)
    {
        EventDispatcher.AddListener(EventName.EV_SinglePrefabFinish, EV_SinglePrefabFinish);
        GameObject loadPfb =  ResourceManager.Instance.LoadGamePrefab(action.m_pfbName.Replace(".prefab",string.Empty));
        if (loadPfb == null)
        {
            Debug.LogError("load prefab failed:" + action.m_pfbName);
            // A prefab that fails to load is skipped, and so is its finish listener.
            EventDispatcher.RemoveListener(EventName.EV_SinglePrefabFinish, EV_SinglePrefabFinish);
            _nextAction();
            return;
        }
        GameManager.Instance.GamePfbPrames = action.m_params;
        GameObject obj = GameObject.Instantiate(loadPfb);
        obj.SetActive(true);
        obj.AddComponent<BasePrefab>();
        RectTransform rt = obj.GetComponent<RectTransform>();
        rt.SetParent(m_backContainer);
        rt.localScale = Vector2.one;
        rt.anchoredPosition = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.anchorMin = Vector2.zero;
        rt.sizeDelta = Vector2.zero;
        m_touchPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Title actions finish at once.
    /// </summary>
    void _processAction(SE_actionTitle action)
    {
        ShowTitle(action);
        _nextAction();
    }

    void _processAction(SE_actionChangeTitle action)
    {
        ChangeTitle(action);
        _nextAction();
    }

    void _processAction(SE_actionHideTitle action)
    {
        HideTitle();
        _nextAction();
    }

    /// <summary>
    /// Loads the target story by its uuid text and skips the action on failure. Otherwise
    /// StopReview ends this story and starts the target, keeping this one underneath when
    /// finishReturn is set.
    /// </summary>
    void _processAction(SE_actionJumpStory action)
    {
        StoryData data = StoryData.loadStory(action.targetUUID.ToString());
        if (data == null)
        {
            Debug.LogError("====>SE_actionJumpStory failed,story load failed:" + action.targetUUID);
            _nextAction();
            return;
        }
        StopReview(true, data, action.finishReturn);
    }
}
