/*
 * Handles the main-screen buttons: music and sound toggles, starting a run, the tutorial, and
 * social sign-in and leaderboards. Start finds the GameManager on the main camera, and every other
 * method goes through it. The toggles store the new setting in the manager's StoreData and then
 * ask the manager to apply it. PlayGame hands control to the manager by clearing its pause, crash
 * and spawn flags and recording the start time.
 */
using UnityEngine;
using ELVEDOR.Common;

public class MainScreenManager : MonoBehaviour {

    //--------------------------------------------------------Mainscreen Buttons Reference-------------------------
    public UISlicedSprite music;
    public UISlicedSprite sound;
    public UISlicedSprite sign;

    public TweenPosition mainMenuTween;
    public TweenPosition SoundButtonTween;
    public TweenPosition pauseButton;

    public TweenPosition helpPanel;
    public TweenPosition gameCenterPanel;
    
    private GameManager managerScript;
    private GameObject[] leaderboards;
    //----------------------------------------------------Methods--------------------------------------------------
    // Use this for initialization
    void Start()
    {
        gameCenterPanel.gameObject.SetActive(false);
        managerScript = Camera.main.gameObject.GetComponent<GameManager>();
    }

    /// <summary>
    /// The sprite name stands for the current state: "music" means on. Pressing it switches to
    /// "stop" and stores true before UpdateMusic reads the stored state back.
    /// </summary>
    private void MusicToggle()
    {
        if (music.spriteName == "music")
        {
            music.spriteName = "stop";
            managerScript.data.SetMusicState(true);
        }
        else
        {
            music.spriteName = "music";
            managerScript.data.SetMusicState(false);
        }
		managerScript.UpdateMusic();
    }

    private void SoundToggle()
    {
        if (sound.spriteName == "sound")
        {
            sound.spriteName = "sound_off";
            managerScript.data.SetSoundState(true);
        }
        else
        {
            sound.spriteName = "sound";
            managerScript.data.SetSoundState(false);
        }

		managerScript.UpdateSound();
    }

    /// <summary>
    /// The time scale, crashed and cancelSpawn are reset so that a run started after a pause or a
    /// crash is not left frozen or without spawning.
    /// </summary>
    private void PlayGame()
    {
        managerScript.isMainMenu = false;
        managerScript.SetIsGamePaused(false);    
        mainMenuTween.Play(true);
        SoundButtonTween.Play(true);
        helpPanel.Play(true);
        managerScript.StartGameSound();
		pauseButton.Play(false);
        gameCenterPanel.Play(true);
        #region ReEnabling things IF found bugged
		if (Time.timeScale != 1.0f)
		{
			Time.timeScale = 1;
		}

        if (managerScript.crashed)
        {
            managerScript.crashed = false;
        }

        if (managerScript.cancelSpawn)
        {
            managerScript.cancelSpawn = false;
        }

        #endregion
        // VehicleCrashed subtracts this value to work out the run duration.
        managerScript.gameStartTime = Time.timeSinceLevelLoad;
        managerScript.signIn.Play(true);
        managerScript.leaderBoards.Play(true);
    }

    public void PlayAfterTutorial()
    {
        // A stored tutorial flag of 1 starts play at once, and 0 opens the first tutorial page.
        // Any other value does nothing.
        if (managerScript.data.GetTutorial() == 1)
        {
            PlayGame();
        }
        else if(managerScript.data.GetTutorial() == 0)
        {
            managerScript.tutorialPanel.SetActive(true);
            managerScript.tut1.Play(true);
        }
    }

    private void ShowTutorial()
    {
        managerScript.tut1.Play(false);
        managerScript.tut2.Play(false);
        managerScript.tut3.Play(false);
        managerScript.tut4.Play(false);
        managerScript.tutorialHelp = true;
        managerScript.tutorialPanel.SetActive(true);
        managerScript.tut1.Play(true);
    }

    private void OnSignIn()
    {
        // The authentication result is stored as 1 for success and 0 for failure.
        Social.localUser.Authenticate(success => managerScript.data.SetSignedState(success ? 1 : 0));
    }

    private void OnLeaderBoard()
    {
        Social.ShowLeaderboardUI();
    }

    private void ShowGameCenter()
    {
        gameCenterPanel.gameObject.SetActive(true);
    }
}
