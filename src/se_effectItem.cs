/*
 * A row for one storyBaseEffect that shows its type name and repeat count. The row does not change
 * the list itself: click, delete, up and down go out through the Action fields the owner assigns,
 * and delete is sent only after the user confirms. The repeat count reaches the data only when the
 * loop button is pressed. OnShouCangClicked asks for a note before passing the effect to
 * StoryEditor.AddEffectShouCang.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class se_effectItem : MonoBehaviour
{
    public GameObject lightImage;
    public Text effectType;
    public InputField loop;

    public storyBaseEffect m_data;

    RectTransform _rt;
    public RectTransform RT
    {
        get
        {
            // The RectTransform is looked up once and then cached.
            if (_rt == null)
            {
                _rt = gameObject.GetComponent<RectTransform>();
            }
            return _rt;
        }
    }

    public Action<se_effectItem> clickFunc;
    public Action<se_effectItem> deleteFunc;
    public Action<se_effectItem> upFunc;
    public Action<se_effectItem> downFunc;
    void Awake()
    {
        setLight(false);
    }
    public void SetData(storyBaseEffect data)
    {
        m_data = data;
        effectType.text = storyBaseEffect.EffectTypeName(m_data.m_type);
        loop.text = m_data.m_repeat.ToString();
    }

    public void OnDeleteClicked()
    {
        StoryEditor.Instance.ShowMessage("确认删除当前效果?", delegate (bool b) 
        {
            if(b && deleteFunc != null)
            {
                deleteFunc(this);
            }
        }, true);

    }

    public void OnUseLoopClicked()
    {
        if(string.IsNullOrEmpty(loop.text))
        {
            // An empty field shows a pop-up message and leaves m_repeat unchanged.
            StoryEditor.Instance.ShowPopMsg("填写正确的执行次数");
            return;
        }

        m_data.m_repeat = int.Parse(loop.text);
    }

    public void setLight(bool b)
    {
        lightImage.SetActive(b);
    }

    public void OnClicked()
    {
        if(clickFunc != null)
        {
            clickFunc(this);
        }
    }

    public void OnDownClick()
    {
        if(downFunc != null)
        {
            downFunc(this);
        }
    }

    public void OnUpClick()
    {
        if(upFunc != null)
        {
            upFunc(this);
        }
    }

    public void OnShouCangClicked()
    {
        StoryEditor.Instance.GetInput("为效果添加备注" , delegate(string str)
        {
            // An empty note cancels; otherwise the note is stored in m_desc before the effect is
            // passed on.
            if(!string.IsNullOrEmpty(str))
            {
                m_data.m_desc = str;
                StoryEditor.Instance.AddEffectShouCang(m_data);
            }
        });
    }
}
