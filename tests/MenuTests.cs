/*
 * Each test runs the game from the main menu, or with a level, flags such as "--android" and
 * "--lite", or an engine hook passed to Run, and reads the screens it prints. Saved values are set
 * with Save before a run and read with Saved after it, and they stay on the Game between runs, so
 * a licence check, a bought era or a mute setting carries into the next run. Files the game
 * writes, such as a downloaded era, land under game.data.
 */
using System;
using System.IO;
using Xunit;
using static Game;

// What the main menu does, played from scene 0.
public class MenuTests
{
    [Fact]
    public void IntroShowsTheSplashThenTheWelcomePictureThenTheMenuAndItsMusic()
    {
        // Probes at 1, 4 and 7 seconds catch the splash, the welcome picture and the menu.
        var screens = new Game().Run("wait 1\nscreen\nwait 3\nscreen\nwait 3\nscreen\n").Split("\nscreen ");
        Assert.Contains("renmetra", screens[1]);
        Assert.DoesNotContain("welcome", screens[1]);
        Assert.Contains("welcome", screens[2]);
        Assert.Contains("playbg", screens[3]);
        Assert.DoesNotContain("welcome", screens[3]);
        // The menu music starts with the welcome picture, before the menu shows.
        Assert.Contains("sound menu music", screens[2]);

        // A click during the splash jumps to the welcome picture; a second click jumps to the
        // menu.
        var clicked = new Game().Run("wait 0.5\nclick 400 240\nwait 0.1\nscreen\nclick 400 240\nwait 0.1\nscreen\n").Split("\nscreen ");
        Assert.Contains("welcome", clicked[1]);
        Assert.DoesNotContain("welcome", clicked[2]);
        Assert.Contains("playbg", clicked[2]);
    }

    [Fact]
    public void MuteHoldsAfterARestartAndInTheLevels()
    {
        var game = new Game();
        Assert.Contains(" mute", Last(game.Run(Menu + Mute + "screen\n")));
        Assert.Equal("0", game.Saved("GameAudio"));

        // A new Run on the same Game reads the stored 0 back, so the menu starts muted and plays
        // nothing.
        var restarted = game.Run(Menu + "screen\n" + Play + "wait 1\n");
        Assert.Contains(" mute", restarted);
        Assert.DoesNotContain("sound", restarted);
        // The stored mute also silences a level started directly.
        Assert.DoesNotContain("sound", game.Run(TutorialPlay + Ready + "wait 1\nscreen\n", "Steam_01"));

        // Clicking Mute again unmutes, stores 1, and the Play click is heard.
        Assert.Contains("sound click", game.Run(Menu + Mute + Play + "screen\n"));
        Assert.Equal("1", game.Saved("GameAudio"));
    }

    [Fact]
    public void SocialButtonsOpenTheirPages()
    {
        var output = new Game().Run(Menu + "click 757 437\nclick 678 437\nclick 598 437\n");
        Assert.Contains("OpenURL http://www.facebook.com/uplayonline", output);
        Assert.Contains("OpenURL http://www.twitter.com/uplayonline", output);
        Assert.Contains("OpenURL https://plus.google.com/", output);
    }

    [Fact]
    public void PlayIsBehindTheLicenceCheckOnAPhone()
    {
        var game = new Game();
        // On "--android" the eras open only after a licence check, which stores its time as a
        // file-time value.
        Assert.Contains("steam", Last(game.Run(Eras + "screen\n", "--android")));
        Assert.NotNull(game.Saved("LastLicenseCheck"));

        // A check 19 days old still lets the eras through while one 21 days old is refused, so the
        // limit lies between them.
        game.Save("LastLicenseCheck\t" + DateTime.Now.AddDays(-19).ToFileTime());
        Assert.Contains("steam", Last(game.Run(Eras + "screen\n", "--android")));

        game.Save("LastLicenseCheck\t" + DateTime.Now.AddDays(-21).ToFileTime());
        var refused = Last(game.Run(Eras + "screen\n", "--android"));
        Assert.Contains("seems to be not geniune", refused);
        Assert.DoesNotContain("steam", refused);
    }

