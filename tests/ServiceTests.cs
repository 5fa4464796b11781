/*
 * Covers what surrounds a run: the encrypted save and its reload, unlocks from the config, sign-in
 * with leaderboard and achievements, ads, purchases and restores, and posts with and without a
 * screenshot. The save test reuses one folder across three boots; the others start fresh.
 */
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;
using ReportError = AchievementManager.ReportError;

public class ServiceTests
{
	const string Roster1 = "com.welderix.roborotor.roster1";

	static PanelPopup Popup { get { return Game.Panel("PanelPopup").GetComponent<PanelPopup>(); } }

	[Fact]
	public void ScoresAreSavedEncryptedAndLoadedAtTheNextStart()
	{
		string data = Game.NewFolder();
		Game.Boot(data);
		PlayerSaveData save = GameManager.SaveData;
		// SetHighScore answers true only for a new best. 30 then 10 keeps 30, and the total sums
		// both to 40.
		Assert.True(save.SetHighScore(30));
		Assert.False(save.SetHighScore(10));
		save.PlayerSelected = 2;
		save.CheckUnlocks();
		save.Save();
		byte[] file = File.ReadAllBytes(Path.Combine(data, PlayerSaveData.SAVE_LOCATION));
		// The file on disk must not show the field name as plain text, yet it decrypts to JSON
		// holding the score.
		Assert.DoesNotContain("scoreHigh", System.Text.Encoding.ASCII.GetString(file));
		Assert.Contains("\"scoreHigh\":30", FileEncryption.Decryption(file));

		// Booting again from the same folder restores the high score, total, chosen player and
		// unlocks, and spawns Player2.
		Game.Boot(data);
		Assert.Equal(30, GameManager.SaveData.HighScore);
		Assert.Equal(40, GameManager.SaveData.TotalScore);
		Assert.Equal(2, GameManager.SaveData.PlayerSelected);
		Assert.Equal("Player2", Game.Player.name);
		Assert.Equal(new[] { 1, 2 }, GameManager.SaveData.PlayerUnlocks);

		// A three-byte file that will not load counts as no save: defaults return and a Load
		// Failed warning is logged.
		File.WriteAllBytes(Path.Combine(data, PlayerSaveData.SAVE_LOCATION), new byte[] { 1, 2, 3 });
		Game.Boot(data);
		Assert.Equal(0, GameManager.SaveData.HighScore);
		Assert.Equal("Player1", Game.Player.name);
		Assert.Contains(Debug.Lines, l => l.StartsWith("Warning: Load Failed"));
	}

	[Fact]
	public void UnlocksFollowTheConfig()
	{
		Game.Boot();
		PlayerSaveData save = GameManager.SaveData;
		// With nothing earned, player 2 is next. A high score of 80 unlocks 2 and 4 but not 3,
		// after which 3 is next and a second check unlocks nothing.
		Assert.Equal(2, save.GetNextUnlock().index);
		save.SetHighScore(80);
		Assert.True(save.CheckUnlocks());
		Assert.True(save.IsPlayerUnlocked(4));
		Assert.False(save.IsPlayerUnlocked(3));
		Assert.Equal(3, save.GetNextUnlock().index);
		Assert.False(save.CheckUnlocks());
		// Calling UnlockAll twice appends each missing player only once, after those already held,
		// and leaves the roster flag unset.
		save.UnlockAll();
		save.UnlockAll();
		Assert.Equal(new[] { 1, 2, 4, 3, 5, 6, 7 }, save.PlayerUnlocks);
		Assert.Null(save.GetNextUnlock());
		Assert.False(save.PlayerUnlockAll);

		// On a fresh boot, the roster unlock alone adds all seven players and sets the flag.
		Game.Boot();
		GameManager.SaveData.UnlockPlayerRoster(0);
		Assert.Equal(Enumerable.Range(1, 7), GameManager.SaveData.PlayerUnlocks.OrderBy(i => i));
		Assert.True(GameManager.SaveData.PlayerUnlockAll);
	}

