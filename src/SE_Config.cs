/*
 * Holds the editor's enums, their display labels, the help text for each action and the data
 * folder paths. All label lists are read by position, so each one must keep the order of its enum:
 * _ActionName and _ActionDesc follow ActionType, RelationNames follows RelationType,
 * ItemStateNames follows itemState and FadeNames follows EFadeType. The _InAssets paths are
 * relative to the Assets folder. The _InResource paths name the same folders as seen from inside
 * Resources.
 */
using UnityEngine;
using System.Collections.Generic;

//该类存储所有的文字，方便以后修改文本或者文本的国际化/本地化等
public class SE_Config {
    public enum RelationType {
        relation_none,
        relation_alpha,
        relation_distance,
    };


    public enum e_model
    {
        edit,
        review,
    };

    public enum itemState {
		state_enable,
		state_disable,
		state_refuse,
		state_info,//点击显示一个信息（好像跟空白没有区别）
		state_miwu,//不挡视线
		state_gangshao,//不可进入，且进入视野窄了
		state_pingbi,//没有对象，但是会挡着路
	};
    
	/// <summary>
	/// Each value's integer is its index into _ActionName and _ActionDesc, so a new action needs
	/// its label and description inserted at the same position.
	/// </summary>
	public enum ActionType {
		none,
        combin_actions,
		play_voice,
		stop_voice,
		play_delay,
		show_text,
		show_image,
		show_ddText,
		object_ani,
		object_del,
		jump_action,
		connect_text,
		single_answer,
        mutiple_answer,
		shake_screen,
		fade_inout,
		single_select,
        load_prefab,//加载制作好的prefab
        create_title,
        change_title,
        hide_title,
        jump_story,//转向其他剧情
		/// <summary>
		/// count equals the number of values before it, 22, which is the length of _ActionName and
		/// of _ActionDesc.
		/// </summary>
		count,
	};
	//任务类型名
	private static string[] _ActionName = new string[] {
		"请选择动作",
        "组合动作",
		"播放音效",
		"停止所有音效",
		"执行等待",
		"显示文字",
		"显示图片",
		"模拟打字的文本",
		"对象缓动",
		"删除对象",
		"跳转到某个动作",
		"语句串联",
		"单项触碰触发",
        "多项触碰选择",
		"屏幕震动",
		"屏幕淡入淡出",
        "单项选择",
        "加载预设",
        "创建标题",
        "改变标题文本",
        "隐藏标题",
        "跳转到某个剧情",
	};


    /// <summary>
    /// The enum's integer is the array index; for example, play_voice is 2 and returns the third
    /// label.
    /// </summary>
    public static string ActionName(ActionType t) {
        return _ActionName[(int)t];
    }

    /// <summary>
    /// Returns a new list each call, so callers may change it without touching the shared array;
    /// entry i labels ActionType i.
    /// </summary>
    public static List<string> ActionNames()
    {
        return new List<string>(_ActionName);
    }

    /// <summary>
    /// Three labels, where entry i names RelationType i; the array is built anew on every call.
    /// </summary>
    public static List<string> RelationNames()
    {
        string[] relationName = new string[] {
        "选择关联方式",
        "距离控制透明度",
        "保持距离",
        };
        return new List<string>(relationName);
    }

    /// <summary>
    /// Seven labels, where entry i names itemState i, from state_enable through state_pingbi.
    /// </summary>
    public static List<string> ItemStateNames()
    {
        string[] relationName = new string[] {
            "正常",
            "装饰物",
		    "选中自动屏蔽",
		    "提示",//点击显示一个信息（好像跟空白没有区别）
		    "迷雾",//看不见也不挡视线
		    "岗哨",////不挡视线，进入视野窄了
		    "屏蔽墙",////屏蔽进入，不挡视线
        };
        return new List<string>(relationName);
    }

	public enum FinishType
	{
		none,
		finish,
		failed,
	}

	public enum RemoveType
	{
		remove_select,
		remove_others,
		remove_all,
	}

    public enum EFadeType
    {
        fadeIn,
        fadeOut,
        fadeInOut,
        fadeOutIn,
    }

    /// <summary>
    /// Four labels in EFadeType order: fadeIn, fadeOut, fadeInOut, fadeOutIn.
    /// </summary>
    public static List<string> FadeNames()
    {
        string[] relationName = new string[] {
            "淡入",
            "淡出",
            "淡入淡出",
            "淡出淡入",
        };
        return new List<string>(relationName);
    }


