public class CorePathConst
{
    /// <summary>
    /// 登陆界面
    /// </summary>
    public const string start_panel = "Panels/StartPanel";
    /// <summary>
    /// DeBug界面
    /// </summary>
    public const string debug_panel = "Panels/DebugPanel";
    /// <summary>
    /// GamePanel 背景界面
    /// </summary>
    public const string game_panel = "Panels/GamePanel";
    /// <summary>
    /// GameUI  UI界面
    /// </summary>
    public const string game_ui = "Panels/GameUI";
    /// <summary>
    /// 公告界面
    /// </summary>
    public const string noticePanel = "Panels/NoticePanel";
}
