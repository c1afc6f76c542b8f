using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;
using StandInServer;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The lobby jobs, played from the game menu through the game as the host builds it against the
/// in-process stand-in server, and the rules they rest on.
/// </summary>
public class LobbyJobTests
{
    /// <summary>
    /// Finds the server-side account by the login the game keeps in its user model, so a test can
    /// set or check data on the very account the game is logged into.
    /// </summary>
    private static Account Me(GameDriver game)
    {
        return game.Server.FindAccountByLogin(EntryPoint.Instance.UserModel.GetValue<string>(BTOUserModel.Route_UserLogin));
    }

    /// <summary>
    /// Item ids of the account's bag in stored order; each entry is an SFSObject whose itemAmount
    /// is dropped here, and an id held twice appears twice.
    /// </summary>
    private static List<string> Bag(Account account)
    {
        ISFSArray bag = account.PublicInfo.GetSFSArray("bag");
        return Enumerable.Range(0, bag.Count).Select(i => bag.GetSFSObject(i).GetUtfString("itemId")).ToList();
    }

    /// <summary>The menu once its first-login step is done (it fetches the public info).</summary>
    private static void ToMenu(GameDriver game)
    {
        // The menu must head a screen dump, not merely appear somewhere in one, so the wait ends
        // only once a dump starts with the menu window.
        game.ToMenuAsGuest();
        game.WaitFor("-- screen --\nGameUIController/GameMenuWindow:");
    }

    /// <summary>The next launch, which signs in with the saved credentials.</summary>
    private static void Restart(GameDriver game)
    {
        // Starts the game again on the same driver; the launch stops at the skip button, and
        // skipping it leads to the menu through the sign-in the summary describes.
        game.Start();
        game.WaitFor("[_skipButton]");
        game.Type("click _skipButton");
        game.WaitFor("GameMenuWindow:");
    }

    /// <summary>A line whose answer is printed at once, while it runs.</summary>
    private static void TypeAndSee(GameDriver game, string line, string printed)
    {
        // Only output printed after this point is searched, so text left from an earlier screen
        // cannot pass the check; the answer must be printed during Type itself, since nothing
        // waits afterwards.
        int at = game.Output.Length;
        game.Type(line);
        Assert.Contains(printed, game.Output.Substring(at));
    }

    /// <summary>What the battle window does on leaving: the lobby scene with the kills; then the
    /// window that the new scene's starter shows.</summary>
    private static void ReturnFromBattle(GameDriver game, int kills, string shows)
    {
        // The current lobby's starter is taken before the change; once Unity destroys it, it
        // compares equal to null, which marks the reload done. The 0.2 s wait gives the new
        // scene's starter time to open the expected window.
        var starter = UnityEngine.Object.FindObjectOfType<LobbySceneStarter>();
        EntryPoint.Instance.GameSceneManager.ChangeScene(GameSceneType.Lobby,
            new Dictionary<string, object> { { "returnFromBattle", true }, { "kills", kills } });
        game.WaitUntil(() => starter == null, "the lobby scene again");
        game.Type("wait 0.2");
        Assert.True(GameUIController.GetWindowInstance(shows).gameObject.activeSelf, shows + " is not shown");
    }

    /// <summary>An increment made after other replies (Bob's) is read until the leaderboard holds it.</summary>
    private static void WaitForScore(GameDriver game, ILeaderboardService service, int score)
    {
        // Each poll sends a fresh request and counts on a reply from some earlier poll; seen
        // starts at -1 so nothing matches before a reply, and errors are ignored so a failed read
        // just polls again.
        var seen = -1;
        game.WaitUntil(() =>
        {
            service.GetSelfLeaderboard(GameConstants.LeaderboardStatistic).Done(entry => seen = entry.Score, error => { });
            return seen == score;
        }, "a score of " + score);
    }

