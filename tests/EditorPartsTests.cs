using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EditorPartsTests
{
    // Opens the editor on a story saved with the given actions and selects the first in the list.
    static StoryEditorPanel Edit(params SE_BaseAction[] actions)
    {
        TestGame.Open();
        TestGame.Run("StoryEditor", 0.1f);
        var story = new StoryData { m_desc = "parts" };
        foreach (var a in actions)
        {
            a.actionUUID = story.ActionId();
            story.ActionList.Add(a);
        }
        Directory.CreateDirectory(Path.Combine(TestGame.DataPath, "Resources/Game/data"));
        story.Save("parts");
        StoryEditor.Instance.StartEditStory("parts", StoryData.loadStory("parts"));
        TestGame.Frames(0.1f);
        TestGame.Find<SE_ActionListItem>().OnClicked();
        TestGame.Frames(0.1f);
        return StoryEditor.Instance._storyEditorPanel;
    }

    static void Type(ex_value_item field, string text)
    {
        field.m_input.text = text;
        field.OnTextChanged();
    }

    [Fact]
    public void LayoutFieldsMoveTheStageObjectAndSaveIntoTheAction()
    {
        var editor = Edit(new SE_actionShowImage { uuid = 1001, m_text = "hi" });
        var image = (SE_actionShowImage)StoryEditor.Instance.EditData.ActionList[0];
        StoryExtralPanel ext = editor.m_extralPanel;
        var item = GameObject.Find("image_1001").GetComponent<as_imageItem>();
        Assert.True(ext.gameObject.activeSelf);
        Assert.True(ext.m_fontPanel.activeSelf);
        Assert.True(item.m_bound.gameObject.activeSelf);

        Type(ext.m_posX, "120");
        Type(ext.m_posY, "-80");
        Type(ext.m_width, "300");
        Type(ext.m_rotateZ, "45");
        Type(ext.m_scaleX, "1.5");
        Type(ext.m_fontSize, "40");
        ext.OnColorClicked();
        ColorSelectPanel picker = StoryEditor.Instance._colorSelectPanel;
        Assert.True(picker.gameObject.activeSelf);
        Type(picker.v_r, "255");
        picker.OnOkClicked();
        ext.fontName.value = 1;
        ext.OnFontNameChange();
        foreach (Toggle t in ext.m_altogs) t.isOn = t.name == "2_1";
        ext.OnAlChanged();
        Assert.Equal(new Vector2(120, -80), item.RT.anchoredPosition);
        Assert.Equal(300, item.RT.sizeDelta.x);
        Assert.Equal(45, item.RT.localEulerAngles.z, 3);
        Assert.Equal(40, item.m_text.fontSize);
        Assert.Equal(Color.red, item.m_text.color);
        Assert.Equal(TextAnchor.MiddleRight, item.m_text.alignment);

        // dragging the object on the stage shows in the fields
        var drag = item.GetComponent<UGDropPanel>();
        drag.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(10, 10) });
        drag.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(40, -10) });
        TestGame.Frames(0.1f);
        Assert.Equal(150, ext.m_posX.GetIntData());

        ext.OnSaveClicked();
        Assert.Equal(150, image.m_pos.x);
        Assert.Equal(-100, image.m_pos.y);
        Assert.Equal(300, image.m_size.x);
        Assert.Equal(45, image.m_rotate.z);
        Assert.Equal(1.5f, image.m_scale.x);
        Assert.Equal(40, image.m_fontSize);
        Assert.Equal(1, image.m_fontColor.r);
        Assert.Equal(1, image.m_font);
        Assert.Equal((int)TextAnchor.MiddleRight, image.m_fontAl);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void Explore()
    {
        var image = new SE_actionShowImage { uuid = 1001 };
        var panel = Edit(image);
        File.WriteAllText("/tmp/i9log.txt", TestGame.Log + GameHost.Tree(7));
    }
}
