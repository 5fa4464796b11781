using UnityEngine;
using System;

public class PanelHUD : _PanelBase {
	
	//EVENTS
	public static Action<PlayerBonus.BonusType, float> OnBonusActivatedEvent;
	
	//EDITOR
	public UILabel labelScore;
	public UIWidget widgetBonus;
	public int widthBonus;
	
	public override void InitializePanel() {
		OnBonusActivatedEvent += OnBonusActivated;
		ScoreManager.OnScoreChangedEvent += OnScoreChanged;
	}
	
	void OnDestroy() {
		OnBonusActivatedEvent -= OnBonusActivated;
		ScoreManager.OnScoreChangedEvent -= OnScoreChanged;
	}
	
	/// <summary>
	/// The score may have changed while the HUD was hidden, so it is shown again on every enable.
	/// </summary>
	public override void PrepareEnablePanel(bool instant) {
		OnScoreChanged(ScoreManager.Instance.Score);
	}
	
	private void OnScoreChanged(int score) {
		labelScore.text = score.ToString();
	}
	
	/// <summary>
	/// The bonus bar starts full and drains to nothing over the bonus's duration.
	/// </summary>
	private void OnBonusActivated(PlayerBonus.BonusType type, float duration) {
		widgetBonus.width = widthBonus;
		TweenWidth.Begin(widgetBonus, duration, 0);
	}
}
