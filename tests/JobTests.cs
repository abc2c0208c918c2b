// One test a job, played through the host's commands as a user would.
using System.Linq;
using Torrobex.Game;
using Torrobex.Lantevia;
using UnityEngine;
using Xunit;

public class JobTests
{
	const string Featured = "UICategory/featuredSVParent/UICategoryEntry(Clone)";
	const string Locked = "UICategory/lockedSVParent/UICategoryEntry(Clone)";
	const string Card = "UIGameSolo/cardGuessParent/UICardGuess(Clone)";

	[Fact]
	public void TheGameStartsOnThePartyCategories()
	{
		Play.Start();
		string[] shown = new[] { "featuredSVParent", "unlockedSVParent", "lockedSVParent" }.SelectMany(Play.Titles).ToArray();
		Assert.True(UIMgr.IsOpen("UICategory"));
		Assert.Equal(CategoriesConfig.Instance.categories.Select(c => c.name).OrderBy(n => n), shown.OrderBy(n => n));
		Assert.Equal("0", Play.Text("UICategory/LabelGem"));
	}

	[Fact]
	public void TheTabsSwitchBetweenPartyAndSoloLists()
	{
		Play.Start();
		Play.Register();
		Assert.True(Play.Visible("UICategory/soloBtnActive"));
		Assert.Equal("Fruits", Play.Text(Featured + "/title"));
		Play.Run("send UICategory OnMultiplayerTab");
		Assert.True(Play.Visible("UICategory/partyBtnActive"));
		Assert.Equal("Animals", Play.Text(Featured + "/title"));
	}

	[Fact]
	public void ALockedCategoryIsRefusedWithTooFewGemsAndUnlockedWithEnough()
	{
		Play.Start();
		Play.Run("send " + Locked + " OnPick", "send UIMsgBoxYesNo OnButtonYes", "wait 0.5");
		Assert.Equal("Not enough Gems to unlock Jobs.", Play.Text("UIMsgBoxOK/textMessage"));
		Play.Run("send UIMsgBoxOK OnButtonClick", "activate UICategory/UICheat on", "send UICategory/UICheat OnIncGems 130",
			"send " + Locked + " OnPick", "send UIMsgBoxYesNo OnButtonYes", "wait 0.5");
		Assert.Empty(Play.Titles("lockedSVParent"));
		Assert.Contains("Jobs", Play.Titles("unlockedSVParent"));
		Assert.Equal("30", Play.Text("UICategory/LabelGem"));
	}

	[Fact]
	public void ACategoryGoesThroughTheMockAdIntoARound()
	{
		Play.Start();
		Play.Run("send " + Featured + " OnPick", "wait 0.5");
		Assert.True(Play.Visible("UIMockAd"));
		Play.Run("send UIMockAd OnDismiss", "wait 0.5");
		Assert.False(UIMgr.IsOpen("UIMockAd"));
		Assert.False(Play.Visible("UICategory"));
		Assert.True(Play.Visible("UIGame/setForehead"));
	}

	[Fact]
	public void APartyRoundScoresTheWordsTiltedToTheFloor()
	{
		Play.Start();
		Play.Run("send " + Featured + " OnPick", "send UIMockAd OnDismiss", "tilt 0 0 0", "wait 4.5");
		Assert.Equal("1", Play.Text("UIGame/setReady/textReadyCountdown"));
		Play.Run("wait 1");
		string word = Play.Text("UIGame/setGameProper/textGuess");
		Assert.Contains(word, CategoriesConfig.Instance.categories[0].words);
		Play.Run("tilt 0 0 1", "wait 0.5");
		Assert.True(Play.Visible("UIGame/setCorrect"));
		Play.Run("tilt 0 0 0", "wait 1");
		Assert.NotEqual(word, Play.Text("UIGame/setGameProper/textGuess"));
		Play.Run("tilt 0 0 -1", "wait 0.5");
		Assert.True(Play.Visible("UIGame/setPass"));
		Play.Run("tilt 0 0 0", "wait 30");
		Assert.InRange(int.Parse(Play.Text("UIGame/setGameProper/textGameTimer")), 25, 30);
		Play.Run("wait 35");
		Assert.Equal("Score: 1", Play.Text("UIMsgBoxOK/textMessage"));
		Play.Run("send UIMsgBoxOK OnButtonClick", "wait 0.5");
		Assert.True(Play.Visible("UICategory/partyBtnActive"));
	}

