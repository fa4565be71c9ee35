/*
 * Edits a title action made of two texts (speaker and title) and three images (background, inner
 * image and head icon), each mirrored into the show panel's title preview. An image path starting
 * with "ani_" is treated as a folder of numbered frames, which are loaded in order and cycled by
 * OnUpdate; any other path loads a single texture. Clicking an element turns on its highlight
 * object, and that highlight is the only record of the selection: OnExtProSaved writes the
 * extra-property editor's values into whichever element is lit. SetData must run before any
 * handler, since all of them read m_data.
 */
using System.Collections.Generic;
using CxLanguage;
using UnityEngine;
using UnityEngine.UI;

public class Pro_CreateTitle : Pro_BaseAction
{
	public RawImage m_bg;

	public RawImage m_inerImage;

	public RawImage m_head;

	public InputField m_speeker;

	public InputField m_title;

	/// <summary>
	/// Highlight objects, one per element; hideLights turns them all off before a click handler
	/// turns one on, so after a click at most one is active.
	/// </summary>
	public GameObject m_ltBG;

	public GameObject m_ltInerImage;

	public GameObject m_ltHead;

	public GameObject m_ltSpeeker;

	public GameObject m_ltTitle;

	private SE_actionTitle m_data;

	/// <summary>
	/// Time built up toward the next background frame; _bg_imageIndex is the current frame, and an
	/// empty list means a still image. The head (_image...) and inner (_inerimage...) animations
	/// use the same trio of fields.
	/// </summary>
	private float _bgImageDelay;

	private int _bg_imageIndex;

	private List<Texture2D> _bg_imageList = new List<Texture2D>();

	private float _imageDelay;

	private int _imageIndex;

	private List<Texture2D> _imageList = new List<Texture2D>();

	private float _inerimageDelay;

	private int _inerimageIndex;

	private List<Texture2D> _inerimageList = new List<Texture2D>();

	public override void SetData(SE_BaseAction actionData)
	{
		base.SetData(actionData);
		m_data = (actionData as SE_actionTitle);
		// From this data version on, text is stored by language id, so the displayed text is
		// reloaded from the language table, replacing the stored m_text.
		if (StoryData.s_currentVersion >= StoryData.V_language)
		{
			m_data.m_speeker.m_text = CxLanguage_Editor.Instance.GetText(m_data.m_speeker.m_lanID);
			m_data.m_title.m_text = CxLanguage_Editor.Instance.GetText(m_data.m_title.m_lanID);
		}
		// Starts with no element selected, so a stale highlight from the previous action cannot
		// steer OnExtProSaved.
		hideLights();
		m_speeker.text = m_data.m_speeker.m_text;
		m_title.text = m_data.m_title.m_text;
		// The frames of the title shown before are dropped, so OnUpdate does not show them here.
		_bg_imageList.Clear();
		_inerimageList.Clear();
		_imageList.Clear();
		// The "ani_" prefix chooses the frame-folder loader; otherwise a single image is loaded.
		if (!m_data.m_bgImage.path.StartsWith("ani_"))
		{
			InitWithBGImage();
		}
		else
		{
			InitWithBGImages();
		}
		if (!m_data.m_inerImage.path.StartsWith("ani_"))
		{
			InitInerWithImage();
		}
		else
		{
			InitInerWithImages();
		}
		if (!m_data.m_headIcon.path.StartsWith("ani_"))
		{
			InitWithImage();
		}
		else
		{
			InitWithImages();
		}
		if (m_showPanel != null && !StoryEditor.Instance.Review)
		{
			m_showPanel.ShowTitle(m_data);
		}
		EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
	}

	private void hideLights()
	{
		m_ltBG.SetActive(false);
		m_ltHead.SetActive(false);
		m_ltSpeeker.SetActive(false);
		m_ltTitle.SetActive(false);
		m_ltInerImage.SetActive(false);
	}

