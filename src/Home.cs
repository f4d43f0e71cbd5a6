using System;
using UnityEngine;

/// <summary>
/// The home screen: Play, the daily challenge calendar, and the way back from a level.
/// </summary>
public class Home : MonoBehaviour
{
    public GameObject homeScreen;
    public GameObject dailyChallenge;
    public UITweenAlpha levelFade;

    void Start()
    {
        // The first launch is the install day, the first day the calendar opens.
        if (Prefs.Instance.pref_nbLaunch.val == 0)
            Prefs.Instance.pref_installDate.val = DateTime.Now;
        Prefs.Instance.pref_nbLaunch.val++;

        Sounds.Instance.PlayMusic(Music.Home);
    }

    /// <summary>
    /// Classic play resumes after the best level reached, at most at the last level.
    /// </summary>
    public void Play()
    {
        Game.game3D.isDaily = false;
        Game.game3D.currentLevel = Mathf.Min(Prefs.Instance.pref_levelsProgress.val + 1, Game.nbMaxLevels);
        StartLevel();
    }

    public void ClickDailyChallenge(int day, int month, int year)
    {
        Game.game3D.isDaily = true;
        Game.game3D.curDayLaunched = new DateTime(year, month, day);
        Game.game3D.currentLevel = Game.game3D.dailyLvlID();
        StartLevel();
    }

    void StartLevel()
    {
        homeScreen.SetActive(false);
        Game.game3D.NewGame();
        Game.game3D.NewLevelTrack();
    }

    public void Click_Home_From_InGame(string from)
    {
        Game3D game = Game.game3D;
        Sounds.Instance.StopSoundLoop(SFX.Timer);
        Sounds.Instance.StopMusic(Music.InGame, 0.5f);
        Sounds.Instance.PlayMusic(Music.Home);

        game.ingame.SetActive(false);
        game.pause.SetActive(false);
        game.goodJob.SetActive(false);
        game.gameOver.SetActive(false);
        game.puzzle.SetActive(false);
        game.endGame.SetActive(false);
        homeScreen.SetActive(true);
    }
}