    /// <summary>
    /// Drags 300 pixels to the left and waits 1.5 seconds for the scroll to settle.
    /// </summary>
    const string Drag = "press 600 240\nmove 300 240\nrelease 300 240\nwait 1.5\n";

    [Fact]
    public void ErasScrollByDraggingOpenTheirLevelsOrSayComingSoon()
    {
        var game = new Game();
        // Two drags reach the third era, which only says coming soon; Ok and Back return to the
        // menu.
        var soon = game.Run(Eras + Drag + Drag + "click 400 240\nwait 0.2\nscreen\n" + Ok + Back + "wait 1\nscreen\n").Split("\nscreen ");
        Assert.Contains("New levels and challenges coming soon in this new era.", soon[1]);
        // The pattern takes x as 211 or 212, so the era picture may stop a pixel either way.
        Assert.Matches("button 21[12],98 378x283 maglev", soon[1]);
        Assert.Contains("playbg", soon[2]);

        // One drag reaches the second era, whose first level shows as open and whose second does
        // not.
        var diesel = Last(game.Run(Eras + Drag + "click 400 240\nwait 3\nscreen\n"));
        Assert.Contains("label 32,30 96x120 1", diesel);
        Assert.DoesNotContain("label 156,30 96x120 2", diesel);
    }

    [Fact]
    public void AnEraIsDownloadedOnceAndKept()
    {
        var game = new Game();
        // The first visit to an era downloads it; probes at 0.8, 1.9 and 2.9 seconds see the
        // progress, the done message and the level selection.
        var screens = game.Run(Eras + "click 400 240\nwait 0.8\nscreen\nwait 1.1\nscreen\nwait 1\nscreen\n").Split("\nscreen ");
        Assert.Contains("Downloading 4", screens[1]);
        Assert.Contains("Done! Wait a moment please...", screens[2]);
        Assert.Contains("levelbg", screens[3]);
        // The download is kept as a file, so the next visit only loads it.
        Assert.True(File.Exists(Path.Combine(game.data, "1_steam.unity3d")));

        Assert.Contains("Loading. Wait a moment please...", game.Run(Eras + "click 400 240\nwait 0.8\nscreen\n"));
    }

    [Fact]
    public void ADownloadThatFailsSaysSo()
    {
        // The variable points the download at a location that does not exist; finally clears it so
        // later runs in the process use the default.
        Environment.SetEnvironmentVariable("TRAINCRISIS_ERAS_URL", "file:///nowhere/");
        try
        {
            Assert.Contains("Some error ocurred while downloading.", Last(new Game().Run(Eras + "click 400 240\nwait 1\nscreen\n")));
        }
        finally
        {
            Environment.SetEnvironmentVariable("TRAINCRISIS_ERAS_URL", null);
        }
    }

    [Fact]
    public void LevelSelectionShowsStarsLocksAndLoadsThePickedLevel()
    {
        var game = new Game();
        game.Save("LevelComplete_0_1\t4");
        // Clicks hit button centres: 338 90 for the button at 278,30 and 214 90 for the one at
        // 154,30.
        var output = game.Run(Steam + "screen\nclick 338 90\nwait 0.2\nscreen\nclick 214 90\nwait 1.5\nscreen\n");
        var levels = output.Split("\nscreen ")[1];
        Assert.Contains("You have 3", levels);
        Assert.Contains("button 154,30 120x120 levelbg", levels);
        Assert.Contains("button 278,30 120x120 levelblockbg", levels);
        Assert.Contains("button 402,30 120x120 levelblockbg_grey", levels);
        Assert.Contains("4 needed", levels);
        // The blocked level answers with an error sound and loads nothing.
        Assert.Contains("sound error", output.Split("\nscreen ")[2]);
        Assert.StartsWith("screen Steam_02", Last(output));

        var first = game.Run(Steam + "click 90 90\nwait 1.5\nscreen\nwait 3.5\nscreen\n").Split("\nscreen ");
        // The first level shows an intro scene for a few seconds before Steam_01.
        Assert.StartsWith("Steam_intro", first[1]);
        Assert.StartsWith("Steam_01", first[2]);
    }