    [Fact]
    public void SettingsAreStoredAppliedAndShownOnTheNextStart()
    {
        using (var game = new GameDriver())
        {
            ToMenu(game);
            game.Type("click _settingsButton");
            // A new driver starts both sliders at 0.50.
            game.WaitFor("_fxSlider=0.50 _bgSlider=0.50");
            game.Type("slide _fxSlider 0.2", "slide _bgSlider 0.8", "click _backButton");
            game.WaitFor("GameMenuWindow:");
            // Reads the sound manager's private volume map by reflection, so the applied values
            // are checked, not only the sliders.
            Func<VolumeLayer, float> volume = layer => Engine.GetField<Dictionary<VolumeLayer, float>>(EntryPoint.Instance.SoundManager, "_volumeMap")[layer];
            Assert.Equal((0.2f, 0.8f), (volume(VolumeLayer.Effect), volume(VolumeLayer.Background)));
            var channels = Engine.GetField<Dictionary<string, SoundChannel>>(EntryPoint.Instance.SoundManager, "_existingChannels");
            // Single also requires exactly one channel playing a background_ clip, and its
            // AudioSource must already carry the new 0.8.
            Assert.Equal(0.8f, channels.Values.Single(channel => channel.Source.clip.name.StartsWith("background_")).Source.volume);

            // After the relaunch the stored values are applied before any window opens, and the
            // sliders then show them as 0.20 and 0.80.
            Restart(game);
            Assert.Equal((0.2f, 0.8f), (volume(VolumeLayer.Effect), volume(VolumeLayer.Background)));
            game.Type("click _settingsButton");
            game.WaitFor("_fxSlider=0.20 _bgSlider=0.80");
        }
    }

    [Fact]
    public void ProfileShowsServerInfoRejectsBadNicksAndSavesChangesOnLeave()
    {
        using (var game = new GameDriver())
        {
            ToMenu(game);
            var account = Me(game);
            // A second look in the bag gives the look selector somewhere to move to; the
            // statistics are what the profile must print.
            var granny = new SFSObject();
            granny.PutUtfString("itemId", "soft_appearence_granny");
            granny.PutInt("itemAmount", 1);
            account.PublicInfo.GetSFSArray("bag").AddSFSObject(granny);
            account.PublicInfo.GetSFSObject("statistics").PutInt("kills", 7);
            account.PublicInfo.GetSFSObject("statistics").PutInt("deaths", 4);

            game.Type("click _profileButton");
            game.WaitFor("\"Look: Default\"");
            game.WaitFor("_nickField=\"" + account.Login + "\" \"Kills: 7\" \"Deaths: 4\"");
            // An empty nick and a Cyrillic one are each refused on leave with the update error,
            // and accepting the error keeps the profile open for the next try.
            foreach (var nick in new[] { "", "Борис" })
            {
                game.Type("type _nickField " + nick, "click _backButton");
                game.WaitFor(GameDriver.Text("window.confirmation.update_user_data_error_message"));
                game.Type("click _acceptButton");
            }
            // Neither refused nick reached the server, which still holds the login as the nick.
            Assert.Equal(account.Login, account.PublicInfo.GetUtfString("nick"));

            // _right steps the look from Default to Granny; nick, colour and look reach the server
            // when the profile is left.
            game.Type("type _nickField Alice", "slide _colorSlider 0.25", "click _right");
            game.WaitFor("\"Look: Granny\"");
            game.Type("click _backButton");
            game.WaitFor("GameMenuWindow:");
            Assert.Equal(("Alice", 0.25f, "soft_appearence_granny"), (account.PublicInfo.GetUtfString("nick"),
                account.PublicInfo.GetFloat("color"), account.PublicInfo.GetUtfString("modelId")));

            // A leaderboard that cannot take the name: each leave shows the error and may be tried again.
            GameDriver.CutLeaderboard();
            game.Type("click _profileButton");
            // The reopened profile fetches the public info again; waiting for that reply keeps the
            // nick check from matching an older dump.
            game.WaitFor("Received getUserPublicInfo");
            game.WaitFor("_nickField=\"Alice\"");
            // Both ways out of the profile save first, so each one shows the leaderboard error and
            // leaves the window open.
            foreach (var button in new[] { "_backButton", "_leaderButton" })
            {
                game.Type("click " + button);
                game.WaitFor("\"" + GameDriver.Text("window.confirmation.update_user_data_error") + "\" \"The leaderboard cannot be reached\"");
                game.WaitFor("[_acceptButton]");
                game.Type("click _acceptButton", "wait 0.2");
            }
            // No menu is printed after the last profile dump, so neither failed leave closed the
            // profile.
            Assert.DoesNotContain("GameMenuWindow:", game.Output.Substring(game.Output.LastIndexOf("ProfileWindow:")));
        }
    }