	[Fact]
	public void ZeroRequirementsNeverUnlockAndTheRosterFlagIsSetRegardless()
	{
		Game.Boot();
		PlayerSaveData save = GameManager.SaveData;
		// The config becomes one entry with no requirement and one needing a total of 10. Only
		// player 9 unlocks, and listeners already see it unlocked when the event fires.
		GameManager.PersistentData.Unlocks = new[] { new Unlockable { index = 8 }, new Unlockable { index = 9, reqTotal = 10 } };
		bool heardUnlocked = false;
		System.Action<Unlockable> listener = u => heardUnlocked = save.IsPlayerUnlocked(u.index);
		PlayerSaveData.OnPlayerUnlockedEvent += listener;
		save.SetHighScore(1000);
		save.CheckUnlocks();
		PlayerSaveData.OnPlayerUnlockedEvent -= listener;
		Assert.Equal(new[] { 1, 9 }, save.PlayerUnlocks);
		Assert.True(heardUnlocked);
		// With this config, UnlockPlayerRoster adds nothing yet still sets the roster flag.
		save.UnlockPlayerRoster(5);
		Assert.Equal(new[] { 1, 9 }, save.PlayerUnlocks);
		Assert.True(save.PlayerUnlockAll);
	}

	[Fact]
	public void PlayGamesSignInLeaderboardAndAchievements()
	{
		// Boots by hand so achievements can be called before startup ends, when they answer
		// UNINITIALIZED.
		Application.persistentDataPath = Game.NewFolder();
		Scene.Boot();
		Assert.Equal(ReportError.UNINITIALIZED, AchievementManager.ReportAllAchievements());
		Game.RunUntil(() => GameManager.State == GameManager.GameState.MENU);
		// In the menu but not signed in, reports answer OFFLINE and the leaderboard will not open.
		Assert.Equal(ReportError.OFFLINE, AchievementManager.ReportLeaderboardScore(5));
		Assert.False(AchievementManager.ShowLeaderboardUI());

		GameManager.SaveData.SetHighScore(40);
		GameManager.SaveData.CheckUnlocks();
		bool? answer = null;
		AchievementManager.Instance.AuthenticateUser(ok => answer = ok);
		Assert.True(Game.Panel("PanelConnect").activeSelf);
		Assert.Equal("Connecting to Google Play...", Game.Panel("PanelConnect").GetComponent<PanelConnect>().labelInfo.text);
		// Sign-in succeeds within 0.6 s and closes the connect panel. The high score of 40 reaches
		// the leaderboard and one achievement is reported.
		Engine.Run(0.6f);
		Assert.True(answer);
		Assert.False(Game.Panel("PanelConnect").activeSelf);
		Assert.Equal(40, PlayGameServices.scores[AchievementManager.LEADERBOARD_ID]);
		Assert.Equal(new[] { "YOUR_ACHIEVEMENT_ID_2" }, PlayGameServices.achievements);
		int answers = 0;
		// A second sign-in while already signed in answers true exactly once.
		AchievementManager.Instance.AuthenticateUser(ok => answers += ok ? 1 : 10);
		Engine.Run(1f);
		Assert.Equal(1, answers);
		Assert.True(AchievementManager.ShowLeaderboardUI());
		Assert.Equal(AchievementManager.LEADERBOARD_ID, PlayGameServices.leaderboardShown);
		// Once signed in, a report returns NULL and the new score replaces the old one.
		Assert.Equal(ReportError.NULL, AchievementManager.ReportLeaderboardScore(50));
		Assert.Equal(50, PlayGameServices.scores[AchievementManager.LEADERBOARD_ID]);
	}

	[Fact]
	public void SignInWithNoAnswerFailsAfterTheTimeout()
	{
		Game.Boot();
		// With the service unreachable, sign-in waits about 10 s: no answer at 9.9 s, then false
		// and a closed panel by 10.1 s.
		PlayGameServices.reachable = false;
		bool? answer = null;
		AchievementManager.Instance.AuthenticateUser(ok => answer = ok);
		Engine.Run(9.9f);
		Assert.Null(answer);
		Assert.True(Game.Panel("PanelConnect").activeSelf);
		Engine.Run(0.2f);
		Assert.False(answer);
		Assert.False(Game.Panel("PanelConnect").activeSelf);
	}

