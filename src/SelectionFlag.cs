/*
 * A chainable bit set: each Show method sets one of four bits and returns this instance, and the
 * matching is property tests that bit.
 */
using UnityEngine;

public class SelectionFlag {
	public const int state = 1;
	public const int flag = 1 << 1;
	public const int action = 1 << 2;
	public const int relation = 1 << 3;

	/// <summary>
	/// Starts at zero, so nothing is shown until a Show call; no method clears bits.
	/// </summary>
	int m_value;

	public SelectionFlag ShowState() {
		m_value |= state;
		return this;
	}
	public bool isShowState {
		get { 
			return (m_value & state) > 0;
		}
	}
		
	public SelectionFlag ShowFlag() {
		m_value |= flag;
		return this;
	}
	public bool isShowFlag {
		get { 
			return (m_value & flag) > 0;
		}
	}

	public SelectionFlag ShowAction() {
		m_value |= action;
		return this;
	}
	public bool isShowAction {
		get {
			return (m_value & action) > 0;
		}
	}

	public SelectionFlag ShowRelation() {
		m_value |= relation;
		return this;
	}
	public bool isShowRelation {
		get {
			return (m_value & relation) > 0;
		}
	}
}