    [Fact]
    public void LiteLocksTheLevelsPastTheFreeOnesUntilTheEraIsBoughtWithCoins()
    {
        var game = new Game();
        game.Save("LevelComplete_0_1\t2", "LevelComplete_0_2\t2");
        Assert.Contains("OpenURL market://details?id=com.studio.traincrisis\n", game.Run(Menu + "click 672 341\n", "--lite"));
        // Lite blocks level 3 even with levels 1 and 2 done.
        Assert.Contains("button 278,30 120x120 levelblockbg", Last(game.Run(Steam + "screen\n", "--lite")));

        // With no coins the unlock offer asks for 100 and opens the offer wall.
        var poor = game.Run(Steam + "click 338 90\nwait 1\nscreen\nclick 400 300\n", "--lite --android");
        Assert.Contains("You need 100 coins to unlock all levels", Last(poor));
        Assert.Contains("Tapjoy offer wall", poor);

        // The hook sets the static balance field to 150 before the run, so the offer can be
        // accepted.
        var rich = game.Run(Steam + "click 338 90\nwait 0.2\nscreen\n" + Yes + "wait 0.2\nscreen\n", "--lite --android",
            engine => engine.GetType("TapJoyCode").GetField("balance").SetValue(null, 150));
        Assert.Contains("You have 150 coins. Unlocking this era will cost you 100 coins.", rich.Split("\nscreen ")[1]);
        Assert.Contains("button 278,30 120x120 levelbg", Last(rich));
        // Buying stores under World0 the chain for era 0 and this device.
        Assert.Equal(EncDec.getWorldChain(0, "WORLD_CHAIN_SECRET", UnityEngine.SystemInfo.deviceUniqueIdentifier), game.Saved("World0"));

        var level = game.Run(Ready + "wait 11\n", "--lite Steam_02");
        Assert.Contains("showAd", level);
        Assert.Contains("hideAd", level);
    }

    [Fact]
    public void AnEraCodeCountsForItsOwnEraAndDeviceOnly()
    {
        var game = new Game();
        string device = UnityEngine.SystemInfo.deviceUniqueIdentifier;
        const string done = "LevelComplete_0_1\t2\nLevelComplete_0_2\t2";
        // A chain built for era 1, then one for another device id, each leave level 3 blocked;
        // only the matching era and device open it.
        game.Save(done, "World0\t" + EncDec.getWorldChain(1, "WORLD_CHAIN_SECRET", device));
        Assert.Contains("button 278,30 120x120 levelblockbg", Last(game.Run(Steam + "screen\n", "--lite")));
        game.Save(done, "World0\t" + EncDec.getWorldChain(0, "WORLD_CHAIN_SECRET", device + "x"));
        Assert.Contains("button 278,30 120x120 levelblockbg", Last(game.Run(Steam + "screen\n", "--lite")));
        game.Save(done, "World0\t" + EncDec.getWorldChain(0, "WORLD_CHAIN_SECRET", device));
        Assert.Contains("button 278,30 120x120 levelbg", Last(game.Run(Steam + "screen\n", "--lite")));
    }