	[Fact]
	public void AdsAreCachedOnceAndAShownAdStopsTimeUntilClosed()
	{
		Game.Boot();
		// Caching logs exactly once. An interstitial may show only after some time has passed,
		// which 15 s satisfies.
		AdManager.CacheAd_ChartboostAd(CBLocation.GameOver);
		Assert.Single(Debug.Lines, l => l == "Caching Ad - Chartboost: GameOver");
		Assert.False(AdManager.CanShowInterstitial());
		Engine.Run(15f);
		Assert.True(AdManager.CanShowInterstitial());
		// A shown ad holds time at 0 until it closes. Closing restores time, caches the location
		// again and blocks the next ad.
		AdManager.ShowAd_ChartboostAd(CBLocation.GameOver);
		Assert.Equal("GameOver", Chartboost.showing);
		Assert.Equal(0f, Time.timeScale);
		Engine.Run(1f);
		Assert.Equal(0f, Time.timeScale);
		Chartboost.closeInterstitial();
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Chartboost.hasCachedInterstitial("GameOver"));
		Assert.False(AdManager.CanShowInterstitial());
		// While that block lasts, the Pause location is not shown but is cached.
		AdManager.ShowAd_ChartboostAd(CBLocation.Pause);
		Assert.Null(Chartboost.showing);
		Assert.True(Chartboost.hasCachedInterstitial("Pause"));
	}

	[Fact]
	public void PurchasesAgainstBillingThatAnswersUnpaid()
	{
		Game.Boot();
		// The roster product is tier 1 and purchases are reported available.
		IAP.Data product = IAP.GetIAPDataForID(Roster1);
		Assert.Equal(Roster1, product.ProductID);
		Assert.Equal(1, product.Tier);
		Assert.True(IAP.IAPAvailable);
		Assert.Equal("YOUR_GOOGLE_PLAY_LICENSE_KEY", GoogleIAB.publicKey);

		// Billing answers unpaid, so both an unknown and a known product end in the not-available
		// popup, with no connect panel, no purchase in progress and no unlock.
		IAP.PurchaseIAP("com.example.unknown");
		Assert.Equal("The store is not available right now.", Popup.labelInfo.text);
		Popup.OnButton_Override(false);
		IAP.PurchaseIAP(Roster1);
		Assert.Equal("The store is not available right now.", Popup.labelInfo.text);
		Assert.False(Game.Panel("PanelConnect").activeSelf);
		Assert.False(IAP.IAPActive);
		Assert.False(GameManager.SaveData.PlayerUnlockAll);
		Popup.OnButton_Override(false);
		IAP.RestoreIAP();
		Assert.Equal("There are no purchases to restore.", Popup.labelInfo.text);
		Popup.OnButton_Override(false);

		// Once billing lists the roster as owned, reinit and restore unlock every player, write
		// the save and log a Store Restore event.
		GoogleIAB.addOwnedProduct(Roster1);
		IAP.ReinitIAP();
		IAP.RestoreIAP();
		Assert.Equal("Your purchases have been restored.", Popup.labelInfo.text);
		Assert.True(GameManager.SaveData.PlayerUnlockAll);
		Assert.True(GameManager.SaveData.IsPlayerUnlocked(7));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, PlayerSaveData.SAVE_LOCATION)));
		Assert.Equal("Store Restore", FlurryAnalytics.events.Last().Key);
		Assert.False(IAP.IAPActive);
	}

	[Fact]
	public void TwitterSignInAndPostsWithAndWithoutTheScreenshot()
	{
		Game.Boot();
		// Posting before sign-in fails.
		Assert.False(SocialManager.PostTwitter("Scored 5"));
		bool? signedIn = null;
		SocialManager.AuthenticateTwitter(ok => signedIn = ok);
		Assert.True(signedIn);
		Assert.True(SocialManager.PostTwitter("Scored 5"));
		// The store link is appended to the status, and no image is attached without a screenshot.
		Assert.Equal("Scored 5 http://play.google.com/store/apps/details?id=com.welderix.roborotor", TwitterAndroid.lastStatus);
		Assert.Null(TwitterAndroid.lastImage);

		// A captured screenshot is on disk after one step. The next post attaches it, reports
		// success and deletes the file.
		SocialManager.CaptureScreenshot();
		Engine.Step();
		string shot = Path.Combine(Application.persistentDataPath, SocialManager.SCREENSHOT_NAME);
		Assert.True(File.Exists(shot));
		bool? posted = null;
		Assert.True(SocialManager.PostTwitter("Again", ok => posted = ok));
		Assert.NotEmpty(TwitterAndroid.lastImage);
		Assert.True(posted);
		Assert.False(File.Exists(shot));
	}
}
