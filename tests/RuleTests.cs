// The rules and branches the features rest on.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Torrobex.Game;
using Torrobex.Lantevia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests run one at a time, because Play.cs turns test parallelization off for the assembly. Each
/// test that needs the game calls Play.Start, which resets the engine and the game's static caches
/// before the host starts again.
/// </summary>
public class RuleTests
{
	[Fact]
	public void UIMgrSortsScreensLetsTheTopOneActAndHidesWhatAFullScreenCovers()
	{
		Play.Start();
		// UIMgr.Open returns the screen's Canvas. The test compares these canvases' sorting orders
		// and the interactable flags on their CanvasGroups to check which screen is on top.
		Canvas settings = UIMgr.Open("UISettings");
		Play.Run("wait 0.2");
		Canvas store = UIMgr.Open("UIStore");
		Play.Run("wait 0.2");
		Assert.True(store.sortingOrder > settings.sortingOrder);
		Assert.True(store.GetComponent<CanvasGroup>().interactable);
		Assert.False(settings.GetComponent<CanvasGroup>().interactable);
		// Opening a screen that is already open raises it above the others: settings and store
		// swap their sorting order and which of them is interactable.
		UIMgr.Open("UISettings");
		Assert.True(settings.sortingOrder > store.sortingOrder);
		Assert.True(settings.GetComponent<CanvasGroup>().interactable);
		Assert.False(store.GetComponent<CanvasGroup>().interactable);

		// UIMysteryBox covers the whole screen, so the test expects both canvases beneath it to be
		// disabled while it is open.
		Canvas box = UIMgr.Open("UIMysteryBox");
		Play.Run("wait 0.2");
		Assert.True(box.enabled);
		Assert.False(settings.enabled);
		Assert.False(store.enabled);
		// Close does not remove the screen at once: it still reports open until the 0.5 s wait has
		// run. After that, the destroyed Canvas compares equal to null under Unity's overloaded
		// equality, and settings is enabled and interactable again.
		UIMgr.Close("UIMysteryBox");
		Assert.True(UIMgr.IsOpen("UIMysteryBox"));
		Play.Run("wait 0.5");
		Assert.False(UIMgr.IsOpen("UIMysteryBox"));
		Assert.True(box == null);
		Assert.True(settings.enabled);
		Assert.True(settings.GetComponent<CanvasGroup>().interactable);
	}

	static (UIProgressBar, Image) NewBar()
	{
		// Reset gives each bar an empty scene. Play.Set uses reflection to write the private
		// fillImage field that the inspector would normally set.
		Engine.Reset();
		var bar = new GameObject("bar").AddComponent<UIProgressBar>();
		var fill = new GameObject("fill").AddComponent<Image>();
		Play.Set(bar, "fillImage", fill);
		return (bar, fill);
	}

	[Fact]
	public void UIProgressBarClampsInvertsAndMapsTheRadialArc()
	{
		var (bar, fill) = NewBar();
		// Out-of-range values are clamped: 1.5 gives 1 and -0.5 gives 0, both for the stored
		// progress and for fillAmount.
		bar.SetProgress(1.5f);
		Assert.Equal(1f, bar.GetProgress());
		Assert.Equal(1f, fill.fillAmount);
		bar.SetProgress(-0.5f);
		Assert.Equal(0f, fill.fillAmount);

		Play.Set(bar, "inverted", true);
		// Inverted draws the complement but reports the raw value: a progress of 0.25 fills 1 -
		// 0.25 = 0.75, while GetProgress still returns 0.25.
		bar.SetProgress(0.25f);
		Assert.Equal(0.75f, fill.fillAmount, 3);
		Assert.Equal(0.25f, bar.GetProgress());

		Play.Set(bar, "inverted", false);
		fill.fillMethod = Image.FillMethod.Radial360;
		Play.Set(bar, "radialAngleStart", 90f);
		Play.Set(bar, "radialAngleEnd", 270f);
		// The arc from 90 to 270 degrees covers half of the 360-degree radial fill. A progress of
		// 0.5 fills (90 + 0.5 × 180) / 360 = 0.5, and a progress of 0 still fills 90 / 360 = 0.25.
		bar.SetProgress(0.5f);
		Assert.Equal(0.5f, fill.fillAmount, 3);
		bar.SetProgress(0f);
		Assert.Equal(0.25f, fill.fillAmount, 3);
	}

	[Fact]
	public void UIProgressBarShowsAZeroMaximumEmptyAndTweensToItsValue()
	{
		var (bar, fill) = NewBar();
		Text overlay = new GameObject("text").AddComponent<Text>();
		Play.Set(bar, "overlayText", overlay);
		// With a maximum, the fill is value / max, so 2.7 / 10 fills 0.27. The overlay shows the
		// value as a whole number, "2/10". A maximum of 0 shows the text "3/0" with an empty bar
		// instead of dividing by zero.
		bar.SetProgress(2.7f, 10f, false);
		Assert.Equal("2/10", overlay.text);
		Assert.Equal(0.27f, fill.fillAmount, 3);
		bar.SetProgress(3f, 0f, false);
		Assert.Equal("3/0", overlay.text);
		Assert.Equal(0f, fill.fillAmount);

		// A tweened call leaves the fill where it was. After 2 s the fill is near the middle, and
		// by 4.5 s in total it has reached the target of 1.
		bar.SetProgress(1f, true);
		Assert.Equal(0f, fill.fillAmount);
		Engine.Run(2f);
		Assert.InRange(fill.fillAmount, 0.4f, 0.6f);
		Engine.Run(2.5f);
		Assert.Equal(1f, fill.fillAmount, 3);
	}