    [Fact]
    public void LeaderboardShowsTopOwnRowAndResetTimeAndBattleKillsRaiseTheScore()
    {
        using (var game = new GameDriver())
        {
            ToMenu(game);
            // A second leaderboard client stands for another player: it connects, names itself Bob
            // and adds 5 kills, chained so the increment follows the name.
            var bob = new LeaderboardService(GameConstants.TitleId);
            bob.ConnectWithUniqueId("bob").Then(() => bob.SetUserName("Bob")).Done(() => bob.IncrementUserStatistic("kills", 5));
            WaitForScore(game, bob, 5);
            game.Type("click _profileButton");
            game.WaitFor("_nickField=\"" + Me(game).Login + "\"");
            game.Type("type _nickField Alice", "click _leaderButton");
            // Bob ranks first with 5; the reset line is matched with an empty time argument
            // because the time left varies.
            game.WaitFor("\"1\" \"Bob\" \"5\" \"" + string.Format(GameDriver.Text("window.leaders.reset_in"), ""));
            // Alice has no kills yet, so the newest dump must not list her even though her nick
            // was typed.
            Assert.DoesNotContain("Alice", game.Output.Substring(game.Output.LastIndexOf("-- screen --")));

            // Each return carries 1 kill, so two returns bring Alice's leaderboard score to 2.
            ReturnFromBattle(game, 1, "GameMenuWindow");
            ReturnFromBattle(game, 1, "GameMenuWindow");
            WaitForScore(game, EntryPoint.Instance.LeaderboardService, 2);
            game.Type("click _profileButton");
            game.WaitFor("-- screen --\nGameUIController/ProfileWindow:");
            game.Type("click _leaderButton");
            // The top rows are Bob at 1 with 5 and Alice at 2 with 2, then the own row repeats
            // Alice at 2 with 2 before the reset line.
            game.WaitFor("\"1\" \"Bob\" \"5\" \"2\" \"Alice\" \"2\" \"2\" \"Alice\" \"2\" \"Resets in ");
        }
    }

    [Fact]
    public void ShopPagesLooksAndBuysOneWithEnoughGold()
    {
        using (var game = new GameDriver())
        {
            ToMenu(game);
            var account = Me(game);
            // 150 gold lets the shop show one product that can be bought (Granny at 100) and one
            // that cannot (Piraty at 155).
            account.PublicInfo.PutInt("gold", 150);
            game.Type("click _shopButton");
            game.WaitFor("\"Granny\" <soft_appearence_granny> \"100\" [_actionButton#1] \"Samura\"");
            game.WaitFor("\"150 gold\"");
            game.Type("click _nextProductButton");
            game.WaitFor("\"Piraty\" <soft_appearence_piraty> \"155\" [_actionButton#1] \"Smarty\"");
            // The second page's first product costs 155, more than the 150 held, so the buy button
            // is disabled.
            game.WaitFor("\"155 gold\" [_buyButton disabled]");
            // Back on the first page, the first action button picks Granny, and buying it costs
            // 100 and leaves 50.
            game.Type("click _prevProductButton", "click _actionButton#1", "click _buyButton");
            game.WaitFor("\"" + string.Format(GameDriver.Text("window.confirmation.purchase_success_message"), "Granny") + "\"");
            game.WaitFor("\"50 gold\"");
            // The purchase both debits and equips: the server's model id switches to the bought
            // look, and the look is added to the bag.
            Assert.Equal((50, "soft_appearence_granny"), (account.PublicInfo.GetInt("gold"), account.PublicInfo.GetUtfString("modelId")));
            Assert.Contains("soft_appearence_granny", Bag(account));

            game.Type("click _acceptButton");
            game.WaitFor("\"100 gold\" [_buyButton disabled]");
            game.Type("click _actionButton#2");
            // With 50 gold left the second product cannot be bought, and the driver reports the
            // disabled button at once.
            TypeAndSee(game, "click _buyButton", "_buyButton is disabled");
        }
    }

