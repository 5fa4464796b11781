using UnityEngine;

public class PanelVignette : _PanelBase {
	
	//EDITOR
	public UIWidget widgetSplash;
	public UIWidget widgetFlash;
	//REFERENCES
	private static PanelVignette _instance;
	
	public static PanelVignette Instance { get { return _instance; } }
	
	/// <summary>
	/// Like the backdrop, the instance is set once the panel is first shown.
	/// </summary>
	public override void InitializePanel() {
		_instance = this;
	}
	
	public void ShowSplash(UIManager.UIState state) {
		TweenAlpha.Begin(widgetSplash.gameObject, 0.5f, 1f);
	}
	
	public void HideSplash(UIManager.UIState state) {
		TweenAlpha.Begin(widgetSplash.gameObject, 0.5f, 0f);
	}
	
	/// <summary>
	/// The flash starts at full alpha and fades out over a second.
	/// </summary>
	public void PlayFlash(UIManager.UIState state) {
		widgetFlash.alpha = 1f;
		TweenAlpha.Begin(widgetFlash.gameObject, 1f, 0f);
	}
}
