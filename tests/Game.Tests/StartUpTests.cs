using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static GameFixture;

// The start-up job: logo, data check, title, terms, login, all data, the first scene after the title.
[Collection("game")]
public class StartUpTests
{
	// Frames run far faster than the game's worker threads (answers unpacked and parsed off the main thread),
	// so waits through the data check and the login allow many frames; they end as soon as the game is there.
	const int LoadingFrames = 100000;

	readonly GameFixture _game;

	public StartUpTests(GameFixture game)
	{
		_game = game;
	}

	static bool AtStartUp { get { return Scene == "" || Scene == "DataCheck" || Scene == "TitleTop" || Scene == "Empty"; } }

	/// <summary>
	/// A step for any area's test: from wherever the game is, through the logo and the title (accepting the terms
	/// on a new device) until the first scene after the title, logged in with all data loaded.
	/// </summary>
	public static void LogIn(GameFixture game)
	{
		if (!AtStartUp)
			return;
		TapUntil(game, "_evTrigger", () => Scene != "", "the logo to end");
		TapTitle(game);
		game.Until(() => Host.Find("_btnGameStart") != null || !AtStartUp, "the terms or the first scene", LoadingFrames);
		if (Host.Find("_btnGameStart") != null)
		{
			Host.Frames(30); // the terms panel opens (a tap during its open tween is taken as it closes)
			Host.Tap("_btnGameStart");
		}
		game.Until(() => !AtStartUp, "the first scene after the title", LoadingFrames);
	}

	// Taps the object until the game answers, as a user would (the logo and the title take a tap only when ready).
	static void TapUntil(GameFixture game, string path, Func<bool> answered, string what)
	{
		game.Until(() =>
		{
			if (answered())
				return true;
			Host.Tap(path);
			return false;
		}, what);
	}

	// Once the title waits for a tap (its buttons shown, no message), taps it until it takes the tap.
	static void TapTitle(GameFixture game)
	{
		game.Until(() => Scene == "TitleTop" && Host.Find("_btnTransfer") != null && Host.Find("_waitMessage") == null, "the title", LoadingFrames);
		TapUntil(game, "_nullTouchScreen", () => Host.Find("_nullTouchScreen") == null, "the title to take the tap");
	}

	/// <summary>
	/// Back to the title through the game's own scene change (as its "return to title" paths do), staying there
	/// (an answer still on its way may change the scene once more).
	/// </summary>
	public static void BackToTitle(GameFixture game)
	{
		int still = 0;
		game.Until(() =>
		{
			if (Scene == "TitleTop")
				return ++still > 60;
			SequenceManager.ChangeSequence("TitleTop");
			still = 0;
			return false;
		}, "the title", LoadingFrames);
	}

	[Fact]
	public void TheTitleLogsInAndShowsTheUsersFirstScene()
	{
		if (Scene != "")
			BackToTitle(_game);
		LogIn(_game);

		JsonObject user = _game.ServerUser();
		var step = (TutorialManager.Step)(int)user["tutorial"];
		_game.Until(() => Scene == TutorialManager.GetTutorialSeqName(step), "the scene of step " + step, LoadingFrames);
		Assert.Equal((string)user["name"], DataManager.user.player.name);
		Assert.Equal((int)user["lv"], DataManager.user.player.lv);
		Assert.Equal((int)user["stoneGiven"] + (int)user["stonePay"], DataManager.user.player.eCube.Total);
	}

	// The back key before the first login: right after launch (a host of its own, as the game's statics
	// live once per process), on a new device, it closes the title's transfer panel; then, on the title, it asks
	// whether to quit, and はい ends the run.
	[Fact]
	public void RightAfterLaunchTheBackKeyClosesTheTitlesTransferPanelThenQuitsOnYes()
	{
		var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
		foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Start.dll"), "--port", "0", "--data", _game.DataRoot + "-launch" })
			start.ArgumentList.Add(arg);
		using Process host = Process.Start(start);
		// the logo, the data check, the title's transfer button (the terms first: accepted), the back key twice, はい
		host.StandardInput.Write("wait 150\ntap _evTrigger\nwait 20000\ntap _btnTransfer\nwait 30\ntap _btnGameStart\nwait 60\nshow\nkey escape\nwait 60\nshow\n"
			+ "key escape\nwait 10\nshow\ntap Alert/はい\nshow\n");
		host.StandardInput.Close();
		string[] screens = host.StandardOutput.ReadToEnd().Split("> show");
		host.WaitForExit();
		Assert.Contains("Panel_TransAccount(Clone)/_btnCancel", screens[1]);
		Assert.DoesNotContain("Panel_TransAccount", screens[2]);
		Assert.Contains("Alert: 確認 / ゲームを終了しますか？", screens[3]);
		Assert.EndsWith("the game quit\n", screens[3]);
		Assert.Equal(0, host.ExitCode);
	}