	[Theory]
	[InlineData(-0.3f, Orientation.Ready)]
	[InlineData(0.5f, Orientation.Default)]
	[InlineData(0.7f, Orientation.Correct)]
	[InlineData(-0.7f, Orientation.Pass)]
	public void OrientationFollowsTheTiltThresholds(float z, Orientation expected)
	{
		// Only the z axis of the accelerometer is set. The cases place -0.3 at Ready, 0.5 at
		// Default, 0.7 at Correct and -0.7 at Pass.
		Input.acceleration = new Vector3(0, 0, z);
		Assert.Equal(expected, OrientationMgr.Instance.GetOrientation());
	}

	[Theory]
	[InlineData(ResponseType.GatewayTimeout, "Error", "The server took too long to answer. Please try again.", "enterMIN")]
	[InlineData(ResponseType.Error, "Error", "Something went wrong. Please check your connection and try again.", "enterMIN")]
	[InlineData(ResponseType.IncompatibleVersion, "Error", "This version of the game is out of date. Please update it.", "[open url]")]
	[InlineData(ResponseType.ServerMaintenance, "Error", "The server is under maintenance. Please try again later.", "restart")]
	[InlineData(ResponseType.SuccessNeedRestart, "Message", "Your saved progress was restored. The game will now restart.", "restart")]
	public void UILanteviaAnswersEachResponseItHandles(ResponseType response, string title, string message, string then)
	{
		Play.Start();
		Play.Run("click UICategory/soloBtnInactive", "wait 1");
		// HandleError is reached through SendMessage on the UILantevia object. Each response must
		// fill the OK box with the expected title and message.
		Play.Find("UILantevia").SendMessage("HandleError", response);
		Play.Run("wait 0.5");
		Assert.Equal(title, Play.Text("UILantevia/msgOK/textTitle"));
		Assert.Equal(message, Play.Text("UILantevia/msgOK/textMsg"));
		GameMgr game = GameMgr.Instance;
		string log = Play.Log("click UILantevia/msgOK/BtnOK", "wait 1");
		// "then" names the outcome of pressing OK. "restart" expects a new GameMgr instance,
		// "enterMIN" expects the MIN panel to be visible, and any other value is text expected in
		// the captured log.
		if (then == "restart")
			Assert.NotSame(game, GameMgr.Instance);
		else if (then == "enterMIN")
			Assert.True(Play.Visible("UILantevia/enterMIN"));
		else
			Assert.Contains(then, log);
	}

