/*
 * Edits a storyLayerEffect's move type through a dropdown listing every AcChangeLayer.EMoveType
 * name below Count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class se_layerEffectPanel : se_baseEffectPanel
{
    public Dropdown m_drop;

    storyLayerEffect m_data;
    public override void SetData(storyBaseEffect data)
    {
        base.SetData(data);
        m_data = data as storyLayerEffect;

        m_drop.ClearOptions();
        List<string> datas = new List<string>();
        // Option i is the name of enum value i, so SetData and OnSave can use the dropdown index
        // and the enum value interchangeably.
        for (int i = 0; i < (int)AcChangeLayer.EMoveType.Count; i++)
        {
            datas.Add(((AcChangeLayer.EMoveType)i).ToString());
        }
        m_drop.AddOptions(datas);
        m_drop.value = (int)m_data.m_moveType;
    }

    public void OnSave()
    {
        m_data.m_moveType = (AcChangeLayer.EMoveType)m_drop.value;
    }
}
