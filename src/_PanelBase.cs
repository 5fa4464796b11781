using UnityEngine;

/// <summary>
/// Base of every UI panel. Panels without behaviour of their own use it as it is; the others override
/// the Initialize and Prepare hooks.
/// </summary>
public class _PanelBase : MonoBehaviour {
	
	void Awake() {
		InitializePanel();
	}
	
	public virtual void InitializePanel() {}
	
	/// <summary>
	/// The panel is turned on first, so PrepareEnablePanel can start coroutines on it.
	/// </summary>
	public void Enable(bool instant = false) {
		gameObject.SetActive(true);
		PrepareEnablePanel(instant);
	}
	
	public void Disable(bool instant = false) {
		PrepareDisablePanel(instant);
		gameObject.SetActive(false);
	}
	
	public virtual void PrepareEnablePanel(bool instant) {}
	
	public virtual void PrepareDisablePanel(bool instant) {}
}
