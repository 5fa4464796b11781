/// <summary>
/// One character slot of the settings panel; its flags are read from the save data each time.
/// </summary>
public class PanelSettingsPlayer
{
	private int _index;
	
	public PanelSettingsPlayer(int index)
	{
		_index = index;
	}
	
	public int Index { get { return _index; } }
	
	public bool Selected { get { return GameManager.SaveData.PlayerSelected == _index; } }
	
	public bool Locked { get { return !GameManager.SaveData.IsPlayerUnlocked(_index); } }
}