    [Fact]
    public void GoldPackIsCreditedOnlyWhenTheStorePays()
    {
        using (var game = new GameDriver())
        {
            ToMenu(game);
            game.Type("click _shopButton");
            // A new guest's gold is shown as 1,000.
            game.WaitFor("\"1,000 gold\"");
            game.Type("click _actionButton#4");
            // UnityPurchasing.TestPays is false here, so the store does not pay and the purchase
            // error is shown.
            game.WaitFor(GameDriver.Text("window.confirmation.purchase_error_message"));
            game.Type("click _acceptButton", "wait 0.5");
            // After the unpaid attempt the server still holds 1000, and the last screen still
            // shows it.
            Assert.Equal(1000, Me(game).PublicInfo.GetInt("gold"));
            Assert.Contains("\"1,000 gold\"", game.Output.Substring(game.Output.LastIndexOf("-- screen --")));
            try
            {
                // TestPays is a static switch seen by every test, so finally sets it back even
                // when an assert fails.
                UnityPurchasing.TestPays = true;
                game.Type("click _actionButton#5");
                // The fifth pack, paid by the store, raises the gold from 1,000 to 1,500 on both
                // the screen and the server.
                game.WaitFor("\"1,500 gold\"");
                Assert.Equal(1500, Me(game).PublicInfo.GetInt("gold"));
            }
            finally
            {
                UnityPurchasing.TestPays = false;
            }
        }
    }

    [Fact]
    public void MagicSchoolUpgradesTheNextLevelAndExplainsTheOthers()
    {
        using (var game = new GameDriver())
        {
            ToMenu(game);
            var account = Me(game);
            // 600 gold covers the first two fire levels, 200 and 305, and leaves 95, less than the
            // third level's 495.
            account.PublicInfo.PutInt("gold", 600);
            game.Type("click _shopButton");
            game.WaitFor("\"600 gold\"");
            game.Type("click _magicSchoolButton");
            game.WaitFor("<soft_magic_fire_00_locked> [_button#1] <soft_magic_fire_01_locked> [_button#2]");
            // The server refuses while the window still shows the old gold: the window is not left blocked.
            var blocker = Engine.GetField<GameObject>(GameUIController.GetWindowInstance("MagicSchoolWindow"), "_mammyBlocker");
            // Gold is cut on the server only; the window still shows 600 and so sends the request.
            account.PublicInfo.PutInt("gold", 0);
            game.Type("click _button#1", "click _actionButton");
            // The blocker is up while the request is out and must come down again once the refusal
            // arrives.
            Assert.True(blocker.activeSelf);
            game.WaitUntil(() => !blocker.activeSelf, "the blocker lowered");
            account.PublicInfo.PutInt("gold", 600);
            // With 600 restored, the first level costs 200 and leaves 400.
            game.Type("click _button#1", "click _actionButton");
            game.WaitFor("\"400 gold\"");
            game.Type("click _button#2");
            game.WaitFor("\"Learn\" \"305 gold\" [_actionButton]");
            game.Type("click _actionButton");
            // Now the level-01 icon is shown unlocked, while level 00 keeps its locked icon.
            game.WaitFor("<soft_magic_fire_00_locked> [_button#1] <soft_magic_fire_01> [_button#2]");
            Assert.Equal(95, account.PublicInfo.GetInt("gold"));
            // The bag's only magic entry is level 01, so the level-00 item did not stay beside it.
            Assert.Equal(new[] { "soft_magic_fire_01" }, Bag(account).Where(id => id.StartsWith("soft_magic")));

            // Level 02 costs 495 against the 95 held: the window explains the shortfall and
            // disables the action.
            game.Type("click _button#3");
            game.WaitFor("\"" + GameDriver.Text("window.magic.error.not_enough_gold") + "\" \"495 gold\" [_actionButton disabled]");
            // Another level reads as unavailable, and the first level, already passed, reads as
            // consumed.
            game.Type("click _button#5");
            game.WaitFor("\"" + GameDriver.Text("window.magic.error.unavailable") + "\"");
            game.Type("click _button#1");
            game.WaitFor("\"" + GameDriver.Text("window.magic.error.consumed") + "\"");
        }
    }