    [Fact]
    public void OnAndroidTheBackKeyStepsBackAndAsksBeforeLeaving()
    {
        // Escape from the eras goes back to the menu; Escape on the menu asks, No dismisses, and
        // Escape then Yes quits.
        var output = new Game().Run(Eras + "key Escape\nwait 1.2\nscreen\nkey Escape 0.3\nwait 0.2\nscreen\n" + No + "wait 0.2\nscreen\nkey Escape\nwait 0.2\n" + Yes + "wait 0.1\nscreen\n", "--android");
        var screens = output.Split("\nscreen ");
        Assert.Contains("playbg", screens[1]);
        Assert.Contains("Are you sure you want to leave this game?", screens[2]);
        Assert.DoesNotContain("Are you sure", screens[3]);
        Assert.EndsWith("Application.Quit\n", screens[3]);
        // Equal first and last positions prove Quit is logged exactly once.
        Assert.Equal(output.IndexOf("Application.Quit"), output.LastIndexOf("Application.Quit"));

        // In a level Escape pauses, and a second Escape from the pause leaves to the menu.
        var level = new Game().Run(TutorialPlay + Ready + "key Escape 0.3\nwait 0.2\nscreen\nkey Escape\nwait 0.2\nscreen\n", "Steam_01 --android");
        Assert.Contains("Paused", level.Split("\nscreen ")[1]);
        Assert.StartsWith("screen MainMenu", Last(level));
    }

    const string Level3 = Ready + "wait 6\nclick 254 204\nclick 436 204\nwait 12\n";

    [Fact]
    public void NextLevelLoadsItOrSendsToTheMenuWhenItNeedsMoreStars()
    {
        var game = new Game();
        game.Save("LevelComplete_0_1\t1", "LevelComplete_0_2\t1");
        // Levels 1 and 2 stored as 1, plus this 3-star win, give the 3 shown, short of the 4 that
        // level 4 needs, so Next lands on the menu.
        var output = game.Run(Steam + "click 338 90\nwait 1.5\n" + Level3 + "screen\n" + Next + "wait 0.5\nscreen\n");
        Assert.Contains("Level complete!", output);
        Assert.StartsWith("screen MainMenu", Last(output));
        Assert.Contains("You have 3", Last(output));

        // From level 2, Next goes straight on to level 3.
        Assert.StartsWith("screen Steam_03", Last(game.Run(Steam + "click 214 90\nwait 1.5\n" + Ready + "wait 8\nclick 339 240\nwait 5\nclick 522 301\nwait 8\n" + Next + "wait 0.2\nscreen\n")));
    }

    [Fact]
    public void PastTheEraTheFinalSceneLeadsToTheNextEraOrToNewErasSoon()
    {
        var game = new Game();
        game.Save("LevelComplete_0_1\t4", "LevelComplete_0_2\t4", "LevelComplete_0_3\t4");
        // Level 4, opened by three stored 4s, is won with Barrier clicked at play; Next shows the
        // era's final scene and then the menu with the next era's picture.
        var output = game.Run(Steam + "click 462 90\nwait 1.5\n" + Ready + "click 509 131\nwait 15\n" + Next + "wait 0.2\nscreen\nwait 4\nscreen\n");
        var screens = output.Split("\nscreen ");
        Assert.StartsWith("Steam_final", screens[1]);
        Assert.StartsWith("screen MainMenu", Last(output));
        Assert.Contains("378x283 diesel", Last(output));

        // The second era's first level is won, and Next there reaches the closing message, the era
        // after it only saying coming soon.
        var last = game.Run(Eras + "press 600 240\nmove 300 240\nrelease 300 240\nwait 1.5\nclick 400 240\nwait 3\nclick 90 90\nwait 5\n" + TutorialPlay + Ready + "wait 0.5\nclick 491 210\nwait 11\n" + Next + "wait 4\nscreen\n");
        Assert.Contains("You are the greatest engineer of all time!", Last(last));
    }

    [Fact]
    public void LiteProposesTheUnlockPastTheFreeLevels()
    {
        var game = new Game();
        game.Save("LevelComplete_0_1\t4");
        // On lite, Next after winning level 2 offers the unlock instead of loading level 3.
        var output = game.Run(Steam + "click 214 90\nwait 1.5\n" + Ready + "wait 8\nclick 339 240\nwait 5\nclick 522 301\nwait 8\n" + Next + "wait 0.5\nscreen\n", "--lite");
        Assert.Contains("You can unlock all levels and remove ads for free earning 100 coins.", Last(output));
    }
}