	/// <summary>
	/// GetImage's callback sets the new path and reloads. OnBGItemClicked is called once GetImage
	/// returns, whether or not the callback has run by then.
	/// </summary>
	public void OnBGImageClicked()
	{
		if (!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		StoryEditor.Instance.GetImage(delegate(string str, int w, int h)
		{
			m_data.m_bgImage.path = str;
			// The old frames are cleared first so OnUpdate stops cycling them over the new image;
			// an empty path goes to the single-image loader, not the frame loader.
			_bg_imageList.Clear();
			if (!string.IsNullOrEmpty(str))
			{
				if (!m_data.m_bgImage.path.StartsWith("ani_"))
				{
					InitWithBGImage();
				}
				else
				{
					InitWithBGImages();
				}
			}
			else
			{
				InitWithBGImage();
			}
			if (m_showPanel != null)
			{
				m_showPanel.ShowTitle(m_data);
			}
		});
		OnBGItemClicked();
	}

	/// <summary>
	/// Clears bounds and the extra-property target, then, if the preview has a title item, outlines
	/// its background and points the editor at it. Rotation z is truncated to int, and no Text is
	/// passed because an image has no font settings.
	/// </summary>
	public void OnBGItemClicked()
	{
		if (StoryEditor.Instance.checkEditAble)
		{
			hideLights();
			m_ltBG.SetActive(true);
			EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
			EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, null, 0, null);
			if (m_showPanel != null && m_showPanel.m_titleItem != null)
			{
				EventDispatcher.Broadcast(EventName.EV_SEShowBount, m_showPanel.m_titleItem.m_bg.name);
				EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, m_showPanel.m_titleItem.m_bg.RT, (int)m_data.m_bgImage.rotate.z, null);
			}
		}
	}

	/// <summary>
	/// Same flow as OnBGImageClicked, for the inner image and its frame list.
	/// </summary>
	public void OnInerImageClicked()
	{
		if (!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		StoryEditor.Instance.GetImage(delegate(string str, int w, int h)
		{
			m_data.m_inerImage.path = str;
			_inerimageList.Clear();
			if (!string.IsNullOrEmpty(str))
			{
				if (!m_data.m_inerImage.path.StartsWith("ani_"))
				{
					InitInerWithImage();
				}
				else
				{
					InitInerWithImages();
				}
			}
			else
			{
				InitInerWithImage();
			}
			if (m_showPanel != null)
			{
				m_showPanel.ShowTitle(m_data);
			}
		});
		OnInerItemClicked();
	}

	public void OnInerItemClicked()
	{
		if (StoryEditor.Instance.checkEditAble)
		{
			hideLights();
			m_ltInerImage.SetActive(true);
			EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
			EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, null, 0, null);
			if (m_showPanel != null && m_showPanel.m_titleItem != null)
			{
				EventDispatcher.Broadcast(EventName.EV_SEShowBount, m_showPanel.m_titleItem.m_inerImage.name);
				EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, m_showPanel.m_titleItem.m_inerImage.RT, (int)m_data.m_inerImage.rotate.z, null);
			}
		}
	}

	/// <summary>
	/// Same flow as OnBGImageClicked, for the head icon and _imageList.
	/// </summary>
	public void OnHeadImageClicked()
	{
		if (!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		StoryEditor.Instance.GetImage(delegate(string str, int w, int h)
		{
			m_data.m_headIcon.path = str;
			_imageList.Clear();
			if (!string.IsNullOrEmpty(str))
			{
				if (!m_data.m_headIcon.path.StartsWith("ani_"))
				{
					InitWithImage();
				}
				else
				{
					InitWithImages();
				}
			}
			else
			{
				InitWithImage();
			}
			if (m_showPanel != null)
			{
				m_showPanel.ShowTitle(m_data);
			}
		});
		OnHeadItemClicked();
	}

	public void OnHeadItemClicked()
	{
		if (StoryEditor.Instance.checkEditAble)
		{
			hideLights();
			m_ltHead.SetActive(true);
			EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
			EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, null, 0, null);
			if (m_showPanel != null && m_showPanel.m_titleItem != null)
			{
				EventDispatcher.Broadcast(EventName.EV_SEShowBount, m_showPanel.m_titleItem.m_head.name);
				EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, m_showPanel.m_titleItem.m_head.RT, (int)m_data.m_headIcon.rotate.z, null);
			}
		}
	}

	public void OnSpeekerEditEnd()
	{
		if (StoryEditor.Instance.checkEditAble)
		{
			m_data.m_speeker.m_text = m_speeker.text;
			// PrivateChange returns the language id that now holds the edited text, and that id is
			// stored back on the data.
			m_data.m_speeker.m_lanID = CxLanguage_Editor.Instance.PrivateChange(m_data.m_speeker.m_lanID, m_data.m_speeker.m_text);
			if (m_showPanel != null)
			{
				m_showPanel.ShowTitle(m_data);
			}
			OnSpeekerClicked();
		}
	}

	public void OnSpeekerClicked()
	{
		if (StoryEditor.Instance.checkEditAble)
		{
			hideLights();
			m_ltSpeeker.SetActive(true);
			EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
			EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, null, 0, null);
			if (m_showPanel != null && m_showPanel.m_titleItem != null)
			{
				EventDispatcher.Broadcast(EventName.EV_SEShowBount, m_showPanel.m_titleItem.m_speeker.name);
				// The preview's Text is passed so the editor can also change font settings.
				EventDispatcher.Broadcast(EventName.EV_SEShowExtPro, m_showPanel.m_titleItem.m_speeker.RT, (int)m_data.m_speeker.rotate.z, m_showPanel.m_titleItem.m_speeker.m_text);
			}
		}
	}

	public void OnTitleEditEnd()
	{
		if (StoryEditor.Instance.checkEditAble)
		{
			m_data.m_title.m_text = m_title.text;
			m_data.m_title.m_lanID = CxLanguage_Editor.Instance.PrivateChange(m_data.m_title.m_lanID, m_data.m_title.m_text);
			if (m_showPanel != null)
			{
				m_showPanel.ShowTitle(m_data);
			}
			OnTitleClicked();
		}
	}

	/// <summary>
	/// Every edit is already written to m_data as it happens, so saving only needs to finish.
	/// </summary>
	public void OnSaved()
	{
		SaveFinished();
	}

	public void OnTitleClicked()
	{
		if (StoryEditor.Instance.checkEditAble)
		{
			hideLights();
			m_ltTitle.SetActive(true);
			EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
			EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, null, 0, null);
			if (m_showPanel != null && m_showPanel.m_titleItem != null)
			{
				EventDispatcher.Broadcast(EventName.EV_SEShowBount, m_showPanel.m_titleItem.m_title.name);
				EventDispatcher.Broadcast(EventName.EV_SEShowExtPro, m_showPanel.m_titleItem.m_title.RT, (int)m_data.m_title.rotate.z, m_showPanel.m_titleItem.m_title.m_text);
			}
		}
	}

	/// <summary>
	/// Writes to the first lit element in this order: background, inner image, head, speaker,
	/// title. Images get position, scale, rotation and size; the two texts also get font size,
	/// color, name and alignment. With no highlight active, nothing is written.
	/// </summary>
	public override void OnExtProSaved(StoryExtralPanel panel)
	{
		base.OnExtProSaved(panel);
		if (m_ltBG.activeSelf)
		{
			m_data.m_bgImage.pos = panel.GetPos();
			m_data.m_bgImage.scale = panel.GetScale();
			m_data.m_bgImage.rotate = panel.GetRotate();
			m_data.m_bgImage.size = panel.GetSize();
		}
		else if (m_ltInerImage.activeSelf)
		{
			m_data.m_inerImage.pos = panel.GetPos();
			m_data.m_inerImage.scale = panel.GetScale();
			m_data.m_inerImage.rotate = panel.GetRotate();
			m_data.m_inerImage.size = panel.GetSize();
		}
		else if (m_ltHead.activeSelf)
		{
			m_data.m_headIcon.pos = panel.GetPos();
			m_data.m_headIcon.scale = panel.GetScale();
			m_data.m_headIcon.rotate = panel.GetRotate();
			m_data.m_headIcon.size = panel.GetSize();
		}
		else if (m_ltSpeeker.activeSelf)
		{
			m_data.m_speeker.pos = panel.GetPos();
			m_data.m_speeker.scale = panel.GetScale();
			m_data.m_speeker.rotate = panel.GetRotate();
			m_data.m_speeker.size = panel.GetSize();
			m_data.m_speeker.fontSize = panel.GetFontSize();
			m_data.m_speeker.fontColor = panel.GetFontColor();
			m_data.m_speeker.font = panel.GetFontName();
			// The panel's alignment value is stored as its int value.
			m_data.m_speeker.m_fontAl = (int)panel.m_al;
		}
		else if (m_ltTitle.activeSelf)
		{
			m_data.m_title.pos = panel.GetPos();
			m_data.m_title.scale = panel.GetScale();
			m_data.m_title.rotate = panel.GetRotate();
			m_data.m_title.size = panel.GetSize();
			m_data.m_title.fontSize = panel.GetFontSize();
			m_data.m_title.fontColor = panel.GetFontColor();
			m_data.m_title.font = panel.GetFontName();
			m_data.m_title.m_fontAl = (int)panel.m_al;
		}
	}

	/// <summary>
	/// Loads "Game/image/&lt;path&gt;/1", "/2" and so on until a load returns null, and setting
	/// index to 0 ends the loop; with frames 1 to 3 present the list holds 3 and the load of 4
	/// stops it. The first frame is shown and the animation restarts. With no frames, the texture
	/// becomes null.
	/// </summary>
	private void InitWithBGImages()
	{
		string baseName = "Game/image/" + m_data.m_bgImage.path + "/";
		int index = 1;
		while (index > 0)
		{
			Texture2D frame = ResourceManager.Instance.LoadResource<Texture2D>(baseName + index);
			if (frame == null)
			{
				index = 0;
				continue;
			}
			index++;
			_bg_imageList.Add(frame);
		}
		if (_bg_imageList.Count > 0)
		{
			m_bg.texture = _bg_imageList[0];
			if (m_bg.texture != null)
			{
				// Fits the aspect ratio with the longer side at scale 1: a 200x100 texture gives
				// (1, 0.5) and a 100x200 one gives (0.5, 1); a square falls to the else branch and
				// gets (1, 1).
				if (m_bg.texture.width > m_bg.texture.height)
				{
					m_bg.rectTransform.localScale = new Vector2(1f, (float)m_bg.texture.height / m_bg.texture.width);
				}
				else
				{
					m_bg.rectTransform.localScale = new Vector2((float)m_bg.texture.width / m_bg.texture.height, 1f);
				}
			}
			_bgImageDelay = 0f;
			_bg_imageIndex = 0;
		}
		else
		{
			m_bg.texture = null;
		}
	}

	/// <summary>
	/// If the load returns null, the texture is cleared and the previous scale is kept.
	/// </summary>
	private void InitWithBGImage()
	{
		m_bg.texture = ResourceManager.Instance.LoadResource<Texture2D>("Game/image/" + m_data.m_bgImage.path);
		if (m_bg.texture != null)
		{
			if (m_bg.texture.width > m_bg.texture.height)
			{
				m_bg.rectTransform.localScale = new Vector2(1f, (float)m_bg.texture.height / m_bg.texture.width);
			}
			else
			{
				m_bg.rectTransform.localScale = new Vector2((float)m_bg.texture.width / m_bg.texture.height, 1f);
			}
		}
	}

	/// <summary>
	/// Same frame-folder loading as InitWithBGImages, for the head icon.
	/// </summary>
	private void InitWithImages()
	{
		string baseName = "Game/image/" + m_data.m_headIcon.path + "/";
		int index = 1;
		while (index > 0)
		{
			Texture2D frame = ResourceManager.Instance.LoadResource<Texture2D>(baseName + index);
			if (frame == null)
			{
				index = 0;
				continue;
			}
			index++;
			_imageList.Add(frame);
		}
		if (_imageList.Count > 0)
		{
			m_head.texture = _imageList[0];
			if (m_head.texture != null)
			{
				if (m_head.texture.width > m_head.texture.height)
				{
					m_head.rectTransform.localScale = new Vector2(1f, (float)m_head.texture.height / m_head.texture.width);
				}
				else
				{
					m_head.rectTransform.localScale = new Vector2((float)m_head.texture.width / m_head.texture.height, 1f);
				}
			}
			_imageDelay = 0f;
			_imageIndex = 0;
		}
		else
		{
			m_head.texture = null;
		}
	}

	private void InitWithImage()
	{
		m_head.texture = ResourceManager.Instance.LoadResource<Texture2D>("Game/image/" + m_data.m_headIcon.path);
		if (m_head.texture != null)
		{
			if (m_head.texture.width > m_head.texture.height)
			{
				m_head.rectTransform.localScale = new Vector2(1f, (float)m_head.texture.height / m_head.texture.width);
			}
			else
			{
				m_head.rectTransform.localScale = new Vector2((float)m_head.texture.width / m_head.texture.height, 1f);
			}
		}
	}

	/// <summary>
	/// Same frame-folder loading as InitWithBGImages, for the inner image.
	/// </summary>
	private void InitInerWithImages()
	{
		string baseName = "Game/image/" + m_data.m_inerImage.path + "/";
		int index = 1;
		while (index > 0)
		{
			Texture2D frame = ResourceManager.Instance.LoadResource<Texture2D>(baseName + index);
			if (frame == null)
			{
				index = 0;
				continue;
			}
			index++;
			_inerimageList.Add(frame);
		}
		if (_inerimageList.Count > 0)
		{
			m_inerImage.texture = _inerimageList[0];
			if (m_inerImage.texture != null)
			{
				if (m_inerImage.texture.width > m_inerImage.texture.height)
				{
					m_inerImage.rectTransform.localScale = new Vector2(1f, (float)m_inerImage.texture.height / m_inerImage.texture.width);
				}
				else
				{
					m_inerImage.rectTransform.localScale = new Vector2((float)m_inerImage.texture.width / m_inerImage.texture.height, 1f);
				}
			}
			_inerimageDelay = 0f;
			_inerimageIndex = 0;
		}
		else
		{
			m_inerImage.texture = null;
		}
	}

	private void InitInerWithImage()
	{
		m_inerImage.texture = ResourceManager.Instance.LoadResource<Texture2D>("Game/image/" + m_data.m_inerImage.path);
		if (m_inerImage.texture != null)
		{
			if (m_inerImage.texture.width > m_inerImage.texture.height)
			{
				m_inerImage.rectTransform.localScale = new Vector2(1f, (float)m_inerImage.texture.height / m_inerImage.texture.width);
			}
			else
			{
				m_inerImage.rectTransform.localScale = new Vector2((float)m_inerImage.texture.width / m_inerImage.texture.height, 1f);
			}
		}
	}

	/// <summary>
	/// Frames advance every third of a second; the while loop catches up after a long frame, e.g.
	/// 0.7 s steps two frames.
	/// </summary>
	public override void OnUpdate()
	{
		base.OnUpdate();
		if (_imageList.Count > 0)
		{
			_imageDelay += Time.deltaTime;
			while (_imageDelay > 0.33333334f)
			{
				_imageDelay -= 0.33333334f;
				_imageIndex++;
			}
			// Wraps the frame number, e.g. 3 frames and index 4 gives frame 1. The scale is not
			// recomputed here, so every frame keeps the first frame's aspect fit.
			_imageIndex %= _imageList.Count;
			m_head.texture = _imageList[_imageIndex];
		}
		if (_bg_imageList.Count > 0)
		{
			_bgImageDelay += Time.deltaTime;
			while (_bgImageDelay > 0.33333334f)
			{
				_bgImageDelay -= 0.33333334f;
				_bg_imageIndex++;
			}
			_bg_imageIndex %= _bg_imageList.Count;
			m_bg.texture = _bg_imageList[_bg_imageIndex];
		}
		if (_inerimageList.Count > 0)
		{
			_inerimageDelay += Time.deltaTime;
			while (_inerimageDelay > 0.33333334f)
			{
				_inerimageDelay -= 0.33333334f;
				_inerimageIndex++;
			}
			_inerimageIndex %= _inerimageList.Count;
			m_inerImage.texture = _inerimageList[_inerimageIndex];
		}
	}
}
