// One test a feature, played through the host's commands as a user would.
using System.Linq;
using Torrobex.Game;
using Torrobex.Lantevia;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class FeatureTests
{
	/// <summary>
	/// Each path starts at a screen's object and walks child names. Category entries and guess
	/// cards are spawned copies of a prefab, so their names carry the "(Clone)" suffix.
	/// </summary>
	const string Featured = "UICategory/featuredSVParent/UICategoryEntry(Clone)";
	const string Locked = "UICategory/lockedSVParent/UICategoryEntry(Clone)";
	const string Card = "UIGameSolo/cardGuessParent/UICardGuess(Clone)";

	[Fact]
	public void TheGameStartsOnThePartyCategories()
	{
		// A fresh install has to show every configured party category in the three scroll lists,
		// each exactly once. Both sides are sorted before comparing, so order does not matter but
		// a missing or doubled title fails. The gem label must start at zero.
		Play.Start();
		string[] shown = new[] { "featuredSVParent", "unlockedSVParent", "lockedSVParent" }.SelectMany(Play.Titles).ToArray();
		Assert.True(UIMgr.IsOpen("UICategory"));
		Assert.Equal(CategoriesConfig.Instance.categories.Select(c => c.name).OrderBy(n => n), shown.OrderBy(n => n));
		Assert.Equal("0", Play.Text("UICategory/LabelGem"));
	}

	[Fact]
	public void HelpPlaysTheMovieAndSettingsAndStoreOpenAndClose()
	{
		Play.Start();
		// The help button has to log playback of the intro movie named in GameConfig.
		Assert.Contains("[movie] " + GameConfig.Instance.partyIntroMovie, Play.Log("click UICategory/BtnHelp"));
		// Each pair is a button on the category screen and the screen it opens. The half-second
		// waits give the screen time to open, and then to close, before the checks.
		foreach (var (button, screen) in new[] { ("BtnSettings", "UISettings"), ("storeBtn", "UIStore") })
		{
			Play.Run("click UICategory/" + button, "wait 0.5");
			Assert.True(Play.Visible(screen + "/BtnClose"));
			Play.Run("click " + screen + "/BtnClose", "wait 0.5");
			Assert.False(UIMgr.IsOpen(screen));
		}
	}

	[Fact]
	public void TheTabsSwitchBetweenPartyAndSoloLists()
	{
		Play.Start();
		// Registering switches the category screen to the Solo tab, so the first featured entry is
		// the solo category Fruits. After tapping the inactive party button, that same slot shows
		// Animals.
		Play.Register();
		Assert.True(Play.Visible("UICategory/soloBtnActive"));
		Assert.Equal("Fruits", Play.Text(Featured + "/title"));
		Play.Run("click UICategory/partyBtnInactive");
		Assert.True(Play.Visible("UICategory/partyBtnActive"));
		Assert.Equal("Animals", Play.Text(Featured + "/title"));
	}

	[Fact]
	public void ALockedCategoryIsRefusedWithTooFewGemsAndUnlockedWithEnough()
	{
		// A fresh install has 0 gems while Jobs costs 100, so Yes is refused with the OK box.
		// BuyJobs then adds 200 and pays 100, leaving 100. The locked list ends up empty, so Jobs
		// was its only entry.
		Play.Start();
		Play.Run("click " + Locked, "wait 0.5");
		Assert.Equal("Unlock Jobs for 100 Gems?", Play.Text("UIMsgBoxYesNo/textMessage"));
		Assert.Equal(new[] { "Yes", "No" }, new[] { Play.Text("UIMsgBoxYesNo/textYes"), Play.Text("UIMsgBoxYesNo/textNo") });
		Play.Run("click UIMsgBoxYesNo/textYes", "wait 0.5");
		Assert.Equal("Not enough Gems to unlock Jobs.", Play.Text("UIMsgBoxOK/textMessage"));
		Assert.Equal("OK", Play.Text("UIMsgBoxOK/textButton"));
		Play.Run("click UIMsgBoxOK/textButton", "wait 0.5");
		BuyJobs();
		Assert.Empty(Play.Titles("lockedSVParent"));
		Assert.Contains("Jobs", Play.Titles("unlockedSVParent"));
		Assert.Equal("100", Play.Text("UICategory/LabelGem"));
	}

	// Takes 200 gems from the cheat panel and buys Jobs for 100.
	static void BuyJobs()
	{
		Play.Run("activate UICategory/UICheat on", "click UICategory/UICheat/BtnIncGems", "click UICategory/UICheat/BtnIncGems",
			"click " + Locked, "wait 0.5", "click UIMsgBoxYesNo/textYes", "wait 0.5");
	}

	[Fact]
	public void ACategoryBoughtWithGemsOpensTheMockAd()
	{
		Play.Start();
		BuyJobs();
		// Once bought, Jobs moves to the unlocked list, and this path must name an entry titled
		// Jobs. Opening it has to show the mock ad, not ask again to unlock it.
		const string jobs = "UICategory/unlockedSVParent/UICategoryEntry(Clone)#3";
		Assert.Equal("Jobs", Play.Text(jobs + "/title"));
		Play.Run("click " + jobs, "wait 0.5");
		Assert.True(Play.Visible("UIMockAd"));
		Assert.False(UIMgr.IsOpen("UIMsgBoxYesNo"));
	}

	[Fact]
	public void ACategoryGoesThroughTheMockAdIntoARound()
	{
		Play.Start();
		// Choosing a category shows the mock ad first. Dismissing it closes the ad, hides the
		// category screen and shows the game screen's forehead prompt.
		Play.Run("click " + Featured, "wait 0.5");
		Assert.True(Play.Visible("UIMockAd"));
		Play.Run("click UIMockAd/BtnDismiss", "wait 0.5");
		Assert.False(UIMgr.IsOpen("UIMockAd"));
		Assert.False(Play.Visible("UICategory"));
		Assert.True(Play.Visible("UIGame/setForehead"));
	}

	[Fact]
	public void APartyRoundScoresTheWordsTiltedToTheFloor()
	{
		Play.Start();
		// Levelling the phone (tilt 0 0 0) and waiting 4.5 s leaves the ready countdown at 1. One
		// more second starts recording and shows a word from the first party category.
		Play.Run("click " + Featured, "click UIMockAd/BtnDismiss", "tilt 0 0 0", "wait 4.5");
		Assert.Equal("1", Play.Text("UIGame/setReady/textReadyCountdown"));
		Play.Run("wait 1");
		Assert.True(Play.Visible("UIGame/recordingIcon"));
		string word = Play.Text("UIGame/setGameProper/textGuess");
		Assert.Contains(word, CategoriesConfig.Instance.categories[0].words);
		// Tilting 0 0 1 scores the word, and levelling again brings a different word. Tilting 0 0
		// -1 passes instead.
		Play.Run("tilt 0 0 1", "wait 0.5");
		Assert.True(Play.Visible("UIGame/setCorrect"));
		Play.Run("tilt 0 0 0", "wait 1");
		Assert.NotEqual(word, Play.Text("UIGame/setGameProper/textGuess"));
		Play.Run("tilt 0 0 -1", "wait 0.5");
		Assert.True(Play.Visible("UIGame/setPass"));
		Play.Run("tilt 0 0 0", "wait 30");
		// The timer is checked against a range, not one value, because the seconds spent on the
		// earlier tilts are counted as well.
		Assert.InRange(int.Parse(Play.Text("UIGame/setGameProper/textGameTimer")), 25, 30);
		// Another 31 s ends the round and stops recording. Four seconds later the score reads 1:
		// only the 0 0 1 tilt counted, not the pass.
		Play.Run("wait 31");
		Assert.True(Play.Visible("UIGame/setTimeUp"));
		Assert.False(Play.Visible("UIGame/recordingIcon"));
		Play.Run("wait 4");
		Assert.Equal("Score: 1", Play.Text("UIMsgBoxOK/textMessage"));
		Play.Run("click UIMsgBoxOK/textButton", "wait 0.5");
		Assert.True(Play.Visible("UICategory/partyBtnActive"));
	}

	[Fact]
	public void ASoloRoundJudgesSwipesAndDealsTheBoxCard()
	{
		Play.Start();
		Play.Register();
		BoxConfig box = BoxConfig.Instance;
		float chance = box.boxChance;
		// A box chance of 1 makes the box card appear on every run. The old value goes back in
		// finally, because BoxConfig.Instance is shared with the other tests.
		box.boxChance = 1;
		try
		{
			Play.Run("click " + Featured, "click UIMockAd/BtnDismiss", "wait 5.5");
			Assert.Equal("Fruits", Play.Text("UIGameSolo/textCategoryTitle"));
			CategorySolo fruits = CategoriesConfig.Instance.categoriesSolo[0];
			// Looks up the shown word among the Fruits items and returns a swipe that answers
			// right or wrong. Up means the word belongs. For example, right=false on a word that
			// belongs gives down, and on one that does not it gives up.
			string Swipe(bool right)
			{
				bool belongs = fruits.items.First(i => i.guess == Play.Text(Card + "/textGuess")).belongsInCategory;
				return "swipe UIGameSolo/touchTrigger " + (belongs == right ? "up" : "down");
			}
			Play.Run(Swipe(false), "wait 0.3");
			Assert.True(Play.Visible("UIGameSolo/setWrong"));
			// A finger put down while the next card comes in, and lifted where it was, answers nothing.
			void Touch(EventTriggerType type)
			{
				// Fires the trigger's own callbacks, so press and release both land at three
				// quarters of the screen height with no movement between them.
				foreach (var e in Play.Find("UIGameSolo/touchTrigger").GetComponent<EventTrigger>().triggers.Where(e => e.eventID == type).ToArray())
					e.callback.Invoke(new PointerEventData { position = new Vector2(0, Screen.height * 0.75f) });
			}
			Touch(EventTriggerType.PointerDown);
			Play.Run("wait 1");
			GameObject entered = Play.Find(Card);
			Touch(EventTriggerType.PointerUp);
			Play.Run("wait 1");
			// The card must still be the same object, so the release did not count as a swipe.
			Assert.Same(entered, Play.Find(Card));
			// The first three correct answers show no box icon, and the fourth card carries it.
			// Swiping that card right lights boxIconOn.
			for (int i = 0; i < 3; i++)
			{
				Assert.False(Play.Find(Card + "/boxIcon").activeSelf);
				Play.Run(Swipe(true), "wait 0.3");
				Assert.True(Play.Visible("UIGameSolo/setCorrect"));
				Play.Run("wait 1");
			}
			Assert.True(Play.Find(Card + "/boxIcon").activeSelf);
			Play.Run(Swipe(true), "wait 1.2");
			Assert.True(Play.Visible("UIGameSolo/boxIconOn"));
			GameObject card = Play.Find(Card);
			// The Up Arrow key has to move on to a new card as well. Sixty more seconds end the
			// round and open the mystery box screen.
			Play.Run("key UpArrow");
			Assert.NotSame(card, Play.Find(Card));
			Play.Run("wait 60");
			Assert.True(Play.Visible("UIMysteryBox"));
		}
		finally
		{
			box.boxChance = chance;
		}
	}

	[Theory]
	[InlineData("UIGame", "partyBtnActive")]
	[InlineData("UIGameSolo", "soloBtnActive")]
	public void EscapeAsksToQuitAndYesReturnsToTheCategories(string round, string tab)
	{
		Play.Start();
		// Only the solo round needs registration. At 56 s in, the round is far enough along that
		// quitting logs stopping the low-time loop sound.
		if (round == "UIGameSolo")
			Play.Register();
		Play.Run("click " + Featured, "click UIMockAd/BtnDismiss", "tilt 0 0 0", "wait 56", "key Escape");
		Assert.True(Play.Visible(round + "/setConfirmQuit"));
		Play.Run("click " + round + "/setConfirmQuit/BtnNo");
		Assert.False(Play.Visible(round + "/setConfirmQuit"));
		// Escape opens the confirm again, and Yes has to stop the low-time loop and the camera,
		// close the round and return to the category screen with that round's tab active.
		string log = Play.Log("key Escape", "click " + round + "/setConfirmQuit/BtnYes", "wait 0.5");
		Assert.Contains("[audio] stop Audio/SFX/TimeLowLoop", log);
		Assert.Contains("[camera] stop", log);
		Assert.False(UIMgr.IsOpen(round));
		Assert.True(Play.Visible("UICategory/" + tab));
	}

	[Fact]
	public void TheMysteryBoxAddsItsGemsAndClosesOnASecondTap()
	{
		Play.Start();
		Play.Run("activate UICategory/UICheat on", "click UICategory/UICheat/BtnShowMbox", "wait 0.5");
		// The gems stay hidden until the first tap on the box. The label is the amount followed by
		// "Gem" when it is 1, or "Gems" otherwise.
		Assert.False(Play.Visible("UIMysteryBox/gemObject"));
		Play.Run("click UIMysteryBox/boxObject", "wait 1");
		string reward = Play.Text("UIMysteryBox/gemObject/rewardLabel");
		int amount = int.Parse(reward.Split(' ')[0]);
		Assert.Equal(amount == 1 ? "Gem" : "Gems", reward.Split(' ')[1]);
		Assert.True(Play.Visible("UIMysteryBox/gemObject/rewardLabel"));
		Play.Run("click UIMysteryBox/boxObject", "wait 1");
		// The second tap closes the box. Since the balance started at 0, the gem label afterwards
		// equals the amount shown.
		Assert.False(UIMgr.IsOpen("UIMysteryBox"));
		Assert.True(Play.Visible("UICategory"));
		Assert.Equal(amount.ToString(), Play.Text("UICategory/LabelGem"));
	}

	[Fact]
	public void APaidPlayersMysteryBoxHoldsARealPrize()
	{
		Play.Start();
		Play.Register();
		// Paid is set only after registering, so this player's box holds a real prize.
		Play.Server.Paid = true;
		Play.Run("activate UICategory/UICheat on", "click UICategory/UICheat/BtnShowMbox", "wait 0.5", "click UIMysteryBox/boxObject", "wait 1");
		const string prize = "UIMysteryBox/realPrizeObject/";
		Assert.All(new[] { "realPrizeText", "realPrizeHeaderText", "realPrizeImage" }, part => Assert.True(Play.Visible(prize + part)));
		Assert.StartsWith("You got a prize", Play.Text(prize + "realPrizeText"));
		// The header repeats the gem reward label after a line break.
		Assert.Equal("You won a prize\n" + Play.Text("UIMysteryBox/gemObject/rewardLabel"), Play.Text(prize + "realPrizeHeaderText"));
		Assert.EndsWith("/prize.png", Play.Find(prize + "realPrizeImage").GetComponent<UnityEngine.UI.Image>().sprite.name);
		Play.Run("click UIMysteryBox/boxObject", "wait 1");
		Assert.False(UIMgr.IsOpen("UIMysteryBox"));
	}

	[Fact]
	public void AnInAppSubscriberClaimsTheGemsTheServerSent()
	{
		Play.OpenSubscribeScreen();
		// Paid is set before the in-app button is pressed, so the subscription succeeds.
		Play.Server.Paid = true;
		Play.Run("click UILantevia/subscribeInApp/BtnInApp", "wait 1");
		Assert.True(LanteviaSDK.IsSubscribed());
		Play.Run("click UILantevia/subscribeSuccess/BtnOK", "wait 1");
		Assert.True(Play.Visible("UICategory/claimGemsBtn"));
		int sent = int.Parse(Play.Text("UICategory/claimGemsBtn/claimGemsBtnText"));
		Assert.True(sent > 0);
		Play.Run("click UICategory/claimGemsBtn", "wait 0.5");
		// The claim screen uses "Gem" only for 1. Confirming on a zero balance leaves the label
		// equal to what was sent, and the claim button then hides.
		Assert.Equal(sent + " " + (sent > 1 ? "Gems" : "Gem"), Play.Text("UIClaimGems/gemAmtLabel"));
		Play.Run("click UIClaimGems/BtnConfirm", "wait 1");
		Assert.Equal(sent.ToString(), Play.Text("UICategory/LabelGem"));
		Assert.False(Play.Visible("UICategory/claimGemsBtn"));
	}

	[Fact]
	public void TheGateRegistersWithTheSmsCode()
	{
		Play.Start();
		// The short number must produce no server request at all. The next number is refused as an
		// unsupported network.
		Play.EnterMIN("0917123");
		Assert.DoesNotContain("Lantevia http", Play.Log("click UILantevia/enterMIN/btnSubmit", "wait 1"));
		Play.Run("type UILantevia/enterMIN/input 09991234567", "click UILantevia/enterMIN/btnSubmit", "wait 1");
		Assert.Equal("Sorry, your mobile network is not supported.", Play.Text("UILantevia/msgOK/textMsg"));
		Play.Run("click UILantevia/msgOK/BtnOK", "wait 1");
		string min = Play.NewMIN();
		Play.Run("type UILantevia/enterMIN/input " + min, "click UILantevia/enterMIN/btnSubmit", "wait 1");
		// Resend has to log another SMS to the same number.
		Assert.Contains("SMS to " + min, Play.Log("click UILantevia/enterVCode/BtnResend", "wait 1"));
		// Picks whichever of 0000 and 1111 differs from the real code, so this attempt can never
		// match.
		Play.EnterCode(Play.Server.SmsCodes[min] == "0000" ? "1111" : "0000");
		Assert.Equal("The verification code is wrong. Please try again.", Play.Text("UILantevia/msgOK/textMsg"));
		Play.Run("click UILantevia/msgOK/BtnOK", "wait 1");
		Play.EnterCode(Play.Server.SmsCodes[min]);
		Assert.False(UIMgr.IsOpen("UILantevia"));
		Assert.Equal(min, LanteviaSDK.GetPlayerID());

		// Registered but unpaid: choosing Solo again, and after a restart, reaches the subscribe screen.
		Play.Run("click UICategory/partyBtnInactive", "click UICategory/soloBtnInactive", "wait 1");
		Assert.True(Play.Visible("UILantevia/subscribeInApp"));
		Play.Start(newInstall: false);
		Play.Run("click UICategory/soloBtnInactive", "wait 1");
		Assert.True(Play.Visible("UILantevia/subscribeInApp"));
	}

	[Fact]
	public void TheSubscribeScreenAnswersUnpaid()
	{
		Play.OpenSubscribeScreen();
		// The redeem button is disabled until a code is typed, and disabled again after the
		// unknown code is rejected. Submitting keeps the screen open, and the in-app attempt
		// fails.
		var redeem = Play.Find("UILantevia/subscribeInApp/redeemCodeBtn").GetComponent<UnityEngine.UI.Button>();
		Assert.False(redeem.interactable);
		Play.Run("click UILantevia/subscribeInApp/BtnSubmit", "wait 1");
		Assert.True(Play.Visible("UILantevia/subscribeInApp"));
		Play.Run("click UILantevia/subscribeInApp/BtnInApp", "wait 1");
		Assert.Equal("Subscription failed. Try again.", Play.Text("UILantevia/subscribeInApp/errorMsgText"));
		Play.Run("type UILantevia/subscribeInApp/redeemCodeField NOSUCHCODE");
		Assert.True(redeem.interactable);
		Play.Run("click UILantevia/subscribeInApp/redeemCodeBtn", "wait 1");
		Assert.Equal("Invalid code.", Play.Text("UILantevia/subscribeInApp/errorMsgText"));
		Assert.False(redeem.interactable);
		Assert.False(LanteviaSDK.IsSubscribed());
	}

	[Fact]
	public void FacebookLinksOnceAcrossPlayers()
	{
		// Each call is a fresh install with a new number that links Facebook. FBHelper signs in
		// the same local user every time, so the second number is refused and keeps no Facebook
		// id.
		void LinkAsANewPlayer()
		{
			Play.Start();
			Play.EnterMIN(Play.NewMIN());
			Play.Run("activate UILantevia/facebook on", "click UILantevia/facebook/BtnFB", "wait 1");
		}
		LinkAsANewPlayer();
		Assert.Equal(FBHelper.CurrentUser.userId, LanteviaSDK.GetFBID());
		LinkAsANewPlayer();
		Assert.Equal("Mobile number already linked to a facebook profile.", Play.Text("UIMsgBoxOK/textMessage"));
		Assert.Null(LanteviaSDK.GetFBID());
	}

	[Fact]
	public void TheCheatPanelOpensScreensAndChangesGemsAndGates()
	{
		Play.Start();
		Play.Register();
		Play.Run("activate UICategory/UICheat on");
		// Counts the OpenUI buttons, inactive ones included.
		Assert.Equal(12, Play.Find("UICategory/UICheat").GetComponentsInChildren<UnityEngine.UI.Button>(true).Count(b => b.name.StartsWith("OpenUI")));
		Play.Run("click UICategory/UICheat/BtnIncGems", "click UICategory/UICheat/buttonsParent/OpenUIUISettings", "wait 0.5");
		Assert.True(Play.Visible("UISettings"));
		Assert.Equal("100", Play.Text("UICategory/LabelGem"));
		// Reset gems brings the balance back to 0, and reset gates clears the UILantevia gate.
		Play.Run("click UISettings/BtnClose", "wait 0.5", "click UICategory/UICheat/BtnResetGems", "click UICategory/UICheat/BtnResetGates");
		Assert.Equal("0", Play.Text("UICategory/LabelGem"));
		Assert.False(PlayerData.HasPassedGate("UILantevia"));
		Play.Run("click UICategory/UICheat/BtnShowMboxReal", "wait 0.5");
		Assert.True(Play.Visible("UIMysteryBox"));
		Assert.False(Play.Visible("UICategory"));
		// Tapping the real-prize box has to play the real reward sound.
		Assert.Contains("[audio] play Audio/SFX/BoxRealReward", Play.Log("click UIMysteryBox/boxObject", "wait 1"));
	}

	[Fact]
	public void GemsCategoriesAndThePlayerAreKeptAfterARestart()
	{
		Play.Start();
		string min = Play.Register();
		Play.Run("click UICategory/partyBtnInactive");
		BuyJobs();
		// Restarting without a new install keeps the 100 gems left after buying Jobs, keeps Jobs
		// unlocked and keeps the player id.
		Play.Start(newInstall: false);
		Assert.Equal("100", Play.Text("UICategory/LabelGem"));
		Assert.Contains("Jobs", Play.Titles("unlockedSVParent"));
		Assert.Equal(min, LanteviaSDK.GetPlayerID());
	}

	[Fact]
	public void AnInvalidSessionForgetsThePlayerAndRestarts()
	{
		Play.Start();
		Play.EnterMIN(Play.NewMIN());
		// The restart comes after only EnterMIN, and choosing Solo then reports an expired
		// session.
		Play.Start(newInstall: false);
		Play.Run("click UICategory/soloBtnInactive", "wait 1");
		Assert.Equal("Your session has expired. Please register again.", Play.Text("UILantevia/msgOK/textMsg"));
		GameMgr before = GameMgr.Instance;
		Play.Run("click UILantevia/msgOK/BtnOK", "wait 1");
		Assert.Null(LanteviaSDK.GetPlayerID());
		// A different GameMgr instance shows that the game restarted, and the player id is
		// cleared.
		Assert.NotSame(before, GameMgr.Instance);
		Assert.False(UIMgr.IsOpen("UILantevia"));
		Assert.True(Play.Visible("UICategory"));
	}
}
