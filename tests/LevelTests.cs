/*
 * Each test runs a fresh or reused Game with a script of waits, clicks and probes, optionally
 * naming a level and flags, then reads the returned text. The text is cut at "\nscreen " or
 * "\nscene ", so each piece holds what one probe printed and index 0 holds everything before the
 * first probe. Last and Line are used to pick the final piece and one object's line. A Game reused
 * across Run calls keeps its saved values, which lets stored stars, skips and completions be
 * checked between plays.
 */
using Xunit;
using static Game;

// What a level does, played in the levels of the first era as the start builds them.
public class LevelTests
{
    const string Station = "click 339 240\n", Signal = "click 522 301\n", Bank = "click 254 204\n", Rocks = "click 436 204\n", Barrier = "click 509 131\n";
    /// <summary>
    /// WinLevel2 clicks Station 8 seconds after play and Signal 5 seconds later; the crash and
    /// early cases below shift only these waits, to 2.5 and to 4.5.
    /// </summary>
    const string WinLevel2 = Ready + "wait 8\n" + Station + "wait 5\n" + Signal + "wait 8\n";

    [Fact]
    public void ALevelWaitsPausedUntilPlayWithItsTargetsOnTheHud()
    {
        // The probes come before and after Ready, so the first screen shows the paused level and
        // the last scene shows it running.
        var output = new Game().Run("wait 2\nscreen\nscene\n" + Ready + "wait 2\nscene\n", "Steam_03");
        // Index 1 is what the first screen probe printed, two seconds in and still before play.
        var ready = output.Split("\nscreen ")[1];
        Assert.Contains("Ready?", ready);
        Assert.Contains("0/100", ready);
        // This label drops to 0 once the rocks are blasted below, so here it shows the 1 still
        // available.
        Assert.Contains("label 608,0 80x96 1", ready);
        Assert.Contains("speed 0.0", Line(ready, "green train ("));
        Assert.Contains("speed 4.0", Line(Last(output, "scene"), "green train ("));

        // Steam_01 shows its tutorial text in place of the Ready prompt, yet its train still
        // stands until play.
        var tutorial = new Game().Run("wait 1\nscreen\n" + Ready + "wait 1\nscene\n", "Steam_01");
        Assert.Contains("Click the switch, so that the red train turns", tutorial);
        Assert.DoesNotContain("Ready?", tutorial);
        Assert.Contains("speed 0.0", Line(Last(tutorial, "scene"), "red train ("));
    }

    [Fact]
    public void PauseResumesRestartsOrGoesBackToTheLevels()
    {
        // Two scenes one second apart inside the pause, then one after Next, show time standing
        // still and then resuming; the script then restarts and wins the level to prove the
        // restarted level is playable.
        var output = new Game().Run(Level1 + "wait 1\n" + Pause + "wait 1\nscreen\nscene\nwait 1\nscene\n" + Next + "wait 1\nscene\n"
            + Pause + Restart + "wait 0.2\nscreen\n" + TutorialPlay + Ready + "wait 0.5\n" + Switch1 + "wait 11\nscreen\n");
        // The pause screen is printed before the first scene probe, so it lands in piece 0.
        var scenes = output.Split("\nscene ");
        Assert.Contains("Paused", scenes[0]);
        // Both scenes fall inside the pause, so the red train's line must be identical.
        Assert.Equal(Line(scenes[1], "red train ("), Line(scenes[2], "red train ("));
        Assert.NotEqual(Line(scenes[2], "red train ("), Line(scenes[3], "red train ("));
        var screens = output.Split("\nscreen ");
        // screens[^2] is the probe right after Restart, where the tutorial text is back;
        // screens[^1] follows the winning switch click.
        Assert.Contains("Click the switch", screens[^2]);
        Assert.Contains("Level complete!", screens[^1]);
        Assert.StartsWith("screen MainMenu", Last(new Game().Run(Level1 + "wait 1\n" + Pause + Levels + "wait 0.2\nscreen\n")));
    }