    [Fact]
    public void RateAndFollowPromptsFollowEnoughKillsUntilTurnedDown()
    {
        using (var game = new GameDriver())
        {
            ToMenu(game);
            // One kill over the rate threshold brings up the rate prompt; its okay button opens
            // the rate URL, printed at once.
            ReturnFromBattle(game, GameConstants.RateGameKillsThreshold + 1, "RateUsWindow");
            TypeAndSee(game, "click _okayButton", "open url: " + GameConstants.RateUsUrl);
            game.Type("click _acceptButton");
            game.WaitFor("GameMenuWindow:");
            // The next qualifying return shows the follow prompt instead; back dismisses it
            // without opening the link, after which a third qualifying return shows no prompt.
            ReturnFromBattle(game, GameConstants.RateGameKillsThreshold + 1, "DevUsWindow");
            game.Type("back");
            game.WaitFor("GameMenuWindow:");
            ReturnFromBattle(game, GameConstants.RateGameKillsThreshold + 1, "GameMenuWindow");
            Assert.DoesNotContain("open url: " + GameConstants.DevUsUrl, game.Output);

            // Logging out and back in as a new guest gives an account that sees the prompts again.
            game.Type("click _logoutButton");
            game.WaitFor("AuthWindow:");
            game.Type("click _guestButton");
            game.WaitFor("GameMenuWindow:");
            // Exactly DevGameKillsThreshold kills shows no prompt, while the rate prompt still
            // comes at its own threshold plus one.
            ReturnFromBattle(game, GameConstants.DevGameKillsThreshold, "GameMenuWindow");
            ReturnFromBattle(game, GameConstants.RateGameKillsThreshold + 1, "RateUsWindow");
            // Turning down the rate prompt with _nahButton opens the follow link at once.
            TypeAndSee(game, "click _nahButton", "open url: " + GameConstants.DevUsUrl);
            game.WaitFor("GameMenuWindow:");
            // One kill over the follow threshold shows the follow prompt, and its okay button also
            // opens the follow link.
            ReturnFromBattle(game, GameConstants.DevGameKillsThreshold + 1, "DevUsWindow");
            TypeAndSee(game, "click _okayButton", "open url: " + GameConstants.DevUsUrl);
            game.WaitFor("GameMenuWindow:");

            // After a relaunch a qualifying return shows no prompt, so the earlier answers outlive
            // the run.
            Restart(game);
            ReturnFromBattle(game, GameConstants.RateGameKillsThreshold + 1, "GameMenuWindow");
        }
    }

    [Fact]
    public void ProductPagerGivesFullPagesThenTheRestAndRefusesOtherPages()
    {
        // Seven products in pages of three: pages 0 and 1 are full and page 2 holds only p6, so
        // LastPageIndex is 2.
        var pager = new ProductPager(Enumerable.Range(0, 7).Select(i => new SoftProduct("p" + i, 1, i)).ToList());
        Assert.Equal(2, pager.LastPageIndex);
        pager.FlipPage(2);
        Assert.Equal(new[] { "p6" }, pager.CurrentPageContent.Select(p => p.ProductId));
        pager.FlipPage(1);
        Assert.Equal(new[] { "p3", "p4", "p5" }, pager.CurrentPageContent.Select(p => p.ProductId));
        // Page 3 does not exist: FlipPage throws a plain Exception, and the current page stays 1.
        Assert.Throws<Exception>(() => pager.FlipPage(3));
        Assert.Equal(1, pager.CurrentPageIndex);
    }

