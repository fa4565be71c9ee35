/*
 * Data model for story editor items: child nodes, timed effects, relations, and image, text,
 * selection and player descriptions. Each is serialized with a writeBytes/readBytes pair over
 * BitRecover whose field order must match exactly. A list of mixed subclasses is stored as a
 * count, then, for each element, an int type tag followed by the element's fields. Readers pass
 * that tag to a static create or Create factory to build the subclass before calling its
 * readBytes. Readers skip or switch fields by StoryData.s_currentVersion, so older files keep the
 * defaults for fields added later. Effects also become runtime Ac actions through createUIEffect.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Common placement data for a child node; in all three subclasses these base fields come last in
/// the record, after the subclass's own fields.
/// </summary>
public class base_child_data
{
    public System.Int32 uuid;       // 每个对象有个唯一的ID
    public enum E_Type
    {
        image,
        text,
        com,
        count,
    }

    public E_Type m_type;

    public FVector2 pos = FVector2.zero;
    public FVector2 size = new FVector2(100, 100);
    public FVector2 scale = FVector2.one;
    public FVector3 rotate = FVector3.zero;

    /// <summary>
    /// Editor labels; any other value, including count, gives an empty string.
    /// </summary>
    public static string GetName(E_Type t)
    {
        if (t == E_Type.image)
            return "图片物件";
        else
            if (t == E_Type.text)
            return "文本物件";
        else
            if (t == E_Type.com)
            return "容器物件";
        else
            return System.String.Empty;
    }
    /// <summary>
    /// Maps a type tag to a new subclass; count or any unknown value gives null.
    /// </summary>
    public static base_child_data Create(E_Type t)
    {
        if (t == E_Type.image)
            return new image_child_data();
        else
            if (t == E_Type.text)
            return new text_child_data();
        else
            if (t == E_Type.com)
            return new com_child_data();
        else
            return null;
    }
    /// <summary>
    /// Order is uuid, pos, size, scale, rotate; readBytes reads the same five in the same order.
    /// </summary>
    public virtual void writeBytes(BitRecover br)
    {
        br.addBytes(uuid);
        br.addBytes(pos);
        br.addBytes(size);
        br.addBytes(scale); 
        br.addBytes(rotate);
    }
    public virtual void readBytes(BitRecover br)
    {
        uuid = br.getInt();
        pos = br.getVector2();
        size = br.getVector2();
        scale = br.getVector2();
        rotate = br.getVector3();
    }

    /// <summary>
    /// Assigns a fresh id from StoryEditor's current story data through ObjectId, which advances
    /// its m_objectUUID.
    /// </summary>
    public virtual void asNewAction()
    {
        uuid = StoryEditor.Instance.EditData.ObjectId();
    }
}
public class com_child_data : base_child_data
{
    /// <summary>
    /// Children of this container; each may itself be a container, so writing, reading and
    /// renumbering recurse.
    /// </summary>
    public List<base_child_data> datas = new List<base_child_data>();
    public com_child_data()
    {
        m_type = E_Type.com;
    }
    public override void writeBytes(BitRecover br)
    {
        // Children come before the container's own placement fields, each behind its E_Type tag.
        br.addBytes(datas.Count);
        for (int i = 0; i < datas.Count; i++)
        {
            br.addBytes((int)datas[i].m_type);
            datas[i].writeBytes(br);
        }
        base.writeBytes(br);
    }
    /// <summary>
    /// Clears the children first, so reading into the same object twice does not duplicate them.
    /// </summary>
    public override void readBytes(BitRecover br)
    {
        datas.Clear();
        int count = br.getInt();
        for (int i = 0; i < count; i++)
        {
            E_Type t = (E_Type)br.getInt();
            // A tag with no class gives null; that child is then left out and no fields are read
            // for it.
            base_child_data temp = Create(t);
            if (temp != null)
            {
                temp.readBytes(br);
                datas.Add(temp);
            }
        }
        base.readBytes(br);
    }

    /// <summary>
    /// Renumbers this container first, then every descendant, depth first.
    /// </summary>
    public override void asNewAction()
    {
        base.asNewAction();
        for (int i = 0; i < datas.Count; i++)
        {
            datas[i].asNewAction();
        }
    }
}
public class image_child_data : base_child_data
{
    public string path = System.String.Empty;
    public image_child_data()
    {
        m_type = E_Type.image;
    }
    public override void writeBytes(BitRecover br)
    {
        br.addBytes(path);
        base.writeBytes(br);
    }
    public override void readBytes(BitRecover br)
    {
        path = br.getString();
        base.readBytes(br);
    }
}
public class text_child_data : base_child_data
{
    public string m_text = System.String.Empty;
    public int m_lanID = -1;
    public int fontSize = 30;
    public IColor fontColor = IColor.black;
    public int m_fontAl;
    public int font;
    public text_child_data()
    {
        m_type = E_Type.text;
    }
    /// <summary>
    /// Writes text, size, color, font, alignment. Color comes before font here, unlike
    /// SE_ImageTextInfo, so each reader must follow its own writer.
    /// </summary>
    public override void writeBytes(BitRecover br)
    {
		br.addBytes(m_text);
        br.addBytes(fontSize);
        br.addBytes(fontColor);
        br.addBytes(font);
        br.addBytes(m_fontAl);
        base.writeBytes(br);
    }
    public override void readBytes(BitRecover br)
    {
        {
            // From V_language on, an int language id replaces the literal text at this position;
            // files stamped with VERSION 1011 take the string branch.
            if (StoryData.s_currentVersion >= StoryData.V_language)
                m_lanID = br.getInt();
            else
                m_text = br.getString();
        }
        fontSize = br.getInt();
        fontColor = br.getColor();
        font = br.getInt();
        m_fontAl = br.getInt();
        base.readBytes(br);
    }
}

/// <summary>
/// 音效
/// </summary>
public class storyAudioEffect : storyBaseEffect
{
	public string name = System.String.Empty;
    public int loop = 1;

    public storyAudioEffect()
    {
        m_type = EffectType.audio;
    }
    /// <summary>
    /// Loads the clip by name from Game/sounds and passes loop through to AcAudio.
    /// </summary>
    public override AcAction createUIEffect()
    {
        AudioClip _clip = ResourceManager.Instance.LoadResource <AudioClip>("Game/sounds/" + name);
        return new AcAudio(_clip,loop);
    }
    /// <summary>
    /// Base fields (ease, type, repeat) come first, then name and loop.
    /// </summary>
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(name);
        br.addBytes(loop);
    }
    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        name = br.getString();
        loop = br.getInt();
    }
}

/// <summary>
/// Base of all effects: holds ease, type and repeat, converts to a runtime action through
/// createUIEffect and reports its duration through actionTime.
/// </summary>
public class storyBaseEffect
{
    public enum EffectType
    {
        none,
        moveTo,
        rotateTo,
        scaleTo,
        fadeTo,
        colorTo,
        delay,
        queue,
        audio,
        layer,
        count,
    }

    public enum easeType
    {
        line,
        backIn,     // 先反方向,然后正方向
        backOut,    // 到终点,先超过终点一定距离,然后返回
        backInOut,  // 先反方向,然后超过终点一定距离,然后回到终点
    }

    public easeType m_easeType;
    public EffectType m_type;
    public System.String m_desc = System.String.Empty;		//描述性字符
    public System.Int32 m_repeat = 1;

    /// <summary>
    /// Indexed by the integer value of EffectType, with one entry for each value from none to
    /// layer.
    /// </summary>
    private static System.String[] effectTypeName =
    {
        "请选择效果类型",
        "移动到目标位置",
        "旋转到目标角度",
        "缩放到目标系数",
        "半透明到目标系数",
        "颜色变化到某个值",
        "做一个延时等待",
        "顺序执行一系列效果",
        "播放音效",
        "改变层级",
    };

    public static System.String EffectTypeName(EffectType t)
    {
        return effectTypeName[(int)t];
    }

    public System.String Name
    {
        get
        {
            return effectTypeName[(int)m_type];
        }
    }

	public virtual AcAction createUIEffect()
	{
		return null;
	}
    /// <summary>
    /// m_type is written here even though list writers also put it before the effect as a tag, so
    /// the type appears twice in the stream; readBytes reads this second copy.
    /// </summary>
    public virtual void writeBytes(BitRecover br)
    {
        br.addBytes((int)m_easeType);
        br.addBytes((int)m_type);
        br.addBytes(m_repeat);
    }
    public virtual void readBytes(BitRecover br)
    {
        m_easeType = (easeType)br.getInt();
        m_type = (EffectType)br.getInt();
        m_repeat = br.getInt();
    }

	/// <summary>
	/// Base duration: effects without a time, such as audio and layer, count as zero and succeed.
	/// </summary>
	public virtual bool actionTime(out System.Single time)
	{
		time = 0f;
		return true;
	}


    /// <summary>
    /// none, count and unknown values give null.
    /// </summary>
    public static storyBaseEffect create(EffectType t)
    {
        switch (t)
        {
            case EffectType.moveTo:
                return new storyMoveToEffect();
            case EffectType.rotateTo:
                return new storyRotateToEffect();
            case EffectType.scaleTo:
                return new storyScaleToEffect();
            case EffectType.fadeTo:
                return new storyFadeToEffect();
            case EffectType.colorTo:
                return new storyColorToEffect();
            case EffectType.delay:
                return new storyDelayEffect();
            case EffectType.audio:
                return new storyAudioEffect();
            case EffectType.queue:
                return new storyQueueEffect();
            case EffectType.layer:
                return new storyLayerEffect();
        }
        return null;
    }

    /// <summary>
    /// Easing applies only to AcTimeAction instances; for line, or for any other action, the action
    /// is returned unchanged.
    /// </summary>
    public static AcAction AddEaseEffect(AcAction _ac, easeType t)
    {
        if (_ac is AcTimeAction)
        {
            AcTimeAction _timeAc = _ac as AcTimeAction;
            if (t == easeType.backIn)
                return _timeAc.SetEase(new AcEase.EaseInBack());
            else
            if (t == easeType.backOut)
                return _timeAc.SetEase(new AcEase.EaseOutBack());
            else
            if (t == easeType.backInOut)
                return _timeAc.SetEase(new AcEase.EaseInOutBack());
            return _timeAc;
        }
        return _ac;
    }
}

public class storyColorToEffect : storyTimeEffect
{
    public IColor color = IColor.white;
    public storyColorToEffect()
    {
        m_type = EffectType.colorTo;
    }
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(color);
    }
    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        color = br.getColor();
    }
    public override AcAction createUIEffect()
    {
        AcAction _ac = new AcColorTo((float)time, color.color()).setRepeat(m_repeat);
        return AddEaseEffect(_ac, m_easeType);
    }
}

public class storyDelayEffect : storyTimeEffect
{
	public storyDelayEffect()
	{
		m_type = EffectType.delay;
	}
    public override AcAction createUIEffect()
    {
        AcAction _ac = new AcDelayTime((float)time).setRepeat(m_repeat);
        return AddEaseEffect(_ac, m_easeType);
    }
}


public class storyFadeToEffect : storyTimeEffect
{
    /// <summary>
    /// Target alpha, 1 by default; stored as a double and narrowed to float in createUIEffect.
    /// </summary>
    public double a = 1f;
    public storyFadeToEffect()
    {
        m_type = EffectType.fadeTo;
    }
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(a);
    }
    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        a = br.getDouble();
    }
    public override AcAction createUIEffect()
    {
        AcAction _ac = new AcFadeTo((float)time, (float)a).setRepeat(m_repeat);
        return AddEaseEffect(_ac, m_easeType);
    }
}

public class storyLayerEffect : storyBaseEffect
{
    public AcChangeLayer.EMoveType m_moveType = AcChangeLayer.EMoveType.MoveToTop;
    public storyLayerEffect()
    {
        m_type = EffectType.layer;
    }
    /// <summary>
    /// Not a time effect, so createUIEffect applies neither repeat nor easing, even though both
    /// fields are saved.
    /// </summary>
    public override AcAction createUIEffect()
    {
        return new AcChangeLayer(m_moveType);
    }
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes((int)m_moveType);
    }
    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        m_moveType  = (AcChangeLayer.EMoveType)br.getInt();
    }
}


public class storyMoveToEffect : storyTimeEffect
{
    public double x;
    public double y;
    public storyMoveToEffect()
    {
        m_type = EffectType.moveTo;
    }
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(x);
        br.addBytes(y);
    }
    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        x = br.getDouble();
        y = br.getDouble();
    }
    public override AcAction createUIEffect()
    {
        AcAction _ac = new AcMoveTo((float)time, (float)x, (float)y).setRepeat(m_repeat);
        return AddEaseEffect(_ac, m_easeType);
    }
}

public class storyQueueEffect : storyBaseEffect
{
	/// <summary>
	/// Child effects run in list order inside the AcQueue built by createUIEffect.
	/// </summary>
	public List<storyBaseEffect> m_effectList = new List<storyBaseEffect>();
	public storyQueueEffect()
	{
		m_type = EffectType.queue;
	}
    public override AcAction createUIEffect()
    {
        AcQueue _ac = new AcQueue();
        for (int i = 0; i < m_effectList.Count; i++)
        {
            _ac.addAction(m_effectList[i].createUIEffect());
        }
        // Repeat and easing wrap the whole queue, applied after the children are added.
        return AddEaseEffect(_ac.setRepeat(m_repeat), m_easeType);
    }

	/// <summary>
	/// Sums the children's times, then multiplies by m_repeat when it is positive; a repeat of 0
	/// leaves the plain sum. Example: children of 1.5 and 0.5 with m_repeat 2 give 4. The result is
	/// false if a child reports false or m_repeat is negative.
	/// </summary>
	public override bool actionTime(out System.Single t)
	{
		float _time = 0f;
		t = 0; 
		bool _bok = true;
		for(int i=0;i<m_effectList.Count;++i)
		{
			_bok = _bok && m_effectList[i].actionTime(out _time);
			t += _time;
		}
		if(m_repeat>0)
		{
			t *= m_repeat;
		}
		_bok = _bok && m_repeat>=0;	
		return _bok;
	}
	public override void readBytes(BitRecover br)
	{
		base.readBytes(br);
        // Unlike SE_ImageInfo's effect list, each element here has its tag followed by a debug
        // marker, matching writeBytes, so the two list layouts are not interchangeable.
        int count = br.getInt();
        for (int i = 0; i < count; i++)
        {
            storyBaseEffect.EffectType t = (storyBaseEffect.EffectType)br.getInt();
            StoryData.CheckDebugFlag(br, "storyQueueEffect start read:" + i + "  type=" + t.ToString());
            storyBaseEffect effect = storyBaseEffect.create(t);
            effect.readBytes(br);
            m_effectList.Add(effect);
        }
	}
	public override void writeBytes(BitRecover br)
	{
        base.writeBytes(br);
        br.addBytes(m_effectList.Count);
        for (int i = 0; i < m_effectList.Count; i++)
        {
            br.addBytes((int)m_effectList[i].m_type);
            StoryData.WriteDebugFlag(br);
            m_effectList[i].writeBytes(br);
        }
	}
	
}

public class storyRotateToEffect : storyTimeEffect
{
    public double x;
    public double y;
    public double z;
    public storyRotateToEffect()
    {
        m_type = EffectType.rotateTo;
    }
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(x);
        br.addBytes(y);
        br.addBytes(z);
    }
    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        x = br.getDouble();
        y = br.getDouble();
        z = br.getDouble();
    }
    public override AcAction createUIEffect()
    {
        AcAction _ac = new AcRotateTo((float)time, (float)x, (float)y, (float)z).setRepeat(m_repeat);
        return AddEaseEffect(_ac, m_easeType);
    }
}

public class storyScaleToEffect : storyTimeEffect
{
    public double x;
    public double y;
    public double z;
    public storyScaleToEffect()
    {
        m_type = EffectType.scaleTo;
    }
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(x);
        br.addBytes(y);
        br.addBytes(z);
    }
    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        x = br.getDouble();
        y = br.getDouble();
        z = br.getDouble();
    }
    public override AcAction createUIEffect()
    {
        AcAction _ac = new AcScaleTo((float)time, (float)x, (float)y, (float)z).setRepeat(m_repeat);
        return AddEaseEffect(_ac, m_easeType);
    }
}

/// <summary>
/// Adds a duration, saved after the base fields, for effects that play over time.
/// </summary>
public class storyTimeEffect : storyBaseEffect
{
    public double time;
    public storyTimeEffect()
    {
        // Subclass constructors run after this one and replace none with their own type.
        m_type = EffectType.none;
        time = 0f;
    }
	/// <summary>
	/// Duration is m_repeat times time; for a time of 0.5 and m_repeat of 3 this gives 1.5. A
	/// negative m_repeat returns false, with t left at zero.
	/// </summary>
	public override bool actionTime(out System.Single t)
	{
		bool isOk = base.actionTime(out t);
		if(m_repeat<0)
		{
			return false;
		}
		t += m_repeat * (float)time;
		
		return isOk;
	}
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(time);
    }
    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        time = br.getDouble();
    }

    /// <summary>
    /// Returns null; only subclasses produce a runtime action.
    /// </summary>
    public override AcAction createUIEffect()
    {
        return null;
    }
}

/// <summary>
/// A finish type paired with an integer time, written as two ints.
/// </summary>
public class SE_FinishTime
{
    public SE_Config.FinishType m_type;
    public int m_time;
    public virtual void writeBytes(BitRecover br)
    {
        br.addBytes((int)m_type);
        br.addBytes(m_time);
    }
    public virtual void readBytes(BitRecover br)
    {
        m_type = (SE_Config.FinishType)br.getInt();
        m_time = br.getInt();
    }
}

/// <summary>
/// Describes a placed image item: placement, state, info text, effects, relations, and a combined
/// action that is serialized last.
/// </summary>
public class SE_ImageInfo
{
	public System.Int32 uuid;       // 每个对象有个唯一的ID
    public System.String m_path = System.String.Empty;
    public System.String m_desc = System.String.Empty;
    public FVector2 m_pos = FVector2.zero;
    public FVector2 m_size = new FVector2(100,100);
    public FVector2 m_scale = FVector2.one;
    public FVector3 m_rotate = FVector3.zero;
    public bool m_9Sprite = false;

    public SE_Config.itemState   m_itemState;
    public System.String m_info = System.String.Empty;
    public int m_infoLangID = -1;

    public List<SE_relationBase> m_relations = new List<SE_relationBase>();
    public List<storyBaseEffect> m_effects = new List<storyBaseEffect>(); 

    public SE_actionCombin m_action = new SE_actionCombin();

    public SE_ImageInfo()
    {

    }
    /// <summary>
    /// True for the enable, info and refuse states, but false whenever an obstacle distance
    /// relation exists.
    /// </summary>
    public bool colliderEnable()
    {
        return (m_itemState == SE_Config.itemState.state_enable 
            || m_itemState == SE_Config.itemState.state_info || m_itemState == SE_Config.itemState.state_refuse)
            && !haveObstacleRelation();
    }
    /// <summary>
    /// Null entries are skipped; only distance relations with m_bObstacle set count.
    /// </summary>
    public bool haveObstacleRelation()
    {
        for (int i = 0; i < m_relations.Count; i++)
        {
            if (m_relations[i] != null && m_relations[i].relationType == SE_Config.RelationType.relation_distance)
            {
                if ((m_relations[i] as SE_relationDistance).m_bObstacle)
                    return true;
            }
        }
        return false;
    }
    public override System.String ToString()
    {
        System.String temp = "name=" + m_path;
        temp += ";desc=" + m_desc;
        temp += ";pos=" + m_pos;
        temp += ";size=" + m_size;
        temp += ";scale=" + m_scale;
        return temp;
    }

	public virtual void asNewAction()
	{
		uuid = StoryEditor.Instance.EditData.ObjectId();
	}

    /// <summary>
    /// Always writes m_info and m_9Sprite; readBytes reads them only for files from version 1007
    /// and 1004 on, respectively. Effects and relations are each stored as a count followed by
    /// tagged elements, with no debug markers.
    /// </summary>
    public virtual void writeBytes(BitRecover br)
    {
		br.addBytes(uuid);
        br.addBytes(m_path);
        br.addBytes(m_desc);
        br.addBytes(m_pos);
        br.addBytes(m_size);
        br.addBytes(m_scale);
        br.addBytes(m_rotate);
        br.addBytes((int)m_itemState);
        br.addBytes(m_info);

        br.addBytes(m_9Sprite);

        br.addBytes(m_effects.Count);
        for (int i = 0; i < m_effects.Count; i++)
        {
            br.addBytes((int)m_effects[i].m_type);
            m_effects[i].writeBytes(br);
        }

        br.addBytes(m_relations.Count);
        for (int i = 0; i < m_relations.Count; i++)
        {
            br.addBytes((int)(m_relations[i].relationType));
            m_relations[i].writeBytes(br);
        }

        m_action.writeBytes(br);
    }
    public virtual void readBytes(BitRecover br)
    {
		uuid = br.getInt();
        m_path = br.getString();
        m_desc = br.getString();
        m_pos = br.getVector2();
        m_size = br.getVector2();
        m_scale = br.getVector2();
        m_rotate = br.getVector3();
        m_itemState = (SE_Config.itemState)br.getInt();
        // Files before 1007 have no info field; from V_language on, the field is an int language
        // id instead of text.
        if (StoryData.s_currentVersion >= 1007)
        {
            if (StoryData.s_currentVersion >= StoryData.V_language)
                m_infoLangID = br.getInt();
            else
                m_info = br.getString();
        }
        if (StoryData.s_currentVersion >= 1004)
            m_9Sprite = br.getBoolean();

        int count = br.getInt();
        for (int i = 0; i < count; i++)
        {
            storyBaseEffect.EffectType t = (storyBaseEffect.EffectType)br.getInt();
            storyBaseEffect effect = storyBaseEffect.create(t);
            effect.readBytes(br);
            m_effects.Add(effect);
        }
        count = br.getInt();

        m_relations.Clear();
        for (int i = 0; i < count; i++)
        {
            SE_Config.RelationType t = (SE_Config.RelationType)br.getInt();

            // The relation's own readBytes reads its type again, because
            // SE_relationBase.writeBytes repeats the tag.
            SE_relationBase relation =  SE_relationBase.create(t);
            relation.readBytes(br);
            m_relations.Add(relation);
        }

        // The nested combined action comes last, after both lists.
        m_action.readBytes(br);
    }
}

public class SE_ImageTextInfo : SE_ImageInfo
{
    public System.String m_text = System.String.Empty;
    public int m_lanID = -1;
    public int m_fontSize = 30;
    public IColor m_fontColor = IColor.white;
    public int m_fontAl;
    public int m_font;

    public SE_ImageTextInfo()
    {

    }

    public override System.String ToString()
    {
        return base.ToString();
    }

	public override void asNewAction()
	{
		base.asNewAction();
	}

    /// <summary>
    /// Text fields follow all SE_ImageInfo fields, with font before color.
    /// </summary>
    public override void writeBytes(BitRecover br)
    {
		base.writeBytes(br);

		br.addBytes(m_text);
        br.addBytes(m_fontSize);
        br.addBytes(m_font);
        br.addBytes(m_fontColor);
        br.addBytes(m_fontAl);
    }
    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        {
            // Same version switch as text_child_data: an int language id from V_language on,
            // otherwise the literal text.
            if (StoryData.s_currentVersion >= StoryData.V_language)
                m_lanID = br.getInt();
            else
                m_text = br.getString();
        }
        m_fontSize = br.getInt();
        m_font = br.getInt();
        m_fontColor = br.getColor();

        m_fontAl = br.getInt();
    }
}

/// <summary>
/// Describes the player sprite and the rectangle it may move in, from m_areaLT to m_areaRB.
/// </summary>
public class SE_PlayerInfo
{
    public System.String m_path = "player";
    public FVector2 m_pos = FVector2.zero;
    public FVector2 m_size = new FVector2(100, 100);
    public FVector2 m_scale = FVector2.one;
    public FVector3 m_rotate = FVector3.zero;

    public System.Boolean m_areaMove = false;
    public FVector2 m_areaLT = new FVector2(-500,500);
    public FVector2 m_areaRB = new FVector2(500,-500);
    public bool m_showArea = true;
    public float m_moveSpeed = 5f;

    public SE_PlayerInfo()
    {

    }
    public virtual void writeBytes(BitRecover br)
    {
        br.addBytes(m_path);
        br.addBytes(m_pos);
        br.addBytes(m_size);
        br.addBytes(m_scale);
        br.addBytes(m_rotate);
        br.addBytes(m_areaLT);
        br.addBytes(m_areaRB);
        br.addBytes(m_areaMove);
        br.addBytes(m_showArea);
        br.addBytes(m_moveSpeed);
    }
    public virtual void readBytes(BitRecover br)
    {
        m_path = br.getString();
        m_pos = br.getVector2();
        m_size = br.getVector2();
        m_scale = br.getVector2();
        m_rotate = br.getVector3();
        m_areaLT = br.getVector2();
        m_areaRB = br.getVector2();

        // Fields added later are read only for files at or above the version that introduced them
        // (1002, 1006, 1008); older files keep the field defaults, while the writer always emits
        // all three.
        if (StoryData.s_currentVersion >= 1002)
            m_areaMove = br.getBoolean();
        if (StoryData.s_currentVersion >= 1006)
            m_showArea = br.getBoolean();
        if (StoryData.s_currentVersion >= 1008)
            m_moveSpeed = br.getFloat();
    }
}

/// <summary>
/// Saved as max distance, max alpha, min distance, min alpha, in that order, after the base type
/// field.
/// </summary>
public class SE_relationAlpha : SE_relationBase
{
    public int m_maxDis = 600;
    public float m_maxAlpha ;
    public int m_minDis ;           // 小于等于mixDis的情况下 透明度为minAlpha
    public float m_minAlpha = 1f;
    public SE_relationAlpha()
    {
        relationType = SE_Config.RelationType.relation_alpha;
    }
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(m_maxDis);
        br.addBytes(m_maxAlpha);
        br.addBytes(m_minDis);
        br.addBytes(m_minAlpha);
    }
    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        m_maxDis = br.getInt();
        m_maxAlpha = br.getFloat();
        m_minDis = br.getInt();
        m_minAlpha = br.getFloat();
    }
}
public class SE_relationBase
{
    public SE_Config.RelationType relationType;
    
    /// <summary>
    /// Alpha and distance are the only types built; any other value gives null.
    /// </summary>
    public static SE_relationBase create(SE_Config.RelationType t)
    {
        switch (t)
        {
            case SE_Config.RelationType.relation_alpha:
                return new SE_relationAlpha();
            case SE_Config.RelationType.relation_distance:
                return new SE_relationDistance();
        }
        return null;
    }
    /// <summary>
    /// Writes the type again after the list writer's tag, so every relation record starts with it.
    /// </summary>
    public virtual void writeBytes(BitRecover br)
    {
        br.addBytes((int)(relationType));
    }
    public virtual void readBytes(BitRecover br)
    {
        relationType = (SE_Config.RelationType)br.getInt();
    }
}
public class SE_relationDistance : SE_relationBase
{
    public int m_minDis;
    public bool m_bObstacle = false;
    public SE_relationDistance()
    {
        relationType = SE_Config.RelationType.relation_distance;
    }
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(m_minDis);
        br.addBytes(m_bObstacle);
    }
    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        m_minDis = br.getInt();
        // Files before 1003 have no obstacle flag, which then stays false.
        if (StoryData.s_currentVersion >= 1003)
            m_bObstacle = br.getBoolean();
    }
}

/// <summary>
/// Adds an int flag after all SE_ImageTextInfo fields.
/// </summary>
public class SE_selectionInfo : SE_ImageTextInfo
{
    public int m_flag;
    public SE_selectionInfo()
    {
    }
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(m_flag);
    }
    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        m_flag = br.getInt();
    }
}

/// <summary>
/// Integer 2D point written as two ints.
/// </summary>
public class IVector
{
    public int x;
    public int y;
    public IVector()
    {
        x = 0;
        y = 0;
    }
    public IVector(int _x,int _y)
    {
        x = _x;
        y = _y;
    }
    /// <summary>
    /// The int cast drops the fraction toward zero: (2.7, -1.5) becomes (2, -1).
    /// </summary>
    public IVector(UnityEngine.Vector2 pos)
    {
        x = (int)pos.x;
        y = (int)pos.y;
    }
    public UnityEngine.Vector2 ToVector()
    {
        return new UnityEngine.Vector2(x, y);
    }
    /// <summary>
    /// Returns a new instance on each call, so changing one does not alter later results.
    /// </summary>
    public static IVector zero()
    {
        return new IVector(0,0);
    }
    public static IVector one()
    {
        return new IVector(1,1);
    }

    public void writeBytes(BitRecover br)
    {
        br.addBytes(x);
        br.addBytes(y);
    }
    public void readBytes(BitRecover br)
    {
        x = br.getInt();
        y = br.getInt();
    }
}