    [Fact]
    public void ALevelNamedAtTheStartRestartsAndGoesOnAsFromTheLevelSelection()
    {
        // A level given at the start restarts to its own Ready prompt rather than to the menu.
        Assert.Contains("Ready?", Last(new Game().Run(Ready + "wait 1\n" + Pause + "wait 1\n" + Restart + "wait 0.2\nscreen\n", "Steam_03")));
        Assert.StartsWith("screen Steam_03", Last(new Game().Run(WinLevel2 + Next + "wait 0.2\nscreen\n", "Steam_02")));
    }

    [Fact]
    public void AWinShowsLevelCompleteWithItsStarsAndStoresThem()
    {
        var game = new Game();
        // A single Switch1 click at 0.5 seconds wins level 1 with full stars.
        var output = game.Run(Level1 + "wait 0.5\n" + Switch1 + "wait 11\nscreen\n");
        Assert.Contains("Level complete!", Last(output));
        // Splitting on " star" gives one more piece than there are matches, so three stars give
        // four pieces and the subtraction leaves 3.
        Assert.Equal(3, Last(output).Split(" star").Length - 1);
        // Three shown stars are stored as "4"; the other stored values below are read against
        // that.
        Assert.Equal("4", game.Saved("LevelComplete_0_1"));
        // The same Game keeps the stored result while Next goes on to Steam_02.
        Assert.StartsWith("screen Steam_02", Last(game.Run(Level1 + "wait 0.5\n" + Switch1 + "wait 11\n" + Next + "wait 0.2\nscreen\n")));

        // Three Switch1 clicks win with fewer stars, yet the stored 4 stays rather than being
        // lowered.
        game.Run(Level1 + "wait 0.5\n" + Switch1 + "wait 1\n" + Switch1 + "wait 1\n" + Switch1 + "wait 11\n");
        Assert.Equal("4", game.Saved("LevelComplete_0_1"));
    }

    [Fact]
    public void ClicksOverTheMinimumCostStarsAndGoldAddsThem()
    {
        var game = new Game();
        game.Run(Level1 + "wait 0.5\n" + Switch1 + "wait 1\n" + Switch1 + "wait 1\n" + Switch1 + "wait 11\n");
        // The same three clicks on a fresh Game store 2, which is why the 4 above shows a kept
        // best.
        Assert.Equal("2", game.Saved("LevelComplete_0_1"));

        // Stored completions for levels 1 and 2 open level 3, picked at 338 90, the centre of the
        // 278,30 120x120 button (278 + 60, 30 + 60).
        game.Save("LevelComplete_0_1\t4", "LevelComplete_0_2\t4");
        // The two clicks at 588 234 before Bank and Rocks go beyond the minimum, yet this run with
        // its gold still stores 4.
        game.Run(Steam + "click 338 90\nwait 1.5\n" + Ready + "wait 1\nclick 588 234\nwait 1\nclick 588 234\nwait 5\n" + Bank + Rocks + "wait 12\n");
        Assert.Equal("4", game.Saved("LevelComplete_0_3"));
    }

    [Fact]
    public void ALossShowsTryAgainWithRestartAndSkipsWhileTheyLast()
    {
        var game = new Game();
        // Twelve seconds without a click lose level 1; Next on the loss screen then skips it.
        var output = game.Run(Level1 + "wait 12\nscreen\n" + Next + "wait 0.2\nscreen\n");
        // screens[^2] is the loss screen, taken before Next.
        var lost = output.Split("\nscreen ")[^2];
        Assert.Contains("Try again!", lost);
        Assert.Contains("Skip level (3 left)", lost);
        Assert.Contains("reload", lost);
        Assert.StartsWith("screen Steam_02", Last(output));
        // The skip count drops from the 3 shown to 2 stored.
        Assert.Equal("2", game.Saved("NumberSkipsLeft"));
        Assert.Equal("1", game.Saved("LevelComplete_0_1"));

        // With a stored 3, a later skip leaves it at 3 rather than writing 1 over it.
        game.Save("LevelComplete_0_1\t3");
        game.Run(Level1 + "wait 12\n" + Next + "wait 0.2\n");
        Assert.Equal("3", game.Saved("LevelComplete_0_1"));

        // With no skips left, the loss screen no longer offers one.
        game.Save("NumberSkipsLeft\t0");
        Assert.DoesNotContain("Skip level", Last(game.Run(Level1 + "wait 12\nscreen\n")));
    }

