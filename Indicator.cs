/*
 * Shows which quest kinds point at a location. Type is a set of bit flags that callers combine
 * with OR. The colour and sprite depend only on the MainQuest bit, and the label lists a localized
 * name for each set bit.
 */
using UnityEngine;

public class Indicator : MonoBehaviour {
	/// <summary>
	/// Each value is a distinct bit, so MainQuest | Task is 5 and both names are shown.
	/// </summary>
	public enum Type {
		None      = 0x00000,
		MainQuest = 0x00001,
		SideQuest = 0x00002,
		Task      = 0x00004
	}
	public UILabel label;
	public UISprite background;
	public UISprite artefact;
	private Type _currentType = Type.None;

	/// <summary>
	/// Set by Location.HideIndicator while the fade-out runs. The next read of CurrentType then
	/// returns None, so flags shown before the hide are not carried over. Set clears it again.
	/// </summary>
	public bool reset = false;

	private Color gold = NGUIText.ParseColor("ff9c00");
	private Color bronze = NGUIText.ParseColor("dd8b5c");

	public Type CurrentType {
		get {
			if (reset) {
				_currentType = Type.None;
			}
			return _currentType;
		}
		private set {
			_currentType = value;
		}
	}
	
	public void Set(Type type) {
		reset = false;
		CurrentType = type;
		SetColor(type);
		SetLabel(type);
	}
	
	private void SetColor(Type type) {
		// Gold whenever MainQuest is among the flags; for example, SideQuest | Task gives bronze.
		bool isGold = (type & Type.MainQuest) == Type.MainQuest;
		background.color = isGold ? gold : bronze;
		label.color = isGold ? gold : bronze;
		artefact.spriteName = isGold ? "Location-Gold" : "Location-Bronze";
	}
	
	private void SetLabel(Type type) {
		if (type == Type.None) {
			label.text = string.Empty;
			return;
		}
		
		System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
		if ((type & Type.MainQuest) == Type.MainQuest) {
			list.Add(DynamicLocalization.Localize("IndicatorMain"));
		}
		if ((type & Type.SideQuest) == Type.SideQuest) {
			list.Add(DynamicLocalization.Localize("IndicatorSide"));
		}
		if ((type & Type.Task) == Type.Task) {
			list.Add(DynamicLocalization.Localize("IndicatorTask"));
		}
		
		// For example, MainQuest | Task gives "<main>, <task>" in flag order.
		label.text = string.Join(", ", list.ToArray());
	}
}
