/*
 * Plays the 3D scene end to end through taps, drags and game time. It covers classic, colour and
 * loop levels up to Good Job, the tutorial hand, and the timer with game over, extra time and
 * pause. It also covers the board-turning slider, the end and rate screens, and the home buttons'
 * bubbles. Each test starts on a new empty save folder, and Restart3D starts again on that same
 * folder, which is how saved progress is checked.
 */
using StandIn;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class PlayTests
{
    [Fact]
    public void AClassicLevelPlaysToGoodJobAndProgressIsKept()
    {
        Play.Start3D();
        Play.Level(2);
        Assert.Equal("Level 2", Play.Find("Canvas/InGame/Normal/Level").GetComponent<UnityEngine.UI.Text>().text);

        Play.SolveLevel(2);
        Driver.Run(3f);
        Assert.True(Game.Instance.goodJob.activeSelf);
        Assert.Equal(2, Prefs.Instance.pref_levelsProgress.val);

        // Restart3D keeps this test's save folder, so with progress at 2, Play opens level 3.
        Play.Restart3D();
        Play.Tap("Canvas/HomeScreen/Play");
        Assert.Equal(3, Game.Instance.currentLevel);
    }

    [Fact]
    public void TheTutorialHandShowsTheSlotsToTurnInTurn()
    {
        Play.Start3D();
        Play.Tap("Canvas/HomeScreen/Play");
        Driver.Run(4f);
        Game3D game = Game.game3D;
        // The tutorial asks for slot 1 and then slot 6, and the hand is parented to the slot to
        // tap next.
        Assert.Equal(new[] { 1, 6 }, Game3D.listTutoMoves);
        Assert.Same(game.btns[1].transform, game.tutoHand.parent);

        // A slot away from the hand doesn't turn.
        int rotation = game.btns[4].rotation;
        Play.Tap("Board/Grid/4");
        Assert.Equal(rotation, game.btns[4].rotation);

        Play.Tap("Board/Grid/1");
        Assert.Same(game.btns[6].transform, game.tutoHand.parent);
        Play.Tap("Board/Grid/6");
        Assert.False(game.tutoHand.gameObject.activeSelf);
        Driver.Run(3f);
        Assert.True(game.goodJob.activeSelf);
        Assert.Equal(1, Prefs.Instance.pref_tutoDone[0]);
    }

    [Fact]
    public void AColourLevelPlaysToGoodJob()
    {
        Play.Start3D();
        Play.Level(9);
        Play.SolveLevel(9);
        Driver.Run(3f);
        Assert.True(Game.Instance.goodJob.activeSelf);
    }

    [Fact]
    public void ATargetFedTheWrongColourDoesNotCount()
    {
        Game3D game = Play.Board3x3(GameMode.Colors);

        // Red from 0 and blue from 6 meet at 4 on their way to the violet target at 5; the curve
        // at 7 is turned away from blue.
        game.LoadColorGame("4121_2000_0000_0000_3030_4204_4122_2020_0000");
        // Target 5 is reached, but by red alone, so it is not counted as connected.
        Assert.True(game.btns[5].linkedToStart);
        Assert.Equal(SlotTargetColor.Rouge, game.btns[5].WaterColor());
        Assert.Equal(0, game.NbConnected);

        for (int i = 0; i < 3; i++)
            game.btns[7].Turn(true);
        // After three turns, slot 7 passes blue on as well, target 5 gets violet water, and only
        // now does it count.
        Assert.Equal(SlotTargetColor.Violet, game.btns[5].WaterColor());
        Assert.Equal(1, game.NbConnected);
    }

    [Fact]
    public void ALoopLevelIsSolvedThroughItsWraps()
    {
        Play.Start3D();
        Play.Level(11);
        Game3D game = Game.game3D;
        // Slot 3 shows its first hole, and its top link is the wrap to slot 15.
        Assert.True(game.btns[3].g_holes[0].activeSelf);
        Assert.Equal(15, game.btns[3].pathesParams.top.nextSlotID);

        Play.SolveLevel(11);
        Assert.True(game.btns[15].linkedToStart);
        Driver.Run(3f);
        Assert.True(game.goodJob.activeSelf);
        Assert.Equal(1, Prefs.Instance.pref_nbLvlDoneWith1Loop.val);
    }

    [Fact]
    public void TheTimerRunsOutToGameOverAndAFinishedAdAddsTime()
    {
        Play.Start3D();
        Play.Level(14);
        Game3D game = Game.game3D;
        Assert.True(game.ui_timer[0].alpha == 1f);

        // The result is set before the time runs out, which is what leaves Extra Time interactable
        // at Game Over; the next test leaves it unset and the button is off.
        Advertisement.standInResult = ShowResult.Finished;
        // One second past the time limit ends the level.
        Driver.Run(Game.maxTimer + 1f);
        Assert.True(game.gameOver.activeSelf);
        Assert.Equal("0:00", game.txt_timer.text);
        Assert.True(game.btn_UA.interactable);

        Play.Tap("Canvas/GameOver/ExtraTime");
        Assert.False(game.gameOver.activeSelf);
        Assert.True(game.ingame.activeSelf);
        Driver.Frame();
        Assert.Equal("0:30", game.txt_timer.text);
    }

    [Fact]
    public void WithoutAnAdTheExtraTimeButtonGoesOff()
    {
        Play.Start3D();
        Play.Level(14);
        Driver.Run(Game.maxTimer + 1f);
        Assert.True(Game.Instance.gameOver.activeSelf);
        // With no ad result set, Extra Time is off, and Retry starts the same level again.
        Assert.False(Game.Instance.btn_UA.interactable);

        Play.Tap("Canvas/GameOver/Retry");
        Assert.True(Game.Instance.ingame.activeSelf);
        Assert.Equal(14, Game.Instance.currentLevel);
    }

    [Fact]
    public void PauseStopsTheClockAlsoInTheBackground()
    {
        Play.Start3D();
        Play.Level(14);
        Driver.Run(2f);
        Driver.ApplicationPause(true);
        Assert.True(Game.Instance.pause.activeSelf);
        float time = Game.curTimer;
        Driver.Run(5f);
        // ApplicationPause(true) opens the pause panel, and curTimer stays put over five seconds
        // of run time.
        Assert.Equal(time, Game.curTimer);

        Play.Tap("Canvas/Pause/Resume");
        Driver.Run(1f);
        Assert.True(Game.curTimer > time);
    }

    [Fact]
    public void TheSliderTurnsTheBoardOnlyWhileShown()
    {
        Play.Start3D();
        Play.Level(2);
        Game3D game = Game.game3D;
        GameObject slider = Play.Find("Canvas/InGame/Normal/RotateSlider");

        Driver.Drag(slider, 100f, 0f);
        // Before Rotate is tapped the slider is not shown, so the drag changes nothing and the
        // grid stays under its base parent.
        Assert.Equal(0f, game.sliderClassic.value);
        Assert.Same(game.baseGridParent, game.grid.parent);

        Play.Tap("Canvas/InGame/Normal/Rotate");
        Driver.Drag(slider, 100f, 0f);
        // The stub slider adds delta.x / sizeDelta.x, so 100 px giving 0.25 means a slider 400
        // wide. The grid then sits under rotateParent, turned to 270 degrees.
        Assert.Equal(0.25f, game.sliderClassic.value, 3);
        Assert.Same(game.rotateParent, game.grid.parent);
        Assert.Equal(270f, game.rotateParent.localEulerAngles.y, 1);
    }

    [Fact]
    public void TheLastLevelEndsOnTheEndScreenWhoseRateReachesThePlugin()
    {
        Play.Start3D();
        Play.Level(Game.nbMaxLevels);
        Play.SolveLevel(Game.nbMaxLevels);
        Driver.Run(3f);
        Assert.True(Game.game3D.endGame.activeSelf);
        Assert.Contains("River Tiles", Game.game3D.txt_endGame.text);

        var output = new System.IO.StringWriter();
        // Console output is captured only around the Rate tap and is set back to standard output
        // before the check, which looks for the plugin's rate line.
        System.Console.SetOut(output);
        Play.Tap("Canvas/EndGame/Rate");
        System.Console.SetOut(new System.IO.StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.Contains("PluginScript: rate", output.ToString());
    }

    [Fact]
    public void TheRatePromptComesAtItsCountThenGoodJob()
    {
        Play.Start3D();
        // With three levels already done, finishing level 4 brings up the rate prompt ahead of
        // Good Job, which waits for No.
        Prefs.Instance.pref_nbLvlsDone.val = 3;
        Play.Level(4);
        Play.SolveLevel(4);
        Driver.Run(3f);
        Assert.True(AskFor.Instance.panel.activeSelf);
        Assert.False(Game.Instance.goodJob.activeSelf);

        Play.Tap("Canvas/RatePrompt/No");
        Assert.True(Game.Instance.goodJob.activeSelf);
    }

    [Fact]
    public void AHomeButtonGrowsABubbleFromThePoolThatGoesBackAfterItsTime()
    {
        Play.Start3D();
        Play.Tap("Canvas/HomeScreen/Settings");
        // The pool no longer holds Bubble0, because the tap moves it under the Settings button and
        // scales it up.
        Assert.Null(Driver.Find("Canvas/Bubbles/Bubble0"));
        Transform bubble = Play.Find("Canvas/HomeScreen/Settings/Bubble0").transform;
        Assert.NotEqual(Vector3.zero, bubble.localScale);

        Driver.Run(0.5f);
        Assert.Same(Play.Find("Canvas/Bubbles").transform, bubble.parent);
        // Half a second later the bubble is back in the pool at zero scale.
        Assert.Equal(Vector3.zero, bubble.localScale);
    }
}