    [Fact]
    public void MagicStatesFollowTheOwnedLevelOfEachType()
    {
        using (var game = new GameDriver())
        {
            // Waiting for the skip button lets EntryPoint finish starting before its item info
            // provider is used.
            game.WaitFor("[_skipButton]");
            // Owning fire level 01 makes levels 00 and 01 consumed and 02 available; water, not
            // owned at all, has level 00 available and 01 unavailable.
            var bag = new Dictionary<string, int> { { "soft_appearence_default", 1 }, { "soft_magic_fire_01", 2 } };
            var states = new[] { "fire_00", "fire_01", "fire_02", "water_00", "water_01" }
                .Select(id => MagicInfoHelper.GetMagicState("soft_magic_" + id, bag));
            Assert.Equal(new[] { MagicState.Consumed, MagicState.Consumed, MagicState.Available, MagicState.Available, MagicState.Unavailable }, states);
            var fire02 = EntryPoint.Instance.ItemInfoProvider.GetItemInfo("soft_magic_fire_02");
            // The boundary is the level-02 price: 494 gold fails with the not-enough-gold key,
            // while 495 passes.
            Assert.False(MagicInfoHelper.IsUpgradeAvailable(fire02, bag, 494, out string error));
            Assert.Equal("window.magic.error.not_enough_gold", error);
            Assert.True(MagicInfoHelper.IsUpgradeAvailable(fire02, bag, 495, out error));
            // The previous level is the same type one number lower, and level 00 has none.
            Assert.Equal(("soft_magic_fire_01", null), (MagicInfoHelper.GetPrevMagic("soft_magic_fire_02"), MagicInfoHelper.GetPrevMagic("soft_magic_fire_00")));
        }
    }

    [Fact]
    public void PublicInfoWithOnlyABagReadsAsTheDefaults()
    {
        var info = new SFSObject();
        info.PutSFSArray("bag", new SFSArray());
        // A public info holding only a bag reads as the default nick, colour -1, the default
        // model, 0 gold, statistics (0, 0), no invite and an empty bag.
        Assert.Equal((PublicInfoHelper.DefaultNick, -1f, PublicInfoHelper.DefaultModelId, 0),
            (PublicInfoHelper.GetNickFromPublicInfo(info), PublicInfoHelper.GetModelColorFromPublicInfo(info),
             PublicInfoHelper.GetModelIdFromPublicInfo(info), PublicInfoHelper.GetGoldFromPublicInfo(info)));
        Assert.Equal(new KeyValuePair<int, int>(0, 0), PublicInfoHelper.GetStatisticsFromPublicInfo(info));
        Assert.False(PublicInfoHelper.GetHasInviteFromPublicInfo(info));
        Assert.Empty(PublicInfoHelper.GetBagFromPublicInfo(info));
        // A colour stored as an int still reads as the float 1.
        info.PutInt("color", 1);
        Assert.Equal(1f, PublicInfoHelper.GetModelColorFromPublicInfo(info));
    }

    [Fact]
    public void SoftPurchaseWithoutAReplyFailsAfterThreeSeconds()
    {
        using (var game = new GameDriver())
        {
            ToMenu(game);
            game.Type("click _shopButton");
            game.WaitFor("\"1,000 gold\"");
            // With the connection cut no purchase reply can arrive, so only the timeout can end
            // the wait.
            EntryPoint.Instance.NetworkFacade.Disconnect();
            // At 2.8 s the error must not have shown; it is then awaited with a limit of 2, which
            // puts the timeout at about three seconds.
            game.Type("click _buyButton", "wait 2.8");
            Assert.DoesNotContain(GameDriver.Text("window.confirmation.purchase_error_message"), game.Output);
            game.WaitFor(GameDriver.Text("window.confirmation.purchase_error_message"), 2);
        }
    }
}