	[Fact]
	public void ARefusedLoginShowsTheErrorWindowAndTheRetryLogsIn()
	{
		LogIn(_game);
		BackToTitle(_game);
		_game.EditServerUser(user => user["banned"] = true);
		TapTitle(_game);
		_game.Until(() => Host.Find("SystemWindow/_btnOK") != null, "the error window", LoadingFrames);

		_game.EditServerUser(user => user["banned"] = false);
		Host.Tap("SystemWindow/_btnOK");
		LogIn(_game);
	}

	// The tutorial's name entry: a blank name is refused by the game's own check before anything is
	// sent; a name given is sent with the step and the tutorial moves on.
	[Fact]
	public void TheNameEntryRefusesABlankNameAndTakesAGivenOne()
	{
		LogIn(_game);
		BackToTitle(_game);
		_game.EditServerUser(user => user["tutorial"] = (int)TutorialManager.Step.NameEntry);
		LogIn(_game);
		_game.Until(() => Host.Find("InfoWindow(Clone)/_buttonCancel") != null && UICamera.inputOn, "the question whether to skip the name", LoadingFrames);
		Host.Tap("InfoWindow(Clone)/_buttonCancel");
		_game.Until(() => Host.Find("_decideName") != null, "the name entry");

		Host.Type("_inputName", "\u3000");
		Host.Tap("_decideName");
		_game.Until(() => Host.Find("InfoWindow(Clone)/_buttonOK") != null, "the refusal");
		Assert.Contains("使用できません", Host.Screen());
		Assert.Equal((int)TutorialManager.Step.NameEntry, (int)_game.ServerUser()["tutorial"]);

		Host.Frames(10); // the message opens
		Host.Tap("InfoWindow(Clone)/_buttonOK");
		Host.Frames(10);
		Host.Type("_inputName", "ハルト");
		Host.Tap("_decideName");
		_game.Until(() => Host.Find("InfoWindow(Clone)/_buttonCancel") != null, "the name to confirm");
		Host.Frames(10);
		Host.Tap("InfoWindow(Clone)/_buttonOK");
		_game.Until(() => DataManager.user.player.tutorial == (int)TutorialManager.Step.End_A, "the next step", LoadingFrames);
		Assert.Equal("ハルト", (string)_game.ServerUser()["name"]);
	}

	// The tutorial's last step: the guide's last talk read, the map is free and the server holds the
	// tutorial as finished.
	[Fact]
	public void TheTutorialsLastTalkFreesTheMap()
	{
		LogIn(_game);
		BackToTitle(_game);
		_game.EditServerUser(user => user["tutorial"] = (int)TutorialManager.Step.TutorialEnd);
		LogIn(_game);
		_game.Until(() =>
		{
			if (UnityEngine.Time.frameCount % 20 == 0)
				Host.Tap("_dialogCollider");
			return Scene == "Map" && !SequenceManager.IsTutorial();
		}, "the free map", LoadingFrames);
		Assert.True((int)_game.ServerUser()["tutorial"] > (int)TutorialManager.Step.TutorialEnd);
	}

	// The guide's talk read on with taps, the other objects given tapped (or, "touch PATH", touched) now and then,
	// until the condition.
	void Guide(Func<bool> until, string what, params string[] paths)
	{
		_game.Until(() =>
		{
			if (UnityEngine.Time.frameCount % 30 == 0)
				foreach (string path in paths.Prepend("_dialogCollider"))
					_ = path.StartsWith("touch ") ? Host.Touch(path.Substring(6)) : Host.Tap(path);
			return until();
		}, what, LoadingFrames);
	}

