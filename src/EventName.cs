/// <summary>
/// The events sent through EventDispatcher.
/// </summary>
public enum EventName
{
    EV_ActionCountChanged,
    EV_EditorLangChanged,
    EV_FastDDText,
    EV_InsertShouCang,
    EV_LangChanged,
    EV_SEBaseItemTouchDown,
    EV_SEChildObjectFinish,
    EV_SEExtProSave,
    EV_SEHideBounds,
    EV_SEPlayerAdd,
    EV_SEShowBount,
    EV_SEShowChildObject,
    EV_SEShowExtPro,
    EV_SEStopReview,
    EV_ShouCangChanged,
    EV_ShowActionList,
    EV_ShowDDText,
    EV_ShowProperty,
    EV_SinglePrefabFinish,
    EV_StoryReViewChange,
    EV_StoryTouchClick,
    EV_UILangChanged,
    EV_VoiceFinish,
}