    [Fact]
    public void ACrashAWrongColourOrTargetsNotMetLoseTheLevel()
    {
        // Station clicked 2.5 seconds after the first wait instead of WinLevel2's 5 ends with the
        // blue train derailed.
        var crash = new Game().Run(Ready + "wait 8\n" + Station + "wait 2.5\n" + Signal + "wait 8\nscene\nscreen\n", "Steam_02");
        Assert.Contains("derailed", Line(crash, "blue train ("));
        Assert.Contains("Try again!", Last(crash));

        // A click at 588 234 after Bank and Rocks sends the green train to a finish of the wrong
        // colour.
        var wrong = new Game().Run(Ready + "wait 6\n" + Bank + Rocks + "wait 3\nclick 588 234\nwait 10\nscene\nscreen\n", "Steam_03");
        Assert.Contains("finished wrong", Line(wrong, "green train ("));
        Assert.Contains("Try again!", Last(wrong));

        // Station at 4.5 seconds instead of 8 lets the red train finish, but 1 of 2 targets met
        // still loses.
        var early = new Game().Run(Ready + "wait 4.5\n" + Station + "wait 5\n" + Signal + "wait 8\nscene\nscreen\n", "Steam_02");
        Assert.Contains("finished ok", Line(early, "red train ("));
        Assert.Contains("1/2", Last(early));
        Assert.Contains("Try again!", Last(early));

        // Bank and Rocks at 3.2 seconds instead of 6 leave the gold target unmet.
        var poor = new Game().Run(Ready + "wait 3.2\n" + Bank + Rocks + "wait 12\nscreen\n", "Steam_03");
        Assert.Contains("Try again!", Last(poor));

        // Steam_04 with no Barrier click lets a car reach the yellow train.
        var car = new Game().Run(Ready + "wait 8\nscene\nscreen\n", "Steam_04");
        Assert.Contains("derailed", Line(car, "yellow train ("));
        Assert.Contains("Try again!", Last(car));
    }

    [Fact]
    public void TrainsFollowStraightCurvedAndCrossingRailsAndDerailOffTheTrack()
    {
        // WinLevel2 ends with no extra wait, so these are the resting positions after the win; the
        // wagon sits 4.5 behind its engine along z (12.2 - 7.7).
        var scene = Last(new Game().Run(WinLevel2 + "scene\n", "Steam_02"), "scene");
        Assert.StartsWith("red train (30.0, 0.5, 12.2)", Line(scene, "red train (").Trim());
        Assert.EndsWith("speed 0.0 finished ok", Line(scene, "red train ("));
        Assert.StartsWith("red wagon (29.9, 0.5, 7.7)", Line(scene, "red wagon (").Trim());
        Assert.StartsWith("blue train (15.0, 0.5, 12.3)", Line(scene, "blue train (").Trim());

        // Without Switch1 the tutorial train runs on and leaves the track near x = 26.
        var derailed = Last(new Game().Run(TutorialPlay + Ready + "wait 9\nscene\n", "Steam_01"), "scene");
        Assert.Contains("derailed", Line(derailed, "red train ("));
        Assert.Contains("(26.", Line(derailed, "red train ("));
    }

    [Fact]
    public void ASwitchTurnsOnAClickAndRefusesWhileMovingOrUnderATrain()
    {
        // Switch1 at play, a click at 400 289 a tenth of a second later, another one second later,
        // then Switch1 after four more seconds while the train is over the switch.
        var output = new Game().Run(TutorialPlay + Ready + Switch1 + "wait 0.1\nscene\nclick 400 289\nwait 0.1\nscene\nwait 1\nclick 400 289\nwait 1\nscene\n"
            + "wait 4\n" + Switch1 + "wait 0.1\nscene\n", "Steam_01");
        var scenes = output.Split("\nscene ");
        // scenes[1] shows the accepted turn: count 1, green highlight, the turn animation and the
        // a rail model.
        Assert.Contains("clicks 1", scenes[1]);
        Assert.Contains("green", Line(scenes[1], "hilight_plane (17.5"));
        Assert.Contains("playing 1direccio1", scenes[1]);
        Assert.Contains("railways_bifurc_a_01", scenes[1]);
        // The click while the switch still moves is refused: the count stays 1 and the highlight
        // turns red.
        Assert.Contains("clicks 1", scenes[2]);
        Assert.Contains("red", Line(scenes[2], "hilight_plane (17.5"));
        // A second later the switch has settled, so the click counts and the rail changes to the b
        // model.
        Assert.Contains("clicks 2", scenes[3]);
        Assert.Contains("railways_bifurc_b_01", scenes[3]);
        Assert.Contains("clicks 2", scenes[4]);
        Assert.Contains("red", Line(scenes[4], "hilight_plane (17.5"));

        // Eight seconds after the first turn the train is on the switch, so the second Switch1 is
        // refused and the count stays 1.
        var rear = Last(new Game().Run(TutorialPlay + Ready + "wait 0.5\n" + Switch1 + "wait 8\n" + Switch1 + "wait 0.1\nscene\n", "Steam_01"), "scene");
        Assert.Contains("clicks 1", rear);
        Assert.Contains("red", Line(rear, "hilight_plane (17.5"));
    }

