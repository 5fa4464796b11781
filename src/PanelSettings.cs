using UnityEngine;
using System;

public class PanelSettings : _PanelBase {
	
	//EVENTS
	public static Action<bool> OnPlayerHideEvent;
	public static Action<int> OnPlayerChangedEvent;
	public static Action<int> OnPlayerRosterUnlockedEvent;
	
	/// <summary>
	/// The player is moved out of sight while settings are shown, and back when they close.
	/// </summary>
	public override void PrepareEnablePanel(bool instant) {
		if (OnPlayerHideEvent != null)
			OnPlayerHideEvent(true);
	}
	
	public override void PrepareDisablePanel(bool instant) {
		if (OnPlayerHideEvent != null)
			OnPlayerHideEvent(false);
	}
}
