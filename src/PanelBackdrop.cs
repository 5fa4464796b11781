/*
 * Exposes the backdrop panel through a static Instance, set only when InitializePanel runs, and
 * tweens its sprite's alpha over a duration.
 */
using UnityEngine;

public class PanelBackdrop : _PanelBase {
	
	//EDITOR
	public GameObject spriteBkg;
	//REFERENCES
	private static PanelBackdrop _instance;
	
	public static PanelBackdrop Instance { get { return _instance; } }
	
	public override void InitializePanel() {
		_instance = this;
	}
	
	public void SetPanelAlpha(float alpha, float duration = 0.5f) {
		TweenAlpha.Begin(spriteBkg, duration, alpha);
	}
}