	// The guide's talk read on until it says the line.
	void Said(string line, params string[] paths)
	{
		Guide(() => Label("_messageLabel")?.Trim() == line, "the guide's line " + line, paths);
	}

	// The guide's talk read on until it waits (its dialog gone) with the object there, which is tapped.
	void Point(string path)
	{
		int still = 0;
		Guide(() => UnityEngine.Time.frameCount % 5 == 0
			&& (still = !Host.Screen().Contains("[tap] DramaWindow(Clone)/_dialogCollider") && Host.Find(path) != null ? still + 1 : 0) > 3, "the guide to point at " + path);
		Host.Tap(path);
		Host.Frames(30);
	}

	// The path of the row whose label NAME shows the text.
	string Row(string name, string text)
	{
		Func<UnityEngine.GameObject, bool> fits = go => go.name == name && go.GetComponent<UILabel>().text == text;
		_game.Until(() => Host.ActiveObjects().Any(fits), text + "'s row");
		return Host.PathOf(Host.ActiveObjects().First(fits).transform.parent.gameObject);
	}

	// The tutorial's guided steps, as tutorial.txt takes them from the story's second drama: the time
	// drive's clock and the past era, the first tutorial quest's lesson (the hero's panel and the enemy it points at,
	// the wave beaten, then the skip button), the draw whose new card's record has the guide's line, and the party
	// edit, whose third place, given ナギサ and her partner, is sent with the next step.
	[Fact]
	public void TheTutorialsGuideLeadsThroughTimeDriveALessonTheDrawAndThePartyEdit()
	{
		LogIn(_game);
		BackToTitle(_game);
		_game.EditServerUser(user =>
		{
			user["tutorial"] = (int)TutorialManager.Step.QuestDrama_02;
			user["playParty"] = 0;
			user["deck"]["deck0"]["party"][2] = new JsonObject { ["live"] = -1, ["hero"] = -1 };
		});
		LogIn(_game);
		Point("mGoBtnPresent"); // while the guide frames the clock, this tap lands on its touch blocks
		Point("btnTimeDrive");
		Point("_eraScrollView/Grid/01");
		Point("_eraScrollView/Grid/01");
		Said("下の顔のパネルをタップしてみて。", "TouchScreen");
		Said("選べたね。次は攻撃する敵をタップしよう。", "PanelSummonChara");
		Said("キャラは選んだ敵に向かって攻撃する。", "touch Enemy #0/body_live");
		Said("この波の敵は全部倒した。次の波が来るぞ。");
		Guide(() => Scene == "Lottery", "the draw", "TutorialSkip/_skip", "InfoWindow(Clone)/_buttonOK", "btnScreen");
		Guide(() => Label("Panel_RevenantInfo(Clone)/_nameTxt") != null, "the new card's record", "LotteryBtnTutorial(Clone)", "mGoScreenButton");
		Said("新しい仲間が加わった！");
		Guide(() => Scene == "Party", "the party edit", "_objBtnExit");

		string place = "_deck0/_nullPartyItem2/PartyListItem(Clone)/";
		Point("_btnBack"); // while the guide points at the third place, this tap lands on its touch blocks
		Host.Drag("_deck0/_nullPartyItem0/PartyListItem(Clone)/_evTriggerLive", -600, 0); // and this drag from the first
		Point(place + "_evTriggerLive");
		Point(Row("_relaterName", "ナギサ") + "/_evTrigger");
		Point(place + "_evTriggerRev");
		Point(Row("_revenantName", "渚の盾騎士") + "/_evTriggerRevenant");
		Point("_evTriggerYes");
		Point("_btnBack");
		Guide(() => DataManager.user.player.tutorial > (int)TutorialManager.Step.PartyEdit, "the next step");

		JsonObject user = _game.ServerUser();
		JsonNode third = user["deck"]["deck0"]["party"][2];
		Assert.Equal(2, (int?)user["charas"].AsArray().FirstOrDefault(c => (long)c["idx"] == (long)third["live"])?["id"]);
		Assert.Equal(2002, (int?)user["cards"].AsArray().FirstOrDefault(c => (long)c["idx"] == (long)third["hero"])?["id"]);
	}
}