	// Without an access token the gate shows no message: it keeps waiting for one.
	[Fact]
	public void TheGateWaitsWhileTheSdkHasNoAccessToken()
	{
		Play.Start();
		// Reflection clears the SDK's static token. The six-second wait lets the gate log
		// AccessTokenInvalid while it stays on the opaque wait panel.
		typeof(LanteviaSDK).GetField("token", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		string log = Play.Log("click UICategory/soloBtnInactive", "wait 6");
		Assert.Contains("AccessTokenInvalid", log);
		Assert.True(Play.Visible("UILantevia/goPleaseWaitOpaque"));
		Assert.False(Play.Visible("UILantevia/msgOK"));
		Assert.False(Play.Visible("UILantevia/enterMIN"));
	}

	[Theory]
	[InlineData(ResponseType.RedeemInvalidTelco, "Telco not supported.")]
	[InlineData(ResponseType.RedeemInvalidParam, "Invalid parameter.")]
	[InlineData(ResponseType.RedeemPromoExpired, "Code expired")]
	[InlineData(ResponseType.NotSubscribed, "Unsupported response.")]
	public void UILanteviaSubscribeAnswersEachRedeemResponse(ResponseType response, string error)
	{
		Play.Start();
		UIMgr.Open("UILantevia");
		var subscribe = Play.Find("UILantevia/subscribe").GetComponent<UILanteviaSubscribe>();
		ResponseType? done = null;
		subscribe.OnDone += r => done = r;
		// The callback is called directly with failing responses. Each one must set the error text
		// and must not raise OnDone. NotSubscribed is not a redeem answer, so it gets the
		// catch-all message.
		subscribe.QueryPromoCodeCB(response);
		Assert.Equal(error, Play.Text("UILantevia/subscribe/errorMsgText"));
		Assert.Null(done);
	}

	[Fact]
	public void TheRedeemCodesTheServerAcceptsReturnToTheSubscriptionCheck()
	{
		Play.OpenSubscribeScreen();
		// The in-process server accepts GIFT1. The log must show the panel going to SubscribeCheck
		// and back, with the error text left empty.
		Play.Server.RedeemCodes.Add("GIFT1");
		string log = Play.Log("type UILantevia/subscribeInApp/redeemCodeField GIFT1", "click UILantevia/subscribeInApp/redeemCodeBtn", "wait 1");
		Assert.Contains("Subscribe -> SubscribeCheck", log);
		Assert.Contains("SubscribeCheck -> Subscribe", log);
		Assert.Equal("", Play.Text("UILantevia/subscribeInApp/errorMsgText"));
	}

	// Insufficient load opens the no-load panel; an answer with no message leaves the panel answering.
	[Fact]
	public void TheSubscribePanelShowsNoLoadAndKeepsWorkingAfterAnUnmappedAnswer()
	{
		Play.OpenSubscribeScreen();
		var subscribe = Play.Find("UILantevia/subscribeInApp").GetComponent<UILanteviaSubscribe>();
		// The callback is called directly. InsufficientLoad must show the no-load panel, and
		// pressing its OK button must return to the in-app panel. After InvalidGameData, Submit
		// must still start a new subscription check.
		subscribe.QuerySubscribedCB(ResponseType.InsufficientLoad);
		Play.Run("wait 0.5");
		Assert.True(Play.Visible("UILantevia/subscribeNoLoad"));
		Play.Run("click UILantevia/subscribeNoLoad/BtnOK", "wait 1");
		Assert.True(Play.Visible("UILantevia/subscribeInApp"));
		subscribe.QuerySubscribedCB(ResponseType.InvalidGameData);
		Assert.Contains("Subscribe -> SubscribeCheck", Play.Log("wait 0.5", "click UILantevia/subscribeInApp/BtnSubmit", "wait 1"));
	}

	[Fact]
	public void UICategoryPlacesFeaturedBeforeUnlockedAndTheRestLocked()
	{
		var remote = new Category { name = "Remote", isFeatured = true, isUnlocked = false };
		// Play.Start does not reset remoteCategories or enableLocalCategoriesSolo, so the finally
		// block restores both for the tests that follow.
		CategoriesConfig.remoteCategories.Add(remote);
		try
		{
			Play.Start();
			Assert.Equal(new[] { "Animals", "Remote" }, Play.Titles("featuredSVParent"));
			Assert.Equal(new[] { "Food", "Sports" }, Play.Titles("unlockedSVParent"));
			Assert.Equal(new[] { "Jobs" }, Play.Titles("lockedSVParent"));

			// With no solo categories the party lists are still filled.
			CategoriesConfig.Instance.enableLocalCategoriesSolo = false;
			// The restart uses a new install with the solo categories turned off. The featured
			// list must keep the same titles.
			Play.Start();
			Assert.Equal(new[] { "Animals", "Remote" }, Play.Titles("featuredSVParent"));
		}
		finally
		{
			CategoriesConfig.remoteCategories.Remove(remote);
			CategoriesConfig.Instance.enableLocalCategoriesSolo = true;
		}
	}

	[Fact]
	public void BoxConfigDrawsPrizesByWeight()
	{
		var config = new BoxConfig();
		config.prizes.Add(new BoxConfig.Prize { type = PrizeType.Gem, amount = 1, weight = 0 });
		config.prizes.Add(new BoxConfig.Prize { type = PrizeType.Gem, amount = 2, weight = 3 });
		config.prizes.Add(new BoxConfig.Prize { type = PrizeType.Gem, amount = 3, weight = 1 });
		// The fixed seed makes the 4000 draws repeatable. The weights 0, 3 and 1 add up to 4, so
		// amount 2 should come up about 3/4 = 0.75 of the time and amount 1 never.
		UnityEngine.Random.InitState(7);
		var drawn = Enumerable.Range(0, 4000).Select(i => config.GetPrizeResult()).ToList();
		Assert.DoesNotContain(drawn, r => r.amount == 1);
		Assert.InRange(drawn.Count(r => r.amount == 2) / 4000f, 0.72f, 0.78f);
	}

	[Fact]
	public void GuessMgrDealsEveryWordBeforeRepeatingAndScoresRightAnswers()
	{
		Category animals = CategoriesConfig.Instance.categories[0];
		GuessMgr.Instance.SetCategory(animals);
		// In each round, drawing as many questions as the category has words must return every
		// word exactly once. The second round shows the deal starts over only after the first is
		// used up.
		for (int round = 0; round < 2; round++)
			Assert.Equal(animals.words.OrderBy(w => w), Enumerable.Range(0, animals.words.Count).Select(i => GuessMgr.Instance.NextQuestion()).OrderBy(w => w));

		GuessMgr.Instance.SetCategory(CategoriesConfig.Instance.categoriesSolo[0]);
		// The three records differ only in their two flags. The test expects two of them to count
		// toward the score.
		GuessMgr.Instance.RecordGuessSolo("Mango", true, true);
		GuessMgr.Instance.RecordGuessSolo("Carrot", false, false);
		GuessMgr.Instance.RecordGuessSolo("Onion", false, true);
		Assert.Equal(2, GuessMgr.Instance.GetScore());
	}
}