	[Fact]
	public void ASoloRoundJudgesSwipesAndDealsTheBoxCard()
	{
		Play.Start();
		Play.Register();
		BoxConfig box = BoxConfig.Instance;
		float chance = box.boxChance;
		box.boxChance = 1;
		try
		{
			Play.Run("send " + Featured + " OnPick", "send UIMockAd OnDismiss", "wait 5.5");
			Assert.Equal("Fruits", Play.Text("UIGameSolo/textCategoryTitle"));
			CategorySolo fruits = CategoriesConfig.Instance.categoriesSolo[0];
			string Swipe(bool right)
			{
				bool belongs = fruits.items.First(i => i.guess == Play.Text(Card + "/textGuess")).belongsInCategory;
				return "swipe UIGameSolo/touchTrigger " + (belongs == right ? "up" : "down");
			}
			Play.Run(Swipe(false), "wait 0.3");
			Assert.True(Play.Visible("UIGameSolo/setWrong"));
			Play.Run("wait 1");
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

	[Fact]
	public void EscapeAsksToQuitAndYesReturnsToTheCategories()
	{
		Play.Start();
		Play.Run("send " + Featured + " OnPick", "send UIMockAd OnDismiss", "tilt 0 0 0", "wait 4.5", "key Escape");
		Assert.True(Play.Visible("UIGame/setConfirmQuit"));
		Play.Run("send UIGame OnNo");
		Assert.False(Play.Visible("UIGame/setConfirmQuit"));
		Play.Run("key Escape", "send UIGame OnYes", "wait 0.5");
		Assert.False(UIMgr.IsOpen("UIGame"));
		Assert.True(Play.Visible("UICategory/partyBtnActive"));
	}

	[Fact]
	public void TheMysteryBoxAddsItsGemsAndClosesOnASecondTap()
	{
		Play.Start();
		Play.Run("activate UICategory/UICheat on", "send UICategory/UICheat OnShowMbox", "wait 0.5");
		string reward = Play.Text("UIMysteryBox/rewardLabel");
		int amount = int.Parse(reward.Split(' ')[0]);
		Assert.Equal(amount == 1 ? "Gem" : "Gems", reward.Split(' ')[1]);
		Play.Run("send UIMysteryBox OnTap", "wait 1");
		Assert.Equal(amount, PlayerData.GetGems());
		Play.Run("send UIMysteryBox OnTap", "wait 1");
		Assert.False(UIMgr.IsOpen("UIMysteryBox"));
		Assert.True(Play.Visible("UICategory"));
	}

	[Fact]
	public void AnInAppSubscriberClaimsTheGemsTheServerSent()
	{
		Play.OpenSubscribeScreen();
		Play.Server.Paid = true;
		Play.Run("send UILantevia/subscribe OnBtnInAppSub", "wait 1");
		Assert.True(LanteviaSDK.IsSubscribed());
		Play.Run("send UILantevia/subscribeSuccess OnBtnOK", "wait 1", "send UICategory OnMultiplayerTab");
		int sent = int.Parse(Play.Text("UICategory/claimGemsBtnText"));
		Assert.True(sent > 0);
		Play.Run("send UICategory OnClaimGems", "wait 0.5");
		Assert.Equal(sent + " " + (sent > 1 ? "Gems" : "Gem"), Play.Text("UIClaimGems/gemAmtLabel"));
		Play.Run("send UIClaimGems OnConfirm", "wait 1");
		Assert.Equal(sent, PlayerData.GetGems());
		Assert.False(Play.Find("UICategory/claimGemsBtn").activeSelf);
	}

	[Fact]
	public void TheGemLabelFollowsThePlayersGems()
	{
		Play.Start();
		PlayerData.IncGems(7);
		Assert.Equal("7", Play.Text("UICategory/LabelGem"));
	}

	[Fact]
	public void TheGateRegistersWithTheSmsCode()
	{
		Play.Start();
		Play.EnterMIN("09991234567");
		Assert.Equal("Sorry, your mobile network is not supported.", Play.Text("UILantevia/msgOK/textMsg"));
		Play.Run("send UILantevia/msgOK OnBtnOK", "wait 1");
		string min = Play.NewMIN();
		Play.Run("type UILantevia/enterMIN/input " + min, "send UILantevia/enterMIN OnBtnSubmit", "wait 1");
		Assert.Contains("SMS to " + min, Play.Log("send UILantevia/enterVCode OnBtnResend", "wait 1"));
		Play.EnterCode(Play.Server.SmsCodes[min] == "0000" ? "1111" : "0000");
		Assert.Equal("The verification code is wrong. Please try again.", Play.Text("UILantevia/msgOK/textMsg"));
		Play.Run("send UILantevia/msgOK OnBtnOK", "wait 1");
		Play.EnterCode(Play.Server.SmsCodes[min]);
		Assert.False(UIMgr.IsOpen("UILantevia"));
		Assert.Equal(min, LanteviaSDK.GetPlayerID());
		Assert.True(PlayerData.HasPassedGate("UILantevia"));
	}

	[Fact]
	public void TheSubscribeScreenAnswersUnpaid()
	{
		Play.OpenSubscribeScreen();
		Assert.False(Play.Find("UILantevia/subscribe/redeemCodeBtn").GetComponent<UnityEngine.UI.Button>().interactable);
		Play.Run("send UILantevia/subscribe OnBtnSubmit", "wait 1");
		Assert.True(Play.Visible("UILantevia/subscribe"));
		Play.Run("send UILantevia/subscribe OnBtnInAppSub", "wait 1");
		Assert.Equal("Subscription failed. Try again.", Play.Text("UILantevia/subscribe/errorMsgText"));
		Play.Run("type UILantevia/subscribe/redeemCodeField NOSUCHCODE", "send UILantevia/subscribe OnBtnRedeemCode", "wait 1");
		Assert.Equal("Invalid code.", Play.Text("UILantevia/subscribe/errorMsgText"));
		Assert.False(LanteviaSDK.IsSubscribed());
	}

	[Fact]
	public void FacebookLinksOnceAcrossPlayers()
	{
		void LinkAsANewPlayer()
		{
			Play.Start();
			Play.EnterMIN(Play.NewMIN());
			Play.Run("activate UILantevia/facebook on", "send UILantevia/facebook OnBtnFB", "wait 1");
		}
		LinkAsANewPlayer();
		Assert.Equal(FBHelper.CurrentUser.userId, LanteviaSDK.GetFBID());
		LinkAsANewPlayer();
		Assert.Equal("Mobile number already linked to a facebook profile.", Play.Text("UIMsgBoxOK/textMessage"));
		Assert.Null(LanteviaSDK.GetFBID());
	}

	[Fact]
	public void MessageBoxesTranslateTheirButtons()
	{
		Play.Start();
		UIMgr.MsgBoxOK(new UIMsgBoxOK.Param { message = "Plain text" });
		UIMgr.MsgBoxYesNo(new UIMsgBoxYesNo.Param { message = "Sure?" });
		Play.Run("wait 0.5");
		Assert.Equal("Plain text", Play.Text("UIMsgBoxOK/textMessage"));
		Assert.Equal("OK", Play.Text("UIMsgBoxOK/textButton"));
		Assert.Equal("Yes", Play.Text("UIMsgBoxYesNo/textYes"));
		Assert.Equal("No", Play.Text("UIMsgBoxYesNo/textNo"));
	}

	[Fact]
	public void TheCheatPanelOpensScreensAndChangesGemsAndGates()
	{
		Play.Start();
		Play.Register();
		Play.Run("activate UICategory/UICheat on");
		Assert.Equal(12, Play.Find("UICategory/UICheat").GetComponentsInChildren<UnityEngine.UI.Button>(true).Count(b => b.name.StartsWith("OpenUI")));
		Play.Run("click UICategory/UICheat/buttonsParent/OpenUIUISettings", "send UICategory/UICheat OnIncGems 100", "wait 0.5");
		Assert.True(Play.Visible("UISettings"));
		Assert.Equal("100", Play.Text("UICategory/LabelGem"));
		Play.Run("send UICategory/UICheat OnResetGems", "send UICategory/UICheat OnResetGates");
		Assert.Equal("0", Play.Text("UICategory/LabelGem"));
		Assert.False(PlayerData.HasPassedGate("UILantevia"));
		Play.Run("send UICategory/UICheat OnShowMboxReal", "wait 0.5");
		Assert.True(Play.Visible("UIMysteryBox"));
		Assert.False(Play.Visible("UICategory"));
		Assert.Contains("[audio] play Audio/SFX/BoxRealReward", Play.Log("send UIMysteryBox OnTap", "wait 1"));
	}

	[Fact]
	public void GemsCategoriesAndThePlayerAreKeptAfterARestart()
	{
		Play.Start();
		string min = Play.Register();
		Play.Run("send UICategory OnMultiplayerTab", "activate UICategory/UICheat on", "send UICategory/UICheat OnIncGems 150",
			"send " + Locked + " OnPick", "send UIMsgBoxYesNo OnButtonYes");
		Play.Start(newInstall: false);
		Assert.Equal("50", Play.Text("UICategory/LabelGem"));
		Assert.Contains("Jobs", Play.Titles("unlockedSVParent"));
		Assert.Equal(min, LanteviaSDK.GetPlayerID());
	}

	[Fact]
	public void AnInvalidSessionForgetsThePlayerAndRestarts()
	{
		Play.Start();
		Play.EnterMIN(Play.NewMIN());
		Play.Start(newInstall: false);
		Play.Run("send UICategory OnSinglePlayerTab", "wait 1");
		Assert.Equal("Your session has expired. Please register again.", Play.Text("UILantevia/msgOK/textMsg"));
		GameMgr before = GameMgr.Instance;
		Play.Run("send UILantevia/msgOK OnBtnOK", "wait 1");
		Assert.Null(LanteviaSDK.GetPlayerID());
		Assert.NotSame(before, GameMgr.Instance);
		Assert.False(UIMgr.IsOpen("UILantevia"));
		Assert.True(Play.Visible("UICategory"));
	}
}
