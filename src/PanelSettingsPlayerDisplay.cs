/*
 * Drives one tile on the player settings screen, showing either a single player option or an "all
 * players" entry. SetPlayerIndex binds a PanelSettingsPlayer and shows its sprites, then applies
 * its selection and lock state through Select and Lock. SetPlayerAll shows the label instead and
 * colours it from the save data. Select and Lock read the bound player, so they need a non-null
 * player set first.
 */
using UnityEngine;
using System;

public class PanelSettingsPlayerDisplay : MonoBehaviour {
	
	//CONST
	private const string SPRITE_PLAYER = "Settings_Player";
	/// <summary>
	/// Appended after the player index, so index 3 locked gives "Settings_Player3_Locked".
	/// </summary>
	private const string SPRITE_PLAYER_LOCKED = "_Locked";
	private const string SPRITE_BKG = "Settings_BKG";
	private const string SPRITE_BKG_LOCKED = "Settings_BKG_Locked";

	//EDITOR
	public UILabel labelPlayer;
	public UISprite spritePlayer;
	public UISprite spriteBkg;
	public UISprite spriteBorder;
	//REFERENCES
	private PanelSettingsPlayer _player;
	
	//ACCESSORS
	public PanelSettingsPlayer Player { get { return _player; } }
	
	/// <summary>
	/// A null player hides the tile; a non-null one re-enables it and refreshes border colour and
	/// sprites.
	/// </summary>
	public void SetPlayerIndex(PanelSettingsPlayer player) {
		_player = player;
		labelPlayer.enabled = false;
		spritePlayer.enabled = true;
		spriteBkg.enabled = true;
		if (_player != null) {
			if (!gameObject.activeSelf) {
				gameObject.SetActive(true);
			}
			Select(_player.Selected);
			Lock(_player.Locked);
		} else {
			gameObject.SetActive(false);
		}
	}
	
	public void SetPlayerAll() {
		labelPlayer.enabled = true;
		spritePlayer.enabled = false;
		spriteBkg.enabled = false;
		labelPlayer.color = GameManager.SaveData.PlayerUnlockAll ? UIManager.ColorSelected : Color.white;
		spriteBorder.color = GameManager.SaveData.PlayerUnlockAll ? UIManager.ColorSelected : UIManager.ColorDefault;
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
	}
	
	public void Select(bool select) {
		// Selection takes priority, so a selected locked player still gets the selected colour;
		// only unselected locked players get the disabled colour.
		spriteBorder.color = select ? UIManager.ColorSelected : (_player.Locked ? UIManager.ColorDisabled : UIManager.ColorDefault);
	}
	
	public void Lock(bool locked) {
		if (locked) {
			spritePlayer.spriteName = SPRITE_PLAYER + _player.Index + SPRITE_PLAYER_LOCKED;
			spriteBkg.spriteName = SPRITE_BKG_LOCKED;
		} else {
			spritePlayer.spriteName = SPRITE_PLAYER + _player.Index;
			spriteBkg.spriteName = SPRITE_BKG;
		}
		// Resizes the sprite widget to the newly chosen sprite, since locked and unlocked sprites
		// may differ in size.
		spritePlayer.MakePixelPerfect();
	}
}