    [Fact]
    public void AStationStopsItsTrainBoardsPassengersAndSendsItOnAClick()
    {
        // Station is clicked once before Ready, where it is refused, and once after both
        // passengers have boarded.
        var output = new Game().Run(Station + "wait 0.1\nscene\n" + Ready + "wait 4.5\nscreen\nscene\nwait 2\nscreen\n" + Station + "wait 0.1\nscene\nwait 2\nscene\n", "Steam_02");
        var scenes = output.Split("\nscene ");
        Assert.Contains("red", Line(scenes[1], "hilight_plane (0.0"));
        Assert.Contains("clicks 0", scenes[1]);
        Assert.EndsWith("speed 0.0", Line(scenes[2], "red train ("));
        var screens = output.Split("\nscreen ");
        // screens[1] at 4.5 seconds shows one passenger boarded; screens[2] two seconds later
        // shows both and the ready sound.
        Assert.Contains("1/2", screens[1]);
        Assert.Contains("sound passenger", screens[1]);
        Assert.Contains("2/2", screens[2]);
        Assert.Contains("sound bipbip", screens[2]);
        // The Station click after boarding is counted and the train leaves.
        Assert.Contains("clicks 1", scenes[3]);
        Assert.DoesNotContain("speed 0.0", Line(scenes[4], "red train ("));
    }

    [Fact]
    public void ABankFillsItsColoursTrainWithGoldUpToItsLimit()
    {
        var output = new Game().Run(Ready + "wait 5\nscene\nscreen\nwait 4\nscreen\n" + Bank + "wait 2\nscene\n", "Steam_03");
        var scenes = output.Split("\nscene ");
        Assert.Contains("speed 0.0", Line(scenes[1], "green train ("));
        Assert.Contains("playing coins", Line(scenes[1], "coin ("));
        var screens = output.Split("\nscreen ");
        Assert.Contains("sound Rail banco", screens[1]);
        // By the time Bank is clicked the train carries 300 against the target of 100.
        Assert.Contains("300/100", screens[2]);
        Assert.Contains("clicks 1", scenes[2]);
        Assert.DoesNotContain("speed 0.0", Line(scenes[2], "green train ("));
    }

