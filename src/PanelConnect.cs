/*
 * Shows a localized connection message on a label that pulses in alpha, or clears the label when
 * given an empty string.
 */
using UnityEngine;

public class PanelConnect : _PanelBase {
	
	//EDITOR
	public UILabel labelInfo;
	
	public void ShowConnecting(string info) {
		if (info != string.Empty) {
			labelInfo.text = Localization.Get(info);
			labelInfo.alpha = 1;
			TweenAlpha.Begin(labelInfo.gameObject, 1f, 0.25f).style = UITweener.Style.PingPong;
		} else {
			labelInfo.text = string.Empty;
		}
	}
}
