using UnityEngine;

public class PanelPopup : _PanelBase {
	
	public delegate void PopupCallback(bool confirm);
	
	//EDITOR
	public UILabel labelTitle;
	public UILabel labelInfo;
	//REFERENCES
	private PopupCallback _callback;
	
	public void ShowPopup(string titleKey, string infoKey, PopupCallback callback) {
		labelTitle.text = Localization.Get(titleKey);
		labelInfo.text = Localization.Get(infoKey);
		_callback = callback;
	}
	
	/// <summary>
	/// Answers the popup: it is hidden through the UIManager first, then the callback hears the answer
	/// once.
	/// </summary>
	public void OnButton_Override(bool confirm) {
		UIManager.Instance.HidePopup(false);
		PopupCallback callback = _callback;
		_callback = null;
		if (callback != null) {
			callback(confirm);
		}
	}
}
