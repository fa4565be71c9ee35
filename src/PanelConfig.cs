/*
 * The enum values index PanelManager's layer list, lowest sort order first; layer_count is the
 * layer total, not a layer.
 */
using UnityEngine;

public class PanelConfig
{
	/// <summary>
	/// 固定的层级，层级是要排序的，不是固定值,UI叠加并不是根据OrderInLayer了，某些需要不使用unity变换UI的地方改为使用unity变换UI会急剧增加渲染时间
	/// </summary>
	public enum E_PanelLayer
	{
		layer_gameUI = 0,
		layer_sceneUI = 1,  //主要顶部右上角效果和倒怪提示
		layer_scenePanel = 2,
		layer_guide = 3,
		layer_tip = 4,   //通用提示信息
		layer_topmsg = 5,   //顶部消息
		layer_count = 6,
	}
}
