/*
 * xUnit tests that drive the story editor's panels through their click and change handlers inside
 * the test game, then check the action data, the stage objects and the favourite files. Every test
 * starts through Edit, which saves a story of the given actions, loads it back into the editor and
 * selects its first action. Because of that reload, tests read the edited actions from
 * StoryEditor.Instance.EditData rather than from the objects they built. TestGame.Frames advances
 * simulated time so that redrawn lists, frame animations, effect previews and timed messages can
 * happen. Each test ends with TestGame.AssertNoErrors.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Xunit;

public class EditorPartsTests
{
    // Opens the editor on a story saved with the given actions and selects the first in the list.
    static StoryEditorPanel Edit(params SE_BaseAction[] actions)
    {
        TestGame.Open();
        foreach (string f in Directory.GetFiles(Path.Combine(TestGame.DataPath, "Resources/Game/image"), "*.png"))
            if (Path.GetFileName(f) != "sample.png") File.Delete(f);    // the sample pictures alone
        TestGame.Run("StoryEditor", 0.1f);
        // Each action gets its id from the story before it joins the list, so each id is taken
        // with the earlier actions already in place.
        var story = new StoryData { m_desc = "parts" };
        foreach (var a in actions)
        {
            a.actionUUID = story.ActionId();
            story.ActionList.Add(a);
        }
        // The data folder is made first so that it exists when the story is saved as "parts".
        Directory.CreateDirectory(Path.Combine(TestGame.DataPath, "Resources/Game/data"));
        story.Save("parts");
        StoryEditor.Instance.StartEditStory("parts", StoryData.loadStory("parts"));
        TestGame.Frames(0.1f);
        // Clicking the first list item selects that action, which opens its property panel and its
        // stage object; the short run of frames lets them settle.
        TestGame.Find<SE_ActionListItem>().OnClicked();
        TestGame.Frames(0.1f);
        return StoryEditor.Instance._storyEditorPanel;
    }

    /// <summary>
    /// Sets the text and then calls the field's change handler explicitly; the tests rely on that
    /// call to push the value into the editor.
    /// </summary>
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
        // The stage object of an action is found by the name image_ followed by the action's uuid.
        var item = GameObject.Find("image_1001").GetComponent<as_imageItem>();
        Assert.True(ext.gameObject.activeSelf);
        Assert.True(ext.m_fontPanel.activeSelf);
        Assert.True(item.m_bound.gameObject.activeSelf);

        // Each value goes in through Type, so each field's handler updates the stage object at
        // once; the asserts that follow read the object before anything is saved.
        Type(ext.m_posX, "120");
        Type(ext.m_posY, "-80");
        Type(ext.m_width, "300");
        Type(ext.m_rotateZ, "45");
        Type(ext.m_scaleX, "1.5");
        Type(ext.m_fontSize, "40");
        // The text starts black, so typing 255 into red and pressing OK gives (1, 0, 0, 1), which
        // is Color.red.
        ext.OnColorClicked();
        ColorSelectPanel picker = StoryEditor.Instance._colorSelectPanel;
        Assert.True(picker.gameObject.activeSelf);
        Type(picker.v_r, "255");
        picker.OnOkClicked();
        // Dropdown.value only clamps to the option count and refreshes the caption, so the font
        // handler is called explicitly; index 1 is what the action later stores as m_font.
        ext.fontName.value = 1;
        ext.OnFontNameChange();
        // Toggle.isOn calls the method wired to onValueChanged itself and turns off the other
        // toggles of its group, so no handler call follows; the toggle named 2_1 gives
        // MiddleRight.
        ext.m_altogs.Find(t => t.name == "2_1").isOn = true;
        // Assert.Equal on Vector2 and Vector3 goes through their exact Equals, not the approximate
        // ==, so these values must match exactly.
        Assert.Equal(new Vector2(120, -80), item.RT.anchoredPosition);
        Assert.Equal(300, item.RT.sizeDelta.x);
        // The angle is checked to three decimal places, since a rotation read back as a float need
        // not give exactly 45.
        Assert.Equal(45, item.RT.localEulerAngles.z, 3);
        Assert.Equal(new Vector3(1.5f, 1, 1), item.RT.localScale);
        Assert.Equal(40, item.m_text.fontSize);
        Assert.Equal(Color.red, item.m_text.color);
        Assert.Equal(TextAnchor.MiddleRight, item.m_text.alignment);

        // dragging the object on the stage shows in the fields
        var drag = item.GetComponent<UGDropPanel>();
        // The pointer moves from (10, 10) to (40, -10), a shift of (30, -20): after a frame the x
        // field reads 150 instead of 120, and the saved y is -100 instead of -80.
        drag.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(10, 10) });
        drag.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(40, -10) });
        TestGame.Frames(0.1f);
        Assert.Equal(150, ext.m_posX.GetIntData());

        // Saving copies the object's state into the action: the dragged position, together with
        // the width, rotation, scale, font size, colour (r 1 for red), font index and alignment
        // set above.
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

        // The third point of the outline, taken back into the object's own space, sits at x 150,
        // half the 300 width; moving a bound handle by 40 puts it at 170, checked to one decimal
        // place.
        Assert.Equal(150, ((Vector2)item.RT.InverseTransformPoint(item.WorldBoundPolygon[2])).x, 1);
        item.m_bound.OnPointMove(new Vector2(40, 0));    // a bound handle dragged: the outline follows
        Assert.Equal(170, ((Vector2)item.RT.InverseTransformPoint(item.WorldBoundPolygon[2])).x, 1);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void AlignmentSavedIsTheSelectedObjectsNotThePreviousOnes()
    {
        // Two texts with different alignments: the second is selected, moved and saved, and the
        // story read back from disk must hold its own MiddleCenter with x 5, not the LowerRight of
        // the first.
        var editor = Edit(new SE_actionShowText { uuid = 1001, m_text = "a", m_fontAl = (int)TextAnchor.LowerRight },
            new SE_actionShowText { uuid = 1002, m_text = "b", m_fontAl = (int)TextAnchor.MiddleCenter });
        editor.m_ActionListPanel.m_list.GetComponentsInChildren<SE_ActionListItem>()[1].OnClicked();
        TestGame.Frames(0.1f);
        Type(editor.m_extralPanel.m_posX, "5");
        editor.m_extralPanel.OnSaveClicked();
        // The layout panel's save writes into the action, and the editor's save writes the story
        // that loadStory then reads back.
        editor.OnSaveClicked();
        var saved = (SE_actionShowText)StoryData.loadStory("parts").ActionList[1];
        Assert.Equal((5f, (int)TextAnchor.MiddleCenter), (saved.m_pos.x, saved.m_fontAl));
        TestGame.AssertNoErrors();
    }

    /// <summary>
    /// Builds a pointer event at a screen position, with no event system passed in.
    /// </summary>
    static PointerEventData At(float x, float y) { return new PointerEventData(null) { position = new Vector2(x, y) }; }

    /// <summary>
    /// Builds the path of a favourites file under Application.persistentDataPath, where the tests
    /// look for the files the editor writes.
    /// </summary>
    static string Persistent(string file) { return Path.Combine(Application.persistentDataPath, file); }

    [Fact]
    public void LayoutPresetsAreSavedToTheFilePickedAndDeleted()
    {
        var editor = Edit(new SE_actionShowImage { uuid = 1001 });
        StoryExtralPanel ext = editor.m_extralPanel;
        var item = GameObject.Find("image_1001").GetComponent<as_imageItem>();
        Type(ext.m_posX, "200");
        Type(ext.m_fontSize, "50");
        // Adding a preset writes extral_sc.byte; its single row is labelled with the x and y of
        // the position, "200 0" here.
        ext.OnAddShouCangClicked();
        TestGame.Frames(0.1f);
        Assert.True(File.Exists(Persistent("extral_sc.byte")));
        var preset = Assert.Single(ext.m_shoucangList.GetComponentsInChildren<extral_shoucang>());
        Assert.Equal("200 0", preset.m_text.text);

        // The fields are changed first, so clicking the preset has to put back both the position
        // 200 and the font size 50.
        Type(ext.m_posX, "-30");
        Type(ext.m_fontSize, "20");
        preset.OnClick();
        Assert.Equal(200, item.RT.anchoredPosition.x);
        Assert.Equal(50, item.m_text.fontSize);

        // After the delete, InitExtralShouCang reloads the presets from file and gets an empty
        // list, which shows that the delete reached the file and not just the list on screen.
        preset.OnDelete();
        TestGame.Frames(0.1f);
        Assert.Empty(ext.m_shoucangList.GetComponentsInChildren<extral_shoucang>());
        StoryEditor.Instance.InitExtralShouCang();
        Assert.Empty(StoryEditor.Instance.m_ExtralShouCang);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void ImagePickerListsImagesAndFrameFoldersAndHandsBackTheChoice()
    {
        Edit(new SE_actionShowImage { uuid = 1001 });
        var pro = TestGame.Find<Pro_ShowImage>();
        // The picker lists the sample picture and then the ani_sample frame folder; the picture's
        // row has a y scale of 0.5, and after 0.4 s the folder's row has moved on to the frame
        // named 2.
        pro.OnImageClicked();
        SE_ImageSelectPanel picker = StoryEditor.Instance._imageSelectPanel;
        Assert.True(picker.gameObject.activeSelf);
        var items = picker.m_list.GetComponentsInChildren<ImageSelectItem>();
        Assert.Equal(new[] { "sample", "ani_sample" }, System.Array.ConvertAll(items, i => i.m_text.text));
        Assert.Equal(0.5f, items[0].m_image.rectTransform.localScale.y);
        TestGame.Frames(0.4f);    // a frame folder plays its frames
        Assert.Equal("2", items[1].m_image.texture.name);

        // Choosing the folder writes its name to the action's path, closes the picker and gives
        // the property panel a texture; None then sets the path to an empty string.
        items[1].OnClicked();
        var image = (SE_actionShowImage)StoryEditor.Instance.EditData.ActionList[0];
        Assert.Equal("ani_sample", image.m_path);
        Assert.False(picker.gameObject.activeSelf);
        Assert.NotNull(pro.m_image.texture);

        pro.OnImageClicked();
        picker.None();
        Assert.Equal("", image.m_path);

        // An empty frame folder is still listed and can be chosen.
        Directory.CreateDirectory(Path.Combine(TestGame.DataPath, "Resources/Game/image/ani_new"));    // no frames yet
        pro.OnImageClicked();
        System.Array.Find(picker.m_list.GetComponentsInChildren<ImageSelectItem>(), i => i.m_text.text == "ani_new").OnClicked();
        Assert.Equal("ani_new", image.m_path);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void PickingAnotherImageObjectTakesItsEffectsInPlaceOfTheActionsOwn()
    {
        // The first action fades and the second moves; once the first action is switched to the
        // second action's object, it takes that object's uuid 1002 and its single moveTo effect,
        // dropping its own fade.
        var own = new SE_actionShowImage { uuid = 1001, m_effects = { new storyFadeToEffect { a = 0.5 } } };
        Edit(own, new SE_actionShowImage { uuid = 1002, m_effects = { new storyMoveToEffect { x = 10 } } });
        var pro = TestGame.Find<Pro_ShowImage>();
        // Setting the drop-down value calls no handler, so OnDropChanged is called explicitly.
        pro.m_imageList.value = 1;    // the object of the second action
        pro.OnDropChanged();
        var shown = (SE_actionShowImage)StoryEditor.Instance.EditData.ActionList[0];
        Assert.Equal(1002, shown.uuid);
        Assert.Equal(storyBaseEffect.EffectType.moveTo, Assert.Single(shown.m_effects).m_type);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void VoicePickerListsSoundsPlaysOneAndTheActionSavesTheChoice()
    {
        Edit(new SE_actionVoicePlay { loop = 1 });
        var pro = TestGame.Find<Pro_PlayVoice>();
        var voice = (SE_actionVoicePlay)StoryEditor.Instance.EditData.ActionList[0];
        pro.OnSave();    // no sound chosen: the prompt on the label is no sound name
        Assert.Equal("", voice.voice);

        // The picker rows are "none" and then one row per sound, here "voice"; Play loads that
        // clip into the picker's audio source, and choosing the row then pressing Sure closes the
        // picker so OnSave can store the name.
        pro.OnSelectVoice();
        SE_VoiceSelectPanel picker = StoryEditor.Instance._voiceSelectPanel;
        var rows = picker.m_list.GetComponentsInChildren<audio_select_item>();
        Assert.Equal(new[] { "none", "voice" }, System.Array.ConvertAll(rows, r => r.desc.text));
        rows[1].OnPlayClicked();
        Assert.Equal("voice", picker.m_audioSource.clip.name);
        rows[1].OnClicked();
        picker.OnSureClicked();
        Assert.False(picker.gameObject.activeSelf);
        pro.OnSave();
        Assert.Equal("voice", voice.voice);

        // Reopening the picker and choosing the "none" row stores an empty name again; the frames
        // in between let the reopened list settle before its rows are read.
        pro.OnSelectVoice();
        TestGame.Frames(0.05f);
        picker.m_list.GetComponentsInChildren<audio_select_item>()[0].OnClicked();
        picker.OnSureClicked();
        pro.OnSave();
        Assert.Equal("", voice.voice);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void TitlePanelShowsTheSelectedTitlesPicturesNotTheFramesOfTheOneBefore()
    {
        // The first title animates the ani_sample frames and the second shows the still sample;
        // 0.4 s after the second is selected, enough time for frames to change, its head picture
        // must still be sample.
        var moving = new SE_actionTitle();
        moving.m_headIcon.path = "ani_sample";
        var still = new SE_actionTitle();
        still.m_headIcon.path = "sample";
        var editor = Edit(moving, still);
        var pro = TestGame.Find<Pro_CreateTitle>();
        editor.m_ActionListPanel.m_list.GetComponentsInChildren<SE_ActionListItem>()[1].OnClicked();
        TestGame.Frames(0.4f);
        Assert.Equal("sample", pro.m_head.texture.name);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void ColorPickerSendsEachChangeCancelSendsTheOldColourAndANewRequesterLeavesTheLastAlone()
    {
        var editor = Edit(new SE_actionShowImage { uuid = 1001 });
        StoryExtralPanel ext = editor.m_extralPanel;
        var text = GameObject.Find("image_1001").GetComponent<as_imageItem>().m_text;
        ColorSelectPanel picker = StoryEditor.Instance._colorSelectPanel;
        // Each press on the hue bar or the square sends its colour straight to the text, before OK
        // is pressed.
        ext.OnColorClicked();
        picker.m_colorBar.OnPointerDown(At(0, 60));     // at and above the top of the hue bar: red
        Assert.Equal(Color.red.ToString(), text.color.ToString());
        picker.m_colorBar.OnPointerDown(At(0, 25));     // three quarters up the hue bar
        Assert.Equal(new Color(0.5f, 0, 1, 1).ToString(), text.color.ToString());
        // The expected colour is the hue colour (0.5, 0, 1) at half saturation and half value: 0.5
        // × (1 − 0.5 × (1 − c)) for each channel c gives 0.375, 0.25 and 0.5.
        picker.m_colorPanel.OnPointerDown(At(0, 0));    // the middle of the square
        Assert.Equal(new Color(0.375f, 0.25f, 0.5f, 1).ToString(), text.color.ToString());
        // An alpha of 51 out of 255 gives 0.2.
        Type(picker.v_a, "51");
        Assert.Equal(0.2f, text.color.a, 3);
        // Cancel puts back the colour held when the picker opened, black here, and closes the
        // picker.
        picker.OnCancelClicked();
        Assert.Equal(Color.black, text.color);
        Assert.False(picker.gameObject.activeSelf);

        // Green 255 on black gives Color.green; when the colour-to effect panel then opens the
        // picker, the text stays green because picker changes no longer go to the layout panel.
        ext.OnColorClicked();
        Type(picker.v_g, "255");
        picker.OnOkClicked();
        var effects = TestGame.Find<Pro_ShowImage>().m_effectPanel;
        effects.m_effectType.value = (int)storyBaseEffect.EffectType.colorTo;
        effects.OnAddEffectClicked();
        TestGame.Find<se_colorToEffectPanel>().OnColorImageClicked();
        Assert.Equal(Color.green, text.color);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void InputTipsAndMessagePanelsAnswerTheirCallers()
    {
        Edit(new SE_actionShowImage { uuid = 1001 });
        var answers = new List<string>();
        // OK without typing answers 未命名, while Cancel sends no answer, so only one entry is
        // recorded here.
        StoryEditor.Instance.GetInput("name", s => answers.Add(s));
        SE_InputPanel input = StoryEditor.Instance._inputPanel;
        Assert.Equal("name", input.m_title.text);
        input.OnOkClicked();
        StoryEditor.Instance.GetInput("name", s => answers.Add(s));
        input.OnCancelClicked();
        Assert.Equal(new[] { "未命名" }, answers);
        Assert.False(input.gameObject.activeSelf);

        // The message box answers false on Cancel and the tips panel answers true on Sure; the
        // tips panel is built from its prefab by GameHost.BuildPrefab with only its own script.
        StoryEditor.Instance.ShowMessage("sure?", b => answers.Add(b.ToString()), true);
        Assert.True(StoryEditor.Instance._messagePanel.gameObject.activeSelf);
        StoryEditor.Instance._messagePanel.OnCancelClicked();
        var tips = Object.Instantiate(GameHost.BuildPrefab("SE_TipsPanel", new[] { typeof(SE_TipsPanel) })).GetComponent<SE_TipsPanel>();
        tips.Init("title", "note", b => answers.Add(b.ToString()), false);
        tips.OnSureClicked();
        Assert.Equal(new[] { "未命名", "False", "True" }, answers);
        Assert.False(tips.gameObject.activeSelf);

        // The pop message is hidden again within 3.1 s of simulated time.
        StoryEditor.Instance.ShowPopMsg("saved");
        Assert.True(StoryEditor.Instance.m_popText.gameObject.activeSelf);
        TestGame.Frames(3.1f);
        Assert.False(StoryEditor.Instance.m_popText.gameObject.activeSelf);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void ChildObjectsAreAddedPlacedEditedNestedAndDeleted()
    {
        var editor = Edit(new SE_actionShowImage { uuid = 1001 });
        var image = (SE_actionShowImage)StoryEditor.Instance.EditData.ActionList[0];
        TestGame.Find<Pro_ShowImage>().OnEditChildObject();
        SE_ChildObjectPanel panel = editor.m_childObjectPanel;
        Assert.True(panel.gameObject.activeSelf);
        Assert.False(editor.m_extralPanel.gameObject.activeSelf);
        // Types 0, 1 and 2 in the drop-down add an image child, a text child and a container
        // child, in that order.
        for (int type = 0; type < 3; type++)
        {
            panel.m_drop.value = type;
            panel.OnAddClicked();
        }
        TestGame.Frames(0.1f);
        Assert.Equal(new[] { base_child_data.E_Type.image, base_child_data.E_Type.text, base_child_data.E_Type.com }, image.m_childObjects.ConvertAll(c => c.m_type));
        var main = GameObject.Find("image_1001").GetComponent<as_imageItem>();
        var textData = (text_child_data)image.m_childObjects[1];
        var textItem = panel.m_list.GetComponentInChildren<se_textChildItem>();
        // A change to the text child shows on its stage object, named child_ followed by the
        // child's uuid.
        textItem.m_text.text = "caption";
        textItem.OnTextChange();
        var shown = GameObject.Find("child_" + textData.uuid).GetComponent<as_textItem>();
        Assert.Equal("caption", shown.m_text.text);

        textItem.OnItemSelected();    // its frame shows, the layout panel takes it
        Assert.True(shown.m_bound.gameObject.activeSelf);
        Assert.False(main.m_bound.gameObject.activeSelf);
        StoryExtralPanel ext = editor.m_extralPanel;
        // The typed x of 30 stays the child's local position, but the stored pos.x is 80, 50
        // larger, because the saved place is counted from the parent's corner.
        Type(ext.m_posX, "30");
        Type(ext.m_fontSize, "44");
        ext.OnSaveClicked();    // kept as the place from the parent's top left corner
        Assert.Equal(80, textData.pos.x);
        Assert.Equal(44, textData.fontSize);
        Assert.Equal(30, GameObject.Find("child_" + textData.uuid).transform.localPosition.x);

        var imageItem = panel.m_list.GetComponentInChildren<se_imageChildItem>();
        // The image child takes the first picker row, sample, and its stage object gets a texture.
        imageItem.OnSelectImageClicked();
        StoryEditor.Instance._imageSelectPanel.m_list.GetComponentInChildren<ImageSelectItem>().OnClicked();
        Assert.Equal("sample", ((image_child_data)image.m_childObjects[0]).path);
        Assert.NotNull(GameObject.Find("child_" + image.m_childObjects[0].uuid).GetComponent<as_imageItem>().GetComponentInChildren<RawImage>().texture);

        panel.m_list.GetComponentInChildren<se_comChildItem>().OnEditChildren();    // into the container
        panel.m_drop.value = 0;
        // One image is added inside the container; Return then goes back up one level, and the
        // container row counts 1个物件.
        panel.OnAddClicked();
        Assert.Single(((com_child_data)image.m_childObjects[2]).datas);
        panel.OnReturnClicked();
        TestGame.Frames(0.1f);
        Assert.Equal("1个物件", panel.m_list.GetComponentInChildren<se_comChildItem>().objectCount.text);

        // Delete asks first, and the cancel button being shown marks a yes/no question; Cancel
        // keeps all three children and Sure removes the image.
        panel.m_list.GetComponentInChildren<se_imageChildItem>().OnDelete();
        Assert.True(StoryEditor.Instance._messagePanel.transform.Find("m_cancelBtn").gameObject.activeSelf);
        StoryEditor.Instance._messagePanel.OnCancelClicked();
        Assert.Equal(3, image.m_childObjects.Count);
        panel.m_list.GetComponentInChildren<se_imageChildItem>().OnDelete();
        StoryEditor.Instance._messagePanel.OnSureClicked();
        Assert.Equal(2, image.m_childObjects.Count);
        // At the top level Return closes the panel, and the property panel counts the two children
        // that remain.
        panel.OnReturnClicked();
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal("2个子组件", TestGame.Find<Pro_ShowImage>().m_childCount.text);
        TestGame.AssertNoErrors();
    }

    /// <summary>
    /// Selects the type in the effect drop-down and adds it, checks that the panel at the type's
    /// index in m_proPanels opened, and returns that panel cast to the expected class.
    /// </summary>
    static T AddEffect<T>(SE_StoryEffectEdit edit, storyBaseEffect.EffectType type) where T : se_baseEffectPanel
    {
        edit.m_effectType.value = (int)type;
        edit.OnAddEffectClicked();
        Assert.True(edit.m_proPanels[(int)type].gameObject.activeSelf);
        return (T)edit.m_proPanels[(int)type];
    }

    [Fact]
    public void EachEffectPanelFillsAndSavesItsEffect()
    {
        Edit(new SE_actionShowImage { uuid = 1001 });
        var edit = TestGame.Find<Pro_ShowImage>().m_effectPanel;
        var effects = ((SE_actionShowImage)StoryEditor.Instance.EditData.ActionList[0]).m_effects;
        // Adding with no type selected only shows a pop message.
        edit.OnAddEffectClicked();    // no type chosen
        Assert.Equal("请选择效果类型", StoryEditor.Instance.m_popText.text);

        // Eight effects are added in order, so effects[0] to effects[7] are the move, rotate,
        // scale, fade, colour, delay, audio and layer effects.
        var move = AddEffect<se_moveToEffectPanel>(edit, storyBaseEffect.EffectType.moveTo);
        move.timeText.text = "1"; move.xText.text = "100"; move.yText.text = "-50";
        move.easeType.value = (int)storyBaseEffect.easeType.backOut;
        move.OnOkClicked();
        var rotate = AddEffect<se_rotateToEffectPanel>(edit, storyBaseEffect.EffectType.rotateTo);
        rotate.timeText.text = "2"; rotate.zText.text = "90";
        rotate.OnOkClicked();
        var scale = AddEffect<se_scaleToEffectPanel>(edit, storyBaseEffect.EffectType.scaleTo);
        scale.xText.text = "2"; scale.yText.text = "3"; scale.zText.text = "1";
        scale.OnOkClicked();
        var fade = AddEffect<se_fadeToEffectPanel>(edit, storyBaseEffect.EffectType.fadeTo);
        fade.aText.text = "51";
        fade.OnOkClicked();
        var color = AddEffect<se_colorToEffectPanel>(edit, storyBaseEffect.EffectType.colorTo);
        // The colour panel opens the shared picker; red set to 0 there is stored as colour r 0
        // when the panel's OK is pressed.
        color.OnColorImageClicked();
        Type(StoryEditor.Instance._colorSelectPanel.v_r, "0");
        StoryEditor.Instance._colorSelectPanel.OnOkClicked();
        color.OnOkClicked();
        var delay = AddEffect<se_delayEffectPanel>(edit, storyBaseEffect.EffectType.delay);
        delay.timeText.text = "0.5";
        delay.OnOkClicked();
        var audio = AddEffect<se_audioEffectPanel>(edit, storyBaseEffect.EffectType.audio);
        // The audio effect takes the sound chosen as the second row of the voice picker, along
        // with a loop count of 2.
        audio.OnVoiceClicked();
        var voices = StoryEditor.Instance._voiceSelectPanel;
        voices.m_list.GetComponentsInChildren<audio_select_item>()[1].OnClicked();
        voices.OnSureClicked();
        audio.m_loopText.text = "2";
        audio.OnOkClicked();
        var layer = AddEffect<se_layerEffectPanel>(edit, storyBaseEffect.EffectType.layer);
        // The layer panel saves through OnSave rather than OnOkClicked.
        layer.m_drop.value = (int)AcChangeLayer.EMoveType.MoveDown;
        layer.OnSave();

        var m = (storyMoveToEffect)effects[0];
        // The expected arrays are compared element by element with the effect's time, x and y.
        Assert.Equal(new[] { 1.0, 100, -50 }, new[] { m.time, m.x, m.y });
        Assert.Equal(storyBaseEffect.easeType.backOut, m.m_easeType);
        Assert.Equal(new[] { 2.0, 90 }, new[] { ((storyRotateToEffect)effects[1]).time, ((storyRotateToEffect)effects[1]).z });
        Assert.Equal(new[] { 2.0, 3 }, new[] { ((storyScaleToEffect)effects[2]).x, ((storyScaleToEffect)effects[2]).y });
        Assert.Equal(0.2, ((storyFadeToEffect)effects[3]).a, 3);
        Assert.Equal(0, ((storyColorToEffect)effects[4]).color.r);
        Assert.Equal(0.5, ((storyDelayEffect)effects[5]).time);
        Assert.Equal("voice", ((storyAudioEffect)effects[6]).name);
        Assert.Equal(2, ((storyAudioEffect)effects[6]).loop);
        Assert.Equal(AcChangeLayer.EMoveType.MoveDown, ((storyLayerEffect)effects[7]).m_moveType);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void EffectListRowsQueuesAndPreviewWork()
    {
        Edit(new SE_actionShowImage { uuid = 1001 });
        var edit = TestGame.Find<Pro_ShowImage>().m_effectPanel;
        var effects = ((SE_actionShowImage)StoryEditor.Instance.EditData.ActionList[0]).m_effects;
        // A 1 s move to x 100 comes first; adding a queue then opens the queue's own list, where
        // the delay is added, and returning goes back to the action's list.
        var move = AddEffect<se_moveToEffectPanel>(edit, storyBaseEffect.EffectType.moveTo);
        move.timeText.text = "1"; move.xText.text = "100";
        move.OnOkClicked();
        edit.m_effectType.value = (int)storyBaseEffect.EffectType.queue;
        edit.OnAddEffectClicked();    // a queue opens its own list
        Assert.True(edit.m_returnParentBtn.activeSelf);
        AddEffect<se_delayEffectPanel>(edit, storyBaseEffect.EffectType.delay);
        Assert.Single(((storyQueueEffect)effects[1]).m_effectList);
        edit.OnReturnParentListClicked();
        TestGame.Frames(0.1f);
        Assert.False(edit.m_returnParentBtn.activeSelf);

        var rows = edit.m_list.GetComponentsInChildren<se_effectItem>();
        // Moving the second row up puts the queue first; the rows are read again after a frame
        // because the list is redrawn.
        rows[1].OnUpClick();
        Assert.Equal(storyBaseEffect.EffectType.queue, effects[0].m_type);
        TestGame.Frames(0.1f);
        rows = edit.m_list.GetComponentsInChildren<se_effectItem>();
        // An empty repeat count is refused with a message; 3 is stored on the row's effect, which
        // after the swap is the move at index 1.
        rows[1].loop.text = "";
        rows[1].OnUseLoopClicked();
        Assert.Equal("填写正确的执行次数", StoryEditor.Instance.m_popText.text);
        rows[1].loop.text = "3";
        rows[1].OnUseLoopClicked();
        Assert.Equal(3, effects[1].m_repeat);
        // Deleting the queue asks first: Cancel keeps both effects, and Sure leaves only the move.
        rows[0].OnDeleteClicked();
        Assert.True(StoryEditor.Instance._messagePanel.transform.Find("m_cancelBtn").gameObject.activeSelf);
        StoryEditor.Instance._messagePanel.OnCancelClicked();
        Assert.Equal(2, effects.Count);
        rows[0].OnDeleteClicked();
        StoryEditor.Instance._messagePanel.OnSureClicked();
        Assert.Equal(storyBaseEffect.EffectType.moveTo, Assert.Single(effects).m_type);

        // The move's repeat is set back from 3 to 1, so the preview runs it once: midway through
        // its 1 s the object is between 30 and 70, at 1.1 s it has reached 100, and it is back at
        // 0 afterwards.
        effects[0].m_repeat = 1;
        var item = GameObject.Find("image_1001").GetComponent<as_imageItem>();
        edit.OnEffectReview();
        TestGame.Frames(0.5f);
        Assert.InRange(item.RT.anchoredPosition.x, 30, 70);
        TestGame.Frames(0.6f);
        Assert.Equal(100, item.RT.anchoredPosition.x, 1);
        TestGame.Frames(0.5f);    // put back half a second after the end
        Assert.Equal(0, item.RT.anchoredPosition.x);
        TestGame.AssertNoErrors();
    }

    static SE_actionMutipleAnswer EditChoices()
    {
        // The title uuid 900 names the loop title's stage object looptitle_900.
        var action = new SE_actionMutipleAnswer();
        action.m_title.uuid = 900;
        Edit(action);
        return (SE_actionMutipleAnswer)StoryEditor.Instance.EditData.ActionList[0];
    }

    [Fact]
    public void ChoicesAreAddedWrittenPlacedMovedAndDeleted()
    {
        var action = EditChoices();
        var pro = TestGame.Find<Pro_MutipleAnswer>();
        // The first selections panel fills m_items and the second fills m_errorItems.
        var lists = pro.GetComponentsInChildren<se_selectionsPanel>();
        lists[0].OnAddClick();
        lists[0].OnAddClick();
        TestGame.Frames(0.1f);
        var rows = lists[0].m_list.GetComponentsInChildren<se_selectionItem>();
        // The row's text goes through OnTextChanged to the stage object named selection_ followed
        // by the item's uuid, which also shows its bound frame, so the layout panel's x of 60 is
        // saved into that item.
        rows[1].m_text.text = "B";
        rows[1].OnTextChanged();
        int uuid = action.m_items[1].uuid;
        var shown = GameObject.Find("selection_" + uuid).GetComponent<as_selectionItem>();
        Assert.Equal("B", shown.m_text.text);
        Assert.True(shown.m_bound.gameObject.activeSelf);
        StoryExtralPanel ext = StoryEditor.Instance._storyEditorPanel.m_extralPanel;
        Type(ext.m_posX, "60");
        ext.OnSaveClicked();
        Assert.Equal(60, action.m_items[1].m_pos.x);
        // Moving the second row up makes its item the first in m_items.
        rows[1].OnMoveClicked(true);
        Assert.Equal(uuid, action.m_items[0].uuid);

        lists[1].OnAddClick();    // a distractor with the info state
        var wrong = lists[1].m_list.GetComponentInChildren<se_selectionItem>();
        // The info state shows the pop-up text field; the text, the pop text and the chosen image
        // reach the item when the property panel's OnSave runs.
        wrong.m_state.value = (int)SE_Config.itemState.state_info;
        wrong.OnStateChanged();
        Assert.True(wrong.m_pop.activeSelf);
        wrong.m_popText.text = "look";
        wrong.m_text.text = "C";
        wrong.OnImageClicked();
        StoryEditor.Instance._imageSelectPanel.m_list.GetComponentInChildren<ImageSelectItem>().OnClicked();
        pro.OnSave();
        var info = action.m_errorItems[0];
        Assert.Equal(new[] { "C", "look", "sample" }, new[] { info.m_text, info.m_info, info.m_path });
        Assert.Equal(SE_Config.itemState.state_info, info.m_itemState);

        // The row opens its own effect editor, and an action list that shows a return button.
        wrong.OnEditEffect();
        Assert.True(wrong.GetComponentInChildren<SE_StoryEffectEdit>().gameObject.activeSelf);
        wrong.OnEditActions();
        Assert.True(TestGame.Find<SE_ActionListPanel>().btn_return.activeSelf);

        // Delete asks first: Cancel keeps the distractor, and Sure removes it from the data and,
        // after a frame, its stage object too.
        wrong.OnDeleteClicked();
        StoryEditor.Instance._messagePanel.OnCancelClicked();
        Assert.Single(action.m_errorItems);
        wrong.OnDeleteClicked();
        StoryEditor.Instance._messagePanel.OnSureClicked();
        TestGame.Frames(0.1f);
        Assert.Empty(action.m_errorItems);
        Assert.Null(GameObject.Find("selection_" + info.uuid));
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void RelationsOfAChoiceAreAddedSavedAndRefused()
    {
        var action = EditChoices();
        var pro = TestGame.Find<Pro_MutipleAnswer>();
        var list = pro.GetComponentsInChildren<se_selectionsPanel>()[0];
        list.OnAddClick();
        var row = list.m_list.GetComponentInChildren<se_selectionItem>();
        row.OnEditRelations();
        var panel = row.GetComponentInChildren<se_relationEditPanel>();
        Assert.True(panel.gameObject.activeSelf);
        // Of types 1, 1, 2 and 0, the repeated 1 is refused and 0 adds nothing, so the refusal
        // message is still shown; an alpha relation and a distance relation remain, and the row's
        // title counts two.
        foreach (int type in new[] { 1, 1, 2, 0 })
        {
            panel.m_relationType.value = type;
            panel.OnAddClicked();
        }
        Assert.Equal("这种关联方式已经存在", StoryEditor.Instance.m_popText.text);
        var relations = action.m_items[0].m_relations;
        Assert.Equal(new[] { SE_Config.RelationType.relation_alpha, SE_Config.RelationType.relation_distance }, relations.ConvertAll(r => r.relationType));
        Assert.Equal("2个关联主角的效果", row.m_relationTitle.text);
        TestGame.Frames(0.1f);

        var alpha = panel.GetComponentInChildren<se_relationAlphaItem>();
        var distance = panel.GetComponentInChildren<se_relationDistanceItem>();
        // Values typed in the relation rows reach the data only when the property panel's OnSave
        // runs.
        alpha.m_maxDistance.text = "200"; alpha.m_minDistance.text = "50"; alpha.m_minAlpha.value = 0.25f;
        distance.m_distance.text = "80"; distance.m_toggle.isOn = true;
        pro.OnSave();
        var a = (SE_relationAlpha)relations[0];
        var d = (SE_relationDistance)relations[1];
        Assert.Equal(new[] { 200f, 50, 0.25f }, new[] { a.m_maxDis, a.m_minDis, a.m_minAlpha });
        Assert.Equal(80, d.m_minDis);
        Assert.True(d.m_bObstacle);
        alpha.m_minDistance.text = "20.5";    // no whole numbers: each row told and kept
        distance.m_distance.text = "near";
        pro.OnSave();
        Assert.Equal(("50", 50, "80", 80), (alpha.m_minDistance.text, a.m_minDis, distance.m_distance.text, d.m_minDis));
        Assert.Equal("绑定最小距离必须是整数", StoryEditor.Instance.m_popText.text);

        // A maximum of 10, below the minimum of 50, reverts to 200, and an empty distance reverts
        // to 80; the message shown last is the distance row's.
        alpha.m_maxDistance.text = "10";    // under the minimum
        distance.m_distance.text = "";
        pro.OnSave();
        Assert.Equal("200", alpha.m_maxDistance.text);
        Assert.Equal(200, a.m_maxDis);
        Assert.Equal("80", distance.m_distance.text);
        Assert.Equal("绑定最小距离不能为空", StoryEditor.Instance.m_popText.text);
        // With the alpha row's minimum left empty, the save is refused with that row's own
        // message.
        alpha.m_minDistance.text = "";
        pro.OnSave();
        Assert.Equal("透明绑定,信息不能为空", StoryEditor.Instance.m_popText.text);

        // Deleting the alpha row removes its relation and leaves the distance one.
        alpha.OnDeleteClicked();
        Assert.Equal(SE_Config.RelationType.relation_distance, Assert.Single(relations).relationType);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void PlayerLoopTitleAndFinishTimePanelsWriteTheAction()
    {
        var action = EditChoices();
        var pro = TestGame.Find<Pro_MutipleAnswer>();
        StoryExtralPanel ext = StoryEditor.Instance._storyEditorPanel.m_extralPanel;
        var player = pro.GetComponentInChildren<se_playerInfoPanel>();
        player.m_areaL.text = "100";    // the player at (0, 0) would be outside
        player.OnAreaChanged();
        Assert.Equal("主角初始坐标不在限定的区域内", StoryEditor.Instance.m_popText.text);
        Assert.Equal("-500", player.m_areaL.text);
        // Left -300 and top 300 keep the start point (0, 0) inside the area, so the new area is
        // stored.
        player.m_areaL.text = "-300"; player.m_areaT.text = "300";
        player.OnAreaChanged();
        Assert.Equal(-300, action.m_player.m_areaLT.x);
        // The speed and the area-move toggle are stored on save; an empty right side is refused,
        // and the right-bottom corner keeps 500.
        player.m_moveSpeed.text = "5";
        player.m_areaMove.isOn = true;
        pro.OnSave();
        Assert.Equal(5, action.m_player.m_moveSpeed);
        Assert.True(action.m_player.m_areaMove);
        player.m_areaR.text = "";    // an empty area field is told, and the area kept
        pro.OnSave();
        Assert.Equal("限定区域必须是数字", StoryEditor.Instance.m_popText.text);
        Assert.Equal(500, action.m_player.m_areaRB.x);
        // Clicking the player row shows the player's bound frame, so the layout panel's y of -40
        // goes to the player's position.
        player.OnClicked();
        Assert.True(GameObject.Find("playerItem").GetComponent<as_playerItem>().m_bound.gameObject.activeSelf);
        Type(ext.m_posY, "-40");
        ext.OnSaveClicked();
        Assert.Equal(-40, action.m_player.m_pos.y);

        var title = pro.GetComponentInChildren<se_loopTitlePanel>();
        // The loop title takes the second picker row, ani_sample, gets a stage object, and is then
        // placed through the layout panel.
        title.OnImageClicked();
        StoryEditor.Instance._imageSelectPanel.m_list.GetComponentsInChildren<ImageSelectItem>()[1].OnClicked();
        Assert.Equal("ani_sample", action.m_title.m_path);
        Assert.NotNull(GameObject.Find("looptitle_900"));
        Type(ext.m_posX, "-70");
        ext.OnSaveClicked();
        Assert.Equal(-70, action.m_title.m_pos.x);

        var finish = pro.GetComponentInChildren<se_finishTimePanel>();
        // The finish type comes from the toggle that is turned on; the typed 30 is stored, and an
        // empty time stores 0.
        finish.m_toggle[(int)SE_Config.FinishType.failed].isOn = true;
        finish.input_time.text = "30";
        finish.OnTimeChange();
        Assert.Equal(SE_Config.FinishType.failed, action.m_finishTime.m_type);
        Assert.Equal(30, action.m_finishTime.m_time);
        finish.input_time.text = "";
        finish.OnTimeChange();
        Assert.Equal(0, action.m_finishTime.m_time);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void ActionFavouritesAreAddedPickedInsertedAndDeleted()
    {
        // Favouriting the selected first action writes sc.byte and adds one quick-bar row labelled
        // 1.
        Edit(new SE_actionShowText { uuid = 1001, desc = "greet", m_text = "hello" }, new SE_actionDelay());
        var list = TestGame.Find<SE_ActionListPanel>();
        var bar = TestGame.Find<bar_shoucangList>();
        list.OnShouCangClicked();
        Assert.True(File.Exists(Persistent("sc.byte")));
        TestGame.Frames(0.1f);
        var quick = Assert.Single(bar.m_list.GetComponentsInChildren<StoryShouCangItem>());
        Assert.Equal("1", quick.m_text.text);

        quick.OnClicked();    // inserted after the selected action
        var actions = StoryEditor.Instance.EditData.ActionList;
        Assert.Equal(3, actions.Count);
        Assert.Equal(SE_Config.ActionType.show_text, actions[1].actionType);
        Assert.NotEqual(actions[0].actionUUID, actions[1].actionUUID);

        // A favourite with an empty description is refused with a message; with "again" typed, the
        // favourites panel opens so one can be picked.
        list.m_descInput.text = "";
        list.OnAddShouCangClicked();
        Assert.Equal("请输入动作描述", StoryEditor.Instance._messagePanel.GetComponentInChildren<Text>().text);
        list.m_descInput.text = "again";
        list.OnAddShouCangClicked();
        StoryShouCangPanel panel = StoryEditor.Instance._storyShouCangPanel;
        Assert.True(panel.gameObject.activeSelf);
        panel.OnAddClicked();    // nothing picked
        Assert.Equal("先选择对象", StoryEditor.Instance._messagePanel.GetComponentInChildren<Text>().text);
        var row = Assert.Single(panel.m_list.GetComponentsInChildren<StoryShouCangItem>());
        // The row shows its number, the action type's name and the stored description, greet.
        Assert.Equal("1:显示文字    greet", row.m_text.text);
        // Picking the row and pressing Add closes the panel and adds a copy that takes the typed
        // description, again, while keeping the stored text hello.
        row.OnClicked();
        panel.OnAddClicked();
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal("again", actions[3].desc);
        Assert.Equal("hello", ((SE_actionShowText)actions[3]).m_text);

        // The panel is opened for picking with an empty callback and used to delete the favourite;
        // afterwards both lists are empty, and reloading from file gives none.
        StoryEditor.Instance.GetActionShouCang(a => { });
        TestGame.Frames(0.1f);
        panel.m_list.GetComponentInChildren<StoryShouCangItem>().OnClicked();
        panel.OnDelClicked();
        TestGame.Frames(0.1f);
        Assert.Empty(panel.m_list.GetComponentsInChildren<StoryShouCangItem>());
        Assert.Empty(bar.m_list.GetComponentsInChildren<StoryShouCangItem>());
        StoryEditor.Instance.InitActionShouCang();
        Assert.Empty(StoryEditor.Instance.m_ActionShouCang);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void EffectFavouritesAreNamedSavedAndAddedToAnotherList()
    {
        Edit(new SE_actionShowImage { uuid = 1001 });
        var edit = TestGame.Find<Pro_ShowImage>().m_effectPanel;
        var move = AddEffect<se_moveToEffectPanel>(edit, storyBaseEffect.EffectType.moveTo);
        move.xText.text = "77";
        move.OnOkClicked();
        // The move effect's favourite button asks for a name, given as slide, and writes
        // effect_sc.byte.
        edit.m_list.GetComponentInChildren<se_effectItem>().OnShouCangClicked();
        StoryEditor.Instance._inputPanel.m_input.text = "slide";
        StoryEditor.Instance._inputPanel.OnOkClicked();
        Assert.True(File.Exists(Persistent("effect_sc.byte")));

        edit.m_effectType.value = 10;    // the favourites entry
        edit.OnAddEffectClicked();
        StoryShouCangPanel panel = StoryEditor.Instance._storyShouCangPanel;
        var row = Assert.Single(panel.m_list.GetComponentsInChildren<StoryShouCangItem>());
        // The row shows the number, the name in brackets and the effect type's name; adding it
        // appends a copy with x 77 as a separate object.
        Assert.Equal("1:(slide)移动到目标位置", row.m_text.text);
        row.OnClicked();
        panel.OnAddClicked();
        var effects = ((SE_actionShowImage)StoryEditor.Instance.EditData.ActionList[0]).m_effects;
        Assert.Equal(2, effects.Count);
        Assert.Equal(77, ((storyMoveToEffect)effects[1]).x);
        Assert.NotSame(effects[0], effects[1]);

        // Opening the favourites panel again and cancelling adds nothing.
        edit.OnAddEffectClicked();
        panel.OnCancelClicked();
        Assert.Equal(2, effects.Count);
        TestGame.AssertNoErrors();
    }
}
