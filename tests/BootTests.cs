/*
 * Boots the game from a fresh folder and checks the menu it settles in: the panels, pooled units
 * and bonuses, ad and review setup, and the music. It then times the first background lightning.
 */
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void StartReachesTheMenuWithEverythingLoaded()
	{
		Game.Boot();
		Assert.Equal(UIManager.UIState.MENU, UIManager.State);
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(Game.Panel("PanelMenu").activeSelf);
		Assert.True(Game.Panel("PanelVignette").activeSelf);
		Assert.False(Game.Panel("PanelHUD").activeSelf);
		Assert.Equal(12, Game.Find("UIManager/UICamera").transform.childCount);
		Assert.Equal("Player1", Game.Player.name);
		// The pools are in a private field read by reflection: 12 unit types, for example 12 small
		// enemies but only 2 extra-large swarms.
		var pools = Game.Get<Dictionary<UnitManager.UnitType, List<UnitController>>>(UnitManager.Instance, "unitDict");
		Assert.Equal(12, pools.Count);
		Assert.Equal(12, pools[UnitManager.UnitType.ENEMY_SMALL].Count);
		Assert.Equal(2, pools[UnitManager.UnitType.ENEMY_SWARM_XLARGE].Count);
		Assert.Equal(2, Game.Get<Dictionary<PlayerBonus.BonusType, PlayerBonus>>(UnitManager.Instance, "bonusDict").Count);
		Assert.True(Chartboost.hasCachedInterstitial("GameOver"));
		Assert.True(AdMob.bannerShown);
		Assert.Equal("Enjoying the game?", EtceteraAndroid.reviewTitle);
		Assert.True(Game.Find("GameManager/AudioManager/Music_Source").GetComponent<AudioSource>().isPlaying);

		Animator background = BackgroundManager.Instance.anim;
		// There is no flash by 2.8 s, one top flash by 3.1 s, and the vignette is still lit.
		Engine.Run(2.8f);
		Assert.Empty(background.played);
		Engine.Run(0.3f);
		Assert.Equal(new[] { "Lightning_Top" }, background.played);
		Assert.InRange(PanelVignette.Instance.widgetFlash.alpha, 0.6f, 1f);
	}
}