    [Fact]
    public void ASignalSwitchesOnAClickAndRocksOpenWithTntWhileItLasts()
    {
        var signal = new Game().Run(Ready + "wait 4\nscene\n" + Signal + "wait 2\nscene\n", "Steam_02").Split("\nscene ");
        Assert.Contains("stop", Line(signal[1], "Railway_semaforo"));
        Assert.Contains("speed 0.0", Line(signal[1], "blue train ("));
        Assert.Contains("go", Line(signal[2], "Railway_semaforo"));
        Assert.DoesNotContain("speed 0.0", Line(signal[2], "blue train ("));

        // Bank at 6 seconds, Rocks once the train waits at them, then Rocks again after the one
        // blast is used up.
        var rocks = new Game().Run(Ready + "wait 6\n" + Bank + "wait 6\nscene\n" + Rocks + "wait 0.5\nscene\nscreen\n" + Rocks + "wait 0.1\nscene\nwait 1\nscene\n", "Steam_03").Split("\nscene ");
        Assert.Contains("stop", Line(rocks[1], "Railway_rocks"));
        Assert.Contains("speed 0.0", Line(rocks[1], "green train ("));
        Assert.DoesNotContain("finished", Line(rocks[1], "green train ("));
        Assert.Contains("go", Line(rocks[2], "Railway_rocks"));
        // The blast moves the camera off its resting position and throws the cow from (3, 0, 7) to
        // (-25, 0, 12).
        Assert.DoesNotContain("(2.0, 150.0, -3.0)", Line(rocks[2], "Main Camera"));
        Assert.DoesNotContain("(3.0, 0.0, 7.0)", Line(rocks[2], "cow ("));
        Assert.Contains("cow (-25.0, 0.0, 12.0)", rocks[2]);
        Assert.Contains("label 608,0 80x96 0", rocks[2]);
        // The second Rocks click is refused: red highlight, and the count stays 2 from Bank and
        // the first Rocks.
        Assert.Contains("red", Line(rocks[3], "hilight_plane (5.0"));
        Assert.Contains("clicks 2", rocks[3]);
        Assert.DoesNotContain("speed 0.0", Line(rocks[4], "green train ("));
    }

    [Fact]
    public void CarsDriveBrakeAndCrashAndTheBarrierHoldsThemForFiveSeconds()
    {
        // Barrier is clicked at play; scenes are taken at 0.5 seconds, 5.5 seconds and 19.5
        // seconds.
        var held = new Game().Run(Ready + Barrier + "wait 0.5\nscene\nwait 5\nscene\nscreen\nwait 14\nscene\n", "Steam_04").Split("\nscene ");
        Assert.Contains("playing barrier_down", held[1]);
        Assert.Contains("car (-10.0, 0.5, 0.3) screen (217.0, 236.0) speed 0.0", held[1]);
        // After five seconds the barrier rises with the green-light sound and the held car drives
        // on.
        Assert.Contains("playing barrier_up", held[2]);
        Assert.Contains("sound green light", held[2]);
        Assert.DoesNotContain("speed 0.0", Line(held[2], "car (-"));
        Assert.Contains("finished ok", Line(held[3], "yellow train ("));
        // At the end one car stands at (34.8, 0.5, 15.8) while the held car, matched by its
        // negative x, is at z 4.7.
        Assert.Equal("car (34.8, 0.5, 15.8) screen (764.0, 47.0) speed 0.0", Line(held[3], "car (").Trim());
        Assert.Contains("4.7) screen", Line(held[3], "car (-"));

        var crash = Last(new Game().Run(Ready + "wait 12\nscene\n", "Steam_04"), "scene");
        Assert.Contains("derailed", Line(crash, "broken-down car ("));
        Assert.Contains("derailed", Line(crash, "fast car ("));
    }

    [Fact]
    public void ATapOnAPhoneActsAsAClick()
    {
        // "--android" makes input come as touches; the same point is tapped once before and once
        // after Ready.
        var output = new Game().Run(TutorialPlay + "touch 491 210\nwait 0.1\nscene\n" + Ready + "touch 491 210\nwait 0.1\nscene\n", "Steam_01 --android");
        var scenes = output.Split("\nscene ");
        Assert.Contains("clicks 0", scenes[1]);
        Assert.Contains("clicks 1", scenes[2]);
        Assert.Contains("railways_bifurc_a_01", scenes[2]);
    }

    [Fact]
    public void CowsIdleAtRandomPhasesTexturesScrollAndSoundsPlay()
    {
        var output = new Game().Run("scene\n" + Ready + "wait 6\n" + Bank + "wait 5\nscene\nscreen\n", "Steam_03");
        var scenes = output.Split("\nscene ");
        // The text after "idle" on the two cows' lines must differ, showing unequal idle phases.
        Assert.NotEqual(Line(scenes[1], "cow (3.0").Split("idle")[1], Line(scenes[1], "cow (7.0").Split("idle")[1]);
        // The river's texture offset starts at zero and has moved by the second scene.
        Assert.Contains("uv (0.0, 0.0)", Line(scenes[1], "river"));
        Assert.DoesNotContain("uv (0.0, 0.0)", Line(scenes[2], "river"));
        Assert.Contains("sound Rail banco", output);
        Assert.Contains("sound bell", Last(output));
    }
}
