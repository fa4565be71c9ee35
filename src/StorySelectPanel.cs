/*
 * Lists the .bytes story files under Assets/Resources/Game/data and lets the user pick, create,
 * rename, re-describe or open a story. Fresh rebuilds the rows and selects one by name through
 * OnItemSelected. OnItemSelected loads that story's StoryData and records its name and description
 * in m_oldId and m_oldDesc. Add and Save write bytes through BitRecover, then call Fresh with the
 * name, so the rows and the selection are rebuilt from disk. Edit hands the loaded data to
 * StoryEditor and hides the panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.IO;

public class StorySelectPanel : MonoBehaviour {
    public RectTransform m_list;
    public ScrollRect m_scroll;
	public GameObject pfb_storyItem;
	public InputField m_nameInput;
    public InputField m_descInput;
    public GameObject btn_add;
    public GameObject btn_edit;
    public GameObject btn_view;
    public GameObject btn_save;

    StoryData m_data;

    StoryItem m_currentItem;

    /// <summary>
    /// Keyed by the story name without .bytes; Fresh clears and refills it, and OnSelectClicked
    /// uses it to find a row.
    /// </summary>
    private Dictionary<string, StoryItem> m_items = new Dictionary<string, StoryItem>();

    /// <summary>
    /// The name and description as they were loaded; these are set only when a load succeeds, and
    /// OnSaveClicked compares the inputs against them.
    /// </summary>
    private string m_oldId;
    private string m_oldDesc;

    void Awake() {
        m_langBtn.SetActive(false);
    }

    /// <summary>
    /// The list is rebuilt each time the panel is shown; with no name given, nothing ends up
    /// selected.
    /// </summary>
    void OnEnable() {
        Fresh();
    }

	/// <summary>
	/// t names the story to select after the rebuild; if t is empty or has no matching file,
	/// OnItemSelected(null) clears the selection and the inputs.
	/// </summary>
	public void Fresh(string t = "") {

        m_items.Clear();
		var count = m_list.childCount;
		for (int i = count - 1; i >= 0; i--) {
			Transform child = m_list.GetChild(i);
			if (child != null) {
				UnityEngine.Object.DestroyObject(child.gameObject);
			}
		}


		var filelist = new List<string>();
        var datapath = Path.Combine(Application.dataPath, "Resources/Game/data/");
        UGFileUtil.getAllFiles(datapath, false, "*.bytes", filelist);

        StoryItem selected = null;
        for (int i = 0; i < filelist.Count; i++)
		{
			GameObject itemobj = (GameObject)UnityEngine.Object.Instantiate(pfb_storyItem);
			itemobj.SetActive(true);
			StoryItem item = itemobj.GetComponent<StoryItem>();
			item.RT.SetParent(m_list);
			item.RT.localScale = Vector2.one;
            // The row name is the file name with .bytes removed, so intro.bytes becomes intro;
            // StoryData.loadStory later uses this same name.
            var _name = filelist[i].Replace(".bytes", string.Empty);
            item.SetData(_name);
            item.m_parent = this;

            if (!string.IsNullOrEmpty(t) && _name.Equals(t)) {
                selected = item;
            }
            m_items[_name] = item;
        }

        OnItemSelected(selected);
    }

    /// <summary>
    /// Converts one story per frame, since each pass yields; a story that fails to load is logged
    /// and skipped.
    /// </summary>
    IEnumerator resaveToJson(List<string> storylist) {
        for (int i = 0; i < storylist.Count; i++) {
            var _name = storylist[i].Replace(".bytes", string.Empty);
            var data = StoryData.loadStory(_name);
            if (data != null) {
                Debug.Log("resaveToJson:" + _name +" success" );
                data.SaveJson(_name);

            } else {
                Debug.LogError("resaveToJson:" + _name + " failed" );
            }
            yield return null;
		}

        Debug.Log("resaveToJson finish");
        yield return null;
    }

    /// <summary>
    /// Uses the same file list as Fresh; the coroutine runs on this component, so deactivating the
    /// panel stops it.
    /// </summary>
    public void bytesToJson() {
        var filelist = new List<string>();
        var datapath = Path.Combine(Application.dataPath, "Resources/Game/data/");
        UGFileUtil.getAllFiles(datapath, false, "*.bytes", filelist);

        StartCoroutine( resaveToJson(filelist));
    }

	/// <summary>
	/// Passing null only clears the selection. Edit and Save appear only after a successful load,
	/// and View stays hidden in every case.
	/// </summary>
	public void OnItemSelected(StoryItem item)
	{
		if (m_currentItem != null) {
			m_currentItem.SetLight(false);
		}
		m_currentItem = item;
		m_nameInput.text = string.Empty;
		m_descInput.text = string.Empty;
		btn_edit.SetActive(false);
        btn_view.SetActive(false);
        btn_save.SetActive(false);

        m_data = null;

        if (m_currentItem != null) {
			m_currentItem.SetLight(true);
			m_nameInput.text = m_currentItem.m_name.text;

            m_data = StoryData.loadStory(m_currentItem.m_name.text);
            if (m_data == null) {
                StoryEditor.Instance.ShowMessage("加载剧情失败:" + m_currentItem.m_name.text);
            } else {
                m_descInput.text = m_data.m_desc;

                btn_edit.SetActive(true);
                btn_save.SetActive(true);

                m_oldId = m_nameInput.text;
                m_oldDesc = m_descInput.text;
            }
        }

    }

    /// <summary>
    /// Both fields must be filled and no file may already have the name; the new story holds only
    /// its description, and Fresh then selects it.
    /// </summary>
    public void OnAddClicked() {
		if (string.IsNullOrEmpty(m_nameInput.text) || string.IsNullOrEmpty(m_descInput.text))
        {
            StoryEditor.Instance.ShowMessage("输入名字和描述信息");
            return;
		}

        //如果这个名字的剧情已经存在
		var path = Path.Combine(Application.dataPath, "Resources/Game/data/" + m_nameInput.text + ".bytes");
        if (UGFileUtil.exit(path))
        {
            StoryEditor.Instance.ShowMessage("剧情：" + m_nameInput.text + "已经存在!");
            return;
		}
		
        var _story = new StoryData();
        _story.m_desc = m_descInput.text;
        BitRecover br = new BitRecover();
        _story.writeBytes(br);
        byte[] b = br.EndBytes();
        UGFileUtil.writeBytes (path, b);
        Fresh(m_nameInput.text);
    }

	/// <summary>
	/// Passes the name as it was loaded, not any edited text in the name input.
	/// </summary>
	public void OnEditClicked() {
        if (m_currentItem != null && m_data != null) {
			StoryEditor.Instance.StartEditStory(m_oldId, m_data);
            gameObject.SetActive(false);
        }
    }

    public void OnSelectClicked() {
        if (string.IsNullOrEmpty(m_nameInput.text)) {
            return;
        }

        if (!m_items.ContainsKey(m_nameInput.text)) {
            return;
        }

        m_scroll.StopMovement();
        // Scrolls the list so the row sits near the top; for a row at y = -1000, the list y
        // becomes (-1000 + 400) * -1 = 600.
        m_list.anchoredPosition = new Vector2(m_list.anchoredPosition.x, (m_items[m_nameInput.text].RT.anchoredPosition.y + 400.0f) * -1.0f);

        OnItemSelected(m_items[m_nameInput.text]);
    }

    /// <summary>
    /// Needs a loaded story and both fields filled; it may rename the file, change the description,
    /// or both.
    /// </summary>
    public void OnSaveClicked() {
        if (m_data == null) {
            return;
        }
		if (string.IsNullOrEmpty(m_nameInput.text) || string.IsNullOrEmpty(m_descInput.text))
        {
            StoryEditor.Instance.ShowMessage("输入名字和描述信息");
            return;
		}

		var path = Path.Combine(Application.dataPath, "Resources/Game/data/" + m_nameInput.text + ".bytes");

        // A rename onto the name of another story is refused, as adding it is.
        if (m_oldId.Equals(m_nameInput.text) == false && UGFileUtil.exit(path))
        {
            StoryEditor.Instance.ShowMessage("剧情：" + m_nameInput.text + "已经存在!");
            return;
        }

		// Writes nothing when neither the name nor the description changed; otherwise it deletes
		// the old file first, so a rename leaves a single file.
		if (m_oldId.Equals(m_nameInput.text) == false || m_oldDesc.Equals(m_descInput.text) == false)
        {
            path = Path.Combine(Application.dataPath, "Resources/Game/data/" + m_oldId + ".bytes");
            if (UGFileUtil.exit(path))
            {
                UGFileUtil.deleteFile(path);
			}

            path = Path.Combine(Application.dataPath, "Resources/Game/data/" + m_nameInput.text + ".bytes");

            m_data.m_desc = m_descInput.text;
            BitRecover br = new BitRecover();
            m_data.writeBytes(br);
            byte[] b = br.EndBytes();
            UGFileUtil.writeBytes (path, b);

            // Reselects the story by its current name, which reloads it and resets m_oldId and
            // m_oldDesc.
            Fresh(m_nameInput.text);
        }
	}

    public void OnViewClicked() {

    }

    public GameObject m_langBtn;
    public Text m_langText;
    /// <summary>
    /// Moves to the next editor language and shows its name on the button label.
    /// </summary>
    public void OnLangClicked() {
        CxLanguage.CxLanguage_Editor.Instance.UseNextLanguage();
        m_langText.text = CxLanguage.CxLanguage_Editor.Instance.LangName;
    }


}
