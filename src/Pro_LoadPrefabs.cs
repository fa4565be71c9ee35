/*
 * Edits a load-prefab action. It lists every .prefab file under the game's Resources prefabs
 * folder in a dropdown and shows the chosen prefab's description from its GamePfbDesc component.
 * On save it writes the chosen file name and the free-text parameters back into the action.
 * SetData must run before OnSave, because SetData fills the name list that the dropdown index
 * points into.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class Pro_LoadPrefabs : Pro_BaseAction
{

    public Dropdown m_target;
    public InputField m_params;
    public Text m_note;

    SE_actionLoadPrefab m_data;
    private List<string> m_pfbs = new List<string>();

    public override void SetData(SE_BaseAction actionData)
    {
        base.SetData(actionData);
        m_data = actionData as SE_actionLoadPrefab;
        string gamepath = Path.Combine(Application.dataPath, "Resources/Game/prefabs");
        m_pfbs.Clear();
        // Index 0 is a placeholder, so real file names start at index 1 and a dropdown value of 0
        // means no prefab.
        m_pfbs.Add("请选择预制体");
        UGFileUtil.getAllFiles(gamepath, false, "*.prefab", m_pfbs);
        m_target.ClearOptions();
        m_target.value = 0;
        m_note.text = string.Empty;
        m_target.AddOptions(m_pfbs);
        if (m_data.m_pfbName.Length > 0)
        {
            // The loop starts at 1 to skip the placeholder. A stored name that is no longer on
            // disk leaves the selection at 0.
            for (int i = 1; i < m_pfbs.Count; i++)
            {
                if (m_pfbs[i].Equals(m_data.m_pfbName))
                {
                    m_target.value = i;
                    OnValueChanged();
                    break;
                }
            }
        }
        m_params.text = m_data.m_params;
    }

    public void OnSave()
    {
        if (m_target.value == 0)
        {
            m_data.m_pfbName = string.Empty;
        }
        else
        {
            m_data.m_pfbName = m_pfbs[m_target.value];
        }
        m_data.m_params = m_params.text;
        SaveFinished();
    }

    public void OnValueChanged()
    {
        m_note.text = string.Empty;
        if(m_target.value>0)
        {
            // Resources.Load wants a path inside Resources without the extension, so a listed
            // "x.prefab" is loaded as "Game/prefabs/x".
            GameObject obj = Resources.Load("Game/prefabs/" + m_pfbs[m_target.value].Replace(".prefab",string.Empty)) as GameObject;
            if(null!=obj)
            {
                GamePfbDesc desc = obj.GetComponent<GamePfbDesc>();
                if(null!=desc)
                {
                    m_note.text = desc.desc;
                }
            }
        }
    }
}