	//编辑参考
	public static string[] _ActionDesc = new string[] {
		"无",
        "组合动作:组合动作是所有动作的几个集合，子集可以包含组合动作。组合动作中列出来的动作将按照顺序的往下执行",
		"播放音效:可以设置成循环的背景音乐或者指定播放次数的音效；音效可以设置播放次数以及是否等待播放结束才执行后面的动作",
		"停止所有音效:将背景音乐和音效全部停止",
		"执行等待:接下来在设置的时间段里什么都不做",
		"显示文字:显示一个文本对象，可以设置对象的大小、对象的位置、字体大小、字体、字体颜色、字体对齐方式；显示方式可以逐个出现，可以给文本对象添加缓动效果，可是设定等待所有的效果执行完成才执行后面的动作。如果选择等待所有特效执行完成，就意味着会等待所有的欢动执行完成，同时也会等待逐个显示的文本全部显示完成",
		"显示图片:显示一个以图片作为背景的对象，对象上可以设置文本以及文本相关的属性。对象上可以添加容器、图片、文本这三种子对象。对象上可以设置缓动动作",
		"模拟打字的文本:添加一个文本对象，对象上的文字出现的方式是逐个出现的，可以设置每个文本出现的时候模拟打字的声音。对象上可以添加分段文本，每个分段文本显示完成之后会等待点击，收到点击之后会接着刚才的文字后面继续显示下一个文本段。可以设置所有的分段文本都显示完成之后是否还需要等待一次点击才进行后面的动作",
		"对象缓动:控制屏幕上的某个对象执行缓动动作，由于在剧情的制作过程中可以随意的跳转，所以没办法确定在当前屏幕上会有哪些对象，所以在下拉选择列表中列出了所有可能出现的对象，请认真核对对象的id",
		"删除对象:可以选择删除所有的对象，也可以选择一些对象进行删除，还可以选出一些对象保留，将其他的都删除",
		"跳转到某个动作:接下来执行指定的动作，但是只能跳转到当前剧情主干动作列表中的动作，不能跳转到子动作列表中的动作",
		"语句串联:设置一些文本对象，要求玩家将他们按照指定的顺序链接起来，每选中一个选项，选项中的文本将出现在指定的滚动条中，正确链接将执行统一的通关动作，如果链接结果错误，将执行统一的错误动作。可以添加一些干扰的选项，干扰选项被选中的时候会先执行该选项中设置的处理动作，然后再执行统一的错误处理动作。选项可以绑定主角，随主角位置变化发生变化，一是透明度变化，二是保持最小距离",
		"单选触发:添加一些选项，当任意一个选项被选中就会触发该选项的处理动作。可以添加一些干扰项，当干扰项被选中的时候将执行统一的错误处理动作。选项可以绑定主角，随主角位置变化发生变化",
		"多重选择:添加一些选项，当选中的结果数量和设定的正确选项数量相同的时候检查结果正误，执行统一的正确处理动作或者统一的错误处理动作。可以添加干扰选项。选项可以绑定主角，随主角位置变化发生变化",
		"屏幕震动:屏幕整体执行震动，可以设置震动的时间和幅度",
		"屏幕淡入淡出:整体执行逐渐变黑淡出或者从黑变亮的淡入",
        "单项选择:点选选项，触发后续动作",
        "加载预设:加载制作好的prefab,prefab根节点必须有BasePrefab这个组件,其他的逻辑在start中从这个组建中获取参数",
        "创建标题:删除现有标题，创建新的标题",
        "修改现有标题文本",
        "隐藏标题",
        "执行其他剧情:跳转执行其他的某个指定的剧情，执行完成之后返回当前剧情",
	};

    /// <summary>
    /// Story files sit here under Assets; StorySelectPanel builds this same folder path itself.
    /// </summary>
    public const string StoryDataPath_InAssets = "Resources/Game/data/";       //文件保存路径

    public const string StoryJsonDataPath_InAssets = "jsondata/";       //文件保存路径
    public const string AudioDataPath_InAssets = "Resources/Game/sounds/";        //音频文件读取路径
    public const string ImageDataPath_InAssets = "Resources/Game/image/";        //图形文件读取路径

    /// <summary>
    /// Same folders as the _InAssets paths, with the leading Resources/ removed.
    /// </summary>
    public const string StoryDataPath_InResource = "Game/data/";                       //加载用
    public const string AudioDataPath_InResource = "Game/sounds/";                     //加载用
    public const string ImageDataPath_InResource = "Game/image/";                     //加载用
}
