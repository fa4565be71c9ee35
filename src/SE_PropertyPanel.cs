/*
 * Holds one Pro_BaseAction panel per action type. ShowProperty activates the panels whose m_type
 * matches the action and hides the rest. Extended-property saves go to the first active panel, and
 * ResetProperty re-applies each active panel's stored m_baseData.
 */
using UnityEngine;
using System.Collections.Generic;

public class SE_PropertyPanel : MonoBehaviour {
	public List<Pro_BaseAction> m_proPanels = new List<Pro_BaseAction>();

	public void Init () {
		for (int i = 0; i < m_proPanels.Count;i++) {
			if (m_proPanels [i] != null) {
				m_proPanels [i].gameObject.SetActive (false);
			}
		}
	}

	void Awake () {
		for (int i = 0; i < m_proPanels.Count;i++) {
			if (m_proPanels [i] != null) {
				m_proPanels [i].gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Only the first active panel in list order receives the save.
	/// </summary>
	public void OnExtProSaved (StoryExtralPanel panel) {
		for (int i = 0; i < m_proPanels.Count;i++) {
			if (m_proPanels [i] != null && m_proPanels[i].gameObject.activeSelf) {
				m_proPanels [i].OnExtProSaved (panel);
				break;
			}
		}
	}

	public void ResetProperty() {
		for (int i = 0; i < m_proPanels.Count;i++) {
			if (m_proPanels [i] != null && m_proPanels[i].gameObject.activeSelf) {
				m_proPanels [i].SetData (m_proPanels[i].m_baseData);
			}
		}
	}

	/// <summary>
	/// Every panel with a matching type is shown and filled, and the panel itself is activated only
	/// on a match. Null entries are skipped.
	/// </summary>
	public void ShowProperty(SE_BaseAction data) {
		for (int i = 0; i < m_proPanels.Count;i++) {
			if (m_proPanels [i] != null) {
				if (m_proPanels [i].m_type == data.actionType) {
					gameObject.SetActive (true);
					m_proPanels [i].gameObject.SetActive (true);
					m_proPanels [i].SetData (data);
				} else {
					if (m_proPanels [i].gameObject.activeSelf) {
						m_proPanels [i].gameObject.SetActive (false);
					}
				}
			}
		}
	}
}
