/*
 * Runs the game session: it loads the saved sound, music and high-score settings at start, raises
 * the score and difficulty as cars pass, offers and applies timed power-ups, and handles crash,
 * game over, pause, restart and the return to the main menu. Score updates drive most of it.
 * UpdateScoreAndCheckForPower schedules a power offer or a special vehicle a few points ahead, and
 * a chosen power runs through SetCurrentPowerTypeAndStartPower until the once-a-second
 * CheckForPowerDuration timer puts the cars back to normal. Cars are reached by scanning active
 * GameObjects for their tags. Other scripts such as MainScreenManager read and write the shared
 * flags crashed, cancelSpawn and isMainMenu. Start must run first, because it looks up the
 * StoreData, PoolManager, audio and ad objects the other methods use.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ELVEDOR.Common;

public class GameManager : MonoBehaviour {

	public AnimateCam animationCamScript;
    public AudioClip initialEngineStart;
    public AudioClip carStopSound;
    public AudioClip carFastSound;
    public AudioClip carHornSound;
    public AudioClip gameMusic;
    public AudioClip vehicleCrashSound;
    /// <summary>
    /// Plays the looping game music from this object's own AudioSource, while
    /// initialEndAudioControls plays one-shot engine-start and crash clips.
    /// </summary>
    public AudioSource gameScreenAudioControls;
    public AudioSource initialEndAudioControls;
    public UILabel scoresLabel;
    private int numberOfCarsPassed = 0;
    /// <summary>
    /// Set true only when StopCarsOnCrash actually stops the cars, not at the moment of impact.
    /// Restart and MainScreenManager.PlayGame clear it.
    /// </summary>
    public bool crashed = false;

    public enum CarType
    {
        FrontCar, BackCar, RightCar, LeftCar
    }

    private int score;
    private bool isGamePaused;
    /// <summary>
    /// Set by UpdateCarStates(Stopped) and VehicleCrashed. Cleared when a power ends, on Restart
    /// and by MainScreenManager.PlayGame.
    /// </summary>
    public bool cancelSpawn;

    public Transform leftCars;
    public Transform rightCars;
    public Transform frontCars;
    public Transform backCars;

    public PowerType currentPowerType;
    public CarType freezeCarType;

    /// <summary>
    /// GetSpeed draws from this range. Both ends rise by one together during play, and
    /// RefreshScores restores them from startMinSpeed and startMaxSpeed.
    /// </summary>
    public int minSpeed;
    public int maxSpeed; 
    private int startMinSpeed;
    private int startMaxSpeed;

    /// <summary>
    /// These are seconds, counted down one per second by CheckForPowerDuration.
    /// </summary>
    private float freezePowerDuration = 5; 
    private float slowPowerDuration = 5;
    private float stopPowerDuration = 5;

    private PoolManager poolManagerScript;
    public FreezeType currentFreezeType;
    private float powerDuration;

    /// <summary>
    /// Holds the score at which the next special vehicle or power offer fires. Zero means nothing
    /// is pending, because the score is already at least 1 when it is compared.
    /// </summary>
    private int scoreForSpecialVehicle;
    private int scoreForPower;

    private PowerType offeredPower;

    public bool isMainMenu;
    public bool isGameOver;

    private GameObject carSmoke;

    //----------------------------------------------Animations-----------------
    public TweenPosition tweenFreezePowerUp;
    public TweenPosition tweenSlowDownPowerUp;
    public TweenPosition tweenStopAllPowerUp;
    public TweenPosition tweenRestartButton;
    public TweenPosition tweenPauseScreen;
    public TweenPosition tweenGameOver;
	public TweenPosition pauseButton;
    public TweenPosition tweenMainMenu;
    public TweenPosition tweenSoundPanel;
    public TweenPosition tweenTapToContinue;
    public TweenPosition tweenHelpPanel;
    public TweenPosition tweenClock;

    public TweenPosition signIn;
    public TweenPosition leaderBoards;
    public TweenPosition gameCenter;

    public GameObject redLight;
    private Vector3[] redLightPositionArray;

    public TweenPosition tut1;
    public TweenPosition tut2;
    public TweenPosition tut3;
    public TweenPosition tut4;

    public GameObject tutorialPanel;
    
    //------------------------------------------------------------------------

    int specialVehicleModulus;

    public UILabel currentScoreLabel;
    public UILabel bestScoreLabel;
    public UILabel duration;
    public UILabel highScoreLabel;
    /// <summary>
    /// Written by MainScreenManager.PlayGame; VehicleCrashed subtracts it to get the run length.
    /// </summary>
    public float gameStartTime;
    public float totalGameDuration;
    int minutes;
    int seconds;
	public UISprite fadeOutTest;
    public StoreData data;
    public UIFilledSprite clockDial; 
    public bool tutorialHelp;
    public bool isTouchToContinue;
    public AudioListener listener;
    private MainScreenManager buttonsManager;
    public AudioSource[] allAudioSources;

    public AdsHandler adManagerScript;
    GameObject GooglePlusSignin;

    //--------------------------------------------------------METHODS--------------------------------------------

    //----------------------------------------------Initialize Variables-----------
    void Start()
    {        
        isMainMenu = true;
        isGameOver = false;

        animationCamScript = GetComponent<AnimateCam>();
        animationCamScript.enabled = false;

        // The starting speeds are captured here, before any score increase, so RefreshScores can
        // restore them.
        specialVehicleModulus = 23;
        startMinSpeed = minSpeed;
        startMaxSpeed = maxSpeed;

        currentPowerType = PowerType.PowerType_None; 
        score = 0;
        isTouchToContinue = false;
        // GameObject.Find looks objects up by name, so these scene objects must exist; otherwise
        // GetComponent is called on null and throws.
        data = GameObject.Find("PlayerPrefrences").GetComponent<StoreData>();
        data.SetCurrentScore(score);
        powerDuration = 0;
        currentFreezeType = FreezeType.FreezeType_None;
        poolManagerScript = gameObject.GetComponent<PoolManager>();
        // A run starts paused, and MainScreenManager.PlayGame clears the flag.
        SetIsGamePaused(true);

        initialEndAudioControls = GameObject.Find("EnviornmentListener").GetComponent<AudioSource>();
        gameScreenAudioControls = GetComponent<AudioSource>();
        // The music starts unconditionally here; the music-state check below stops it again if it
        // was saved as off.
        gameScreenAudioControls.clip = gameMusic;
        gameScreenAudioControls.loop = true;
        gameScreenAudioControls.Play();
        carSmoke = GameObject.FindGameObjectWithTag("Smoke");

        //----Audio Controls
        listener = GameObject.Find("EnviornmentListener").GetComponent<AudioListener>();
        buttonsManager = GameObject.Find("ButtonsManager").GetComponent<MainScreenManager>();
        // A stored value of 1 means off and 0 means on, as the branch comments say. Any other
        // value leaves the audio and the button sprite unchanged.
        if (data.GetSoundState() == 1)
        {
            //sound off
            StopAllAudio();
            buttonsManager.sound.spriteName = "sound_off";
        }
        else if (data.GetSoundState() == 0)
        {
            //sound on
            PlayAllAudio();
            buttonsManager.sound.spriteName = "sound";
        }

        if (data.GetMusicState() == 1)
        {
            //music off
            this.audio.clip = gameMusic;
            this.audio.Stop();
            buttonsManager.music.spriteName = "stop";
        }
        else if (data.GetMusicState() == 0)
        {
            //music on
            this.audio.clip = gameMusic;
            this.audio.Play();
            buttonsManager.music.spriteName = "music";
        }

        adManagerScript = GameObject.Find("AdsManager").GetComponent<AdsHandler>();
        highScoreLabel.text = string.Empty + data.GetHighScore();
    }
    //------------------------------------------------------------------------



    //----------------------------------------------Audio Controls-----------
    void StopAllAudio()
    {
        // Every listed source is muted except this object's own music source, which the separate
        // music setting controls. PauseGame uses this too.
        foreach (AudioSource source in allAudioSources)
        {
            if (source != GetComponent<AudioSource>())
            {
                source.mute = true;
            }
        }
    }

    /// <summary>
    /// Unlike StopAllAudio, this unmutes the music source as well.
    /// </summary>
    void PlayAllAudio()
    {
        foreach (AudioSource source in allAudioSources)
        {
            source.mute = false;
        }
    }

    /// <summary>
    /// Applies a sound state that MainScreenManager.SoundToggle has just stored.
    /// </summary>
    public void UpdateSound()
    {
        if (data.GetSoundState() == 1)
        {
            StopAllAudio();
        }
        else if (data.GetSoundState() == 0)
        {
            PlayAllAudio();
        }
    }

    /// <summary>
    /// Music is stopped or restarted rather than muted, so turning it back on starts the track from
    /// the beginning.
    /// </summary>
    public void UpdateMusic()
    {
        if (data.GetMusicState() == 1)
        {
            this.audio.clip = gameMusic;
            this.audio.Stop();
        }
        else if (data.GetMusicState() == 0)
        {
            this.audio.clip = gameMusic;
            this.audio.Play();
        }
    }
    //------------------------------------------------------------------------


    //----------------------GamePlay Methods----------------------------------
    private void AddPower()
    {
        // The chosen power is kept in offeredPower so TweenBack can start the same one later. Nothing
        // takes effect until then.
        offeredPower = GetPowerUpType();
        if(offeredPower == PowerType.PowerType_Freeze)
        {
            tweenFreezePowerUp.Play(true);
        }
        else if(offeredPower == PowerType.PowerType_SlowDown)
        {
            tweenSlowDownPowerUp.Play(true);
        }
        else if(offeredPower == PowerType.PowerType_StopAll)
        {
            tweenStopAllPowerUp.Play(true);
        }
        // The offer is hidden after five seconds whether or not it was taken.
        StartCoroutine(CurrentPowerUpTimer(offeredPower));
        
    }

    /// <summary>
    /// The type comes in as an argument rather than from offeredPower, so this call hides the tween
    /// that its own AddPower call showed, even if a later offer has replaced offeredPower.
    /// </summary>
    IEnumerator CurrentPowerUpTimer(PowerType currentType)
    {
        yield return new WaitForSeconds(5f);
        if (currentType == PowerType.PowerType_Freeze)
        {
            tweenFreezePowerUp.Play(false);
        }
        else if (currentType == PowerType.PowerType_SlowDown)
        {
            tweenSlowDownPowerUp.Play(false);
        }
        else if (currentType == PowerType.PowerType_StopAll)
        {
            tweenStopAllPowerUp.Play(false);
        }
    }
    private void AddSpecialVehicle()
    {
        poolManagerScript.SpawnVehicles(poolManagerScript.GetRandomDirection(), true);
    }

	/// <summary>
	/// Each call adds one point and then checks the difficulty, power and special-vehicle schedules
	/// against the new score.
	/// </summary>
	public void UpdateScoreAndCheckForPower()
	{
        score++;
        data.SetCurrentScore(score);
        scoresLabel.text = "Score:" + score;
        
        //randomize difficulty   
        if (score % 43 == 0 && minSpeed <= 15)
        {
            minSpeed+=1;
            maxSpeed+=1;
        }

        if ((score%31) == 0)
        {
            // The modulus falls from 23 to its floor of 11 after twelve reductions, at score 372.
            // Each reduction makes special vehicles more frequent.
            if (specialVehicleModulus >= 12)
            {
                specialVehicleModulus--;
            }
            //randomize powerup between 1 and 8
            scoreForPower = score + UnityEngine.Random.Range(1, 9);
        }
        // For example, at score 62 (a multiple of 31) scoreForPower becomes 63 to 70. When the
        // score reaches it, the offer appears and the slot clears.
        if(score == scoreForPower)
        {
            AddPower();
            scoreForPower = 0;
        }

        // With the starting modulus of 23, reaching score 23 schedules a special vehicle for a
        // score between 25 and 28.
        if (score % specialVehicleModulus == 0)
        {
            scoreForSpecialVehicle = score + UnityEngine.Random.Range(2, 6);
        }

        if (score == scoreForSpecialVehicle)
        {
            scoreForSpecialVehicle = 0;
            AddSpecialVehicle();
        }
	}

	public void SetIsGamePaused(bool paused)
	{
		isGamePaused = paused;
	}

	public bool GetIsGamePaused()
	{
		return isGamePaused;
	}

    /// <summary>
    /// VehicleCrashed delays this by three seconds, but GetTapToContinue runs it at once if the
    /// player taps first.
    /// </summary>
    private void StopCarsOnCrash()
    {
        crashed = true;
        UpdateCarStates(CarState.Stopped);
    }

    /// <summary>
    /// Starts the crash sequence: crash camera, crash sound, tap-to-continue prompt, spawn lock and
    /// the run-time tally. The cars themselves stop only later, in StopCarsOnCrash.
    /// </summary>
    public void VehicleCrashed()
    {
        animationCamScript.enabled = true;

        isTouchToContinue = true;
        tweenClock.Play(false);

        initialEndAudioControls.clip = GetCrashSound();
        initialEndAudioControls.Play();

        pauseButton.Play(true);
        cancelSpawn = true;
        // A running power ends with the game, so its timer cannot restart spawning or cars.
        CancelInvoke("CheckForPowerDuration");
        Invoke("StopCarsOnCrash", 3f);
        tweenTapToContinue.Play(true);
        totalGameDuration = Time.timeSinceLevelLoad - gameStartTime;
        // The cast applies to the duration before the integer division, so 125.7 seconds gives
        // 125, then 2 minutes and 5 seconds, and the label later shows "2:5".
        minutes = (int)totalGameDuration/60;
        seconds = (int)totalGameDuration%60;

    }

    /// <summary>
    /// Called once a second. With a duration of 5, calls at 1 to 5 seconds count it down to 0, and
    /// the call at 6 seconds cancels the timer, clears the power and freeze type, unlocks spawning,
    /// returns cars to normal and restores the spawn interval.
    /// </summary>
    private void CheckForPowerDuration()
    {
        if (powerDuration > 0)
        {
            powerDuration--;
        }
        else
        {
            CancelInvoke("CheckForPowerDuration");
            currentPowerType = PowerType.PowerType_None;
            powerDuration = 0;
            cancelSpawn = false;

            currentFreezeType = FreezeType.FreezeType_None;
            UpdateCarStates(CarState.Normal);
            poolManagerScript.minSpawnTime = 0.6f;
        }
    }

    /// <summary>
    /// Random.Range with int arguments excludes the maximum, so minSpeed 5 and maxSpeed 8 give 5, 6
    /// or 7.
    /// </summary>
    public int GetSpeed()
    {
        return UnityEngine.Random.Range(minSpeed, maxSpeed);
    }

    /// <summary>
    /// PowerType_None sets the type and duration but starts no effect and no timer. Any type other
    /// than Freeze or SlowDown stops every car, which also sets cancelSpawn through
    /// UpdateCarStates.
    /// </summary>
    public void SetCurrentPowerTypeAndStartPower(PowerType pPowerType)
    {
        currentPowerType = pPowerType;
        powerDuration = GetPowerDuration(currentPowerType);

        if (currentPowerType != PowerType.PowerType_None)
        {
            if (currentPowerType == PowerType.PowerType_Freeze)
            {
                Freeze(GetCarType());
            }
            //second
            else if (currentPowerType == PowerType.PowerType_SlowDown)
            {
                UpdateCarStates(CarState.Slow);
                poolManagerScript.minSpawnTime = 1.1f;
            }
            //first
            else
            {
                UpdateCarStates(CarState.Stopped);
            }

            // The first check comes one second after the power starts, then one each second.
            InvokeRepeating("CheckForPowerDuration", 1, 1);
        }
    }

    /// <summary>
    /// Any type other than SlowDown or Freeze, including PowerType_None, gets the stop duration.
    /// </summary>
    private float GetPowerDuration(PowerType pPowerType)
    {
        if (pPowerType == PowerType.PowerType_SlowDown)
        {
            return slowPowerDuration;
        }
        else if (pPowerType == PowerType.PowerType_Freeze)
        {
            return freezePowerDuration;
        }
        else//Default to stop
        {
            return stopPowerDuration;
        }
    }
	#region Game Over and Restart Methods
    /// <summary>
    /// The pending invoke is cancelled first so the three-second StopCarsOnCrash cannot fire again
    /// later. The labels read the scores back from StoreData after SetHighScore.
    /// </summary>
    public void GetTapToContinue()
    {
        CancelInvoke("StopCarsOnCrash");
        StopCarsOnCrash();
        data.SetHighScore(score);
        bestScoreLabel.text = "All Time Best : " + data.GetHighScore();
        currentScoreLabel.text = "Your Score : " + data.GetCurrentScore();
        duration.text = "Duration : " + minutes + ":" + seconds; 

        tweenTapToContinue.Play(false);
        GameOver();
    }

    /// <summary>
    /// Setting isGameOver keeps OnApplicationPause from opening the pause screen over the game-over
    /// panel.
    /// </summary>
    private void GameOver()
    {
        tweenGameOver.Play(true);
		isGameOver = true;
        adManagerScript.ShowChartboostAd();
    }
    #endregion

    //-------------Used for Freeze PowerUp
    public CarType GetCarType()
    {
        int i = UnityEngine.Random.Range(1, 5);
        switch (i)
        {
            case 1: return CarType.LeftCar;
            case 2: return CarType.FrontCar;
            case 3: return CarType.RightCar;
            case 4: return CarType.BackCar;
            default:
                Debug.Log("Can't Assign Car Type");
                return CarType.FrontCar;
        }
    }

    private void SetCurrentFreezeType(CarType carType)
    {
        switch (carType)
        {
            case CarType.LeftCar:
                currentFreezeType = FreezeType.FreezeType_Left;
                break;
            case CarType.RightCar:
                currentFreezeType = FreezeType.FreezeType_Right;
                break;
            case CarType.FrontCar:
                currentFreezeType = FreezeType.FreezeType_Front;
                break;
            case CarType.BackCar:
                currentFreezeType = FreezeType.FreezeType_Back;
                break;
        }
    }

    /// <summary>
    /// The freeze type is set before the scan, so it holds even when no car of that direction is
    /// active. Only tagged cars with a MoveCar component are stopped; special vehicles and other
    /// directions keep moving.
    /// </summary>
    public void Freeze(CarType carType)
    {
        SetCurrentFreezeType(carType);

        foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
        {
            if (go.activeInHierarchy == true)
            {
                switch (carType)
                {
                    case CarType.LeftCar:
                        if (go.transform.tag == "LeftCar")
                        {
                            go.GetComponent<MoveCar>().StopCar();
                            currentFreezeType = FreezeType.FreezeType_Left;
                        }
                        break;
                    case CarType.RightCar:
                        if (go.transform.tag == "RightCar")
                        {
                            go.GetComponent<MoveCar>().StopCar();
                            currentFreezeType = FreezeType.FreezeType_Right;
                        }
                        break;
                    case CarType.FrontCar:
                        if (go.transform.tag == "FrontCar")
                        {
                            go.GetComponent<MoveCar>().StopCar();
                            currentFreezeType = FreezeType.FreezeType_Front;
                        }
                        break;
                    case CarType.BackCar:
                        if (go.transform.tag == "BackCar")
                        {
                            go.GetComponent<MoveCar>().StopCar();
                            currentFreezeType = FreezeType.FreezeType_Back;
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// FindObjectsOfType returns only active objects, so inactive pooled cars are left alone.
    /// Special vehicles are driven through their SpecialVehicle component, and all other tagged
    /// cars through MoveCar.
    /// </summary>
    private void UpdateCarStates(CarState stateType)
    {
        foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
        {
            if (go.transform.tag == "LeftCar" ||
                go.transform.tag == "RightCar" ||
                go.transform.tag == "BackCar" ||
                go.transform.tag == "FrontCar" ||
                go.transform.tag == "SpecialVehicle")
            {
                if (stateType == CarState.Slow)
                {
                    if (go.transform.tag == "SpecialVehicle")
                    {
                        go.GetComponent<SpecialVehicle>().SlowDownCar();
                    }
                    else
                    {
                        go.GetComponent<MoveCar>().SlowDownCar();
                    }
                }
                else if(stateType == CarState.Normal)
                {
                    if (go.transform.tag == "SpecialVehicle")
                    {
                        go.GetComponent<SpecialVehicle>().UpdateCurrentStateToNormal();
                    }
                    else
                    {
                        go.GetComponent<MoveCar>().UpdateCurrentStateToNormal();
                    }
                }
                else if(stateType == CarState.Stopped)
                {
                    if (go.transform.tag == "SpecialVehicle")
                    {
                        go.GetComponent<SpecialVehicle>().StopCar();
                    }
                    else
                    {
                        go.GetComponent<MoveCar>().StopCar();
                    }
                }
            }
        }

        //lock spawn while stopping all cars eg: StopAllPower, crash etc
        if (stateType == CarState.Stopped)
        {
            cancelSpawn = true;
        }
    }

    /// <summary>
    /// Random.Range(2, 31) returns 2 to 30. Values 2 to 10 give Freeze and 12 to 20 give SlowDown,
    /// 9 of 29 each. Value 11 and 21 to 30 give StopAll, 11 of 29.
    /// </summary>
    private PowerType GetPowerUpType()
    {
        int i = UnityEngine.Random.Range(2, 31);
        if (i > 1 && i < 11)
        {
            return PowerType.PowerType_Freeze;
        }
        else if (i > 11 && i < 21)
        {
            return PowerType.PowerType_SlowDown;
        }
        else
        {
            return PowerType.PowerType_StopAll;
        }
    }

    /// <summary>
    /// Hides the offer tween, shows and runs down the clock, and only then starts the power that
    /// AddPower chose.
    /// </summary>
    private void TweenBack()
    {
        if (offeredPower == PowerType.PowerType_Freeze)
        {
            tweenFreezePowerUp.Play(false);
        }
        else if (offeredPower == PowerType.PowerType_SlowDown)
        {
            tweenSlowDownPowerUp.Play(false);
        }
        else if (offeredPower == PowerType.PowerType_StopAll)
        {
            tweenStopAllPowerUp.Play(false);
        }

        tweenClock.Play(true);
        StartCoroutine(SpinClockDial());
		SetCurrentPowerTypeAndStartPower(offeredPower);
    }

    /// <summary>
    /// Fifty steps of 0.02 empty the dial, from 1 to 0, over about five seconds, matching the
    /// five-second power durations. The fill is then reset to 1 for the next power.
    /// </summary>
    IEnumerator SpinClockDial()
    {
        for (int i = 0; i < 50; i++)//50 to 0
        {
            yield return new WaitForSeconds(0.1f);
            clockDial.fillAmount -= 0.02f; 
        }
        tweenClock.Play(false);
        clockDial.fillAmount = 1f;
    }

    /// <summary>
    /// Unity calls this with true when the app loses focus or goes to the background. The pause
    /// screen opens only during a run, not on the main menu or after game over.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused && isMainMenu != true && isGameOver != true)
        {
            PauseGame();
        }
    }
    /// <summary>
    /// A timeScale of 0 also halts WaitForSeconds coroutines and Invoke timers, so the power
    /// countdown and the delayed crash stop wait until the game resumes.
    /// </summary>
    private void PauseGame()
    {
        pauseButton.Play(true);
        tweenPauseScreen.Play(true);
        Time.timeScale = 0;
        StopAllAudio();
    }

    /// <summary>
    /// Audio is unmuted only if sound is saved as on; the music source was never muted by
    /// PauseGame.
    /// </summary>
    private void ResumeGame()
    {
        pauseButton.Play(false);
        tweenPauseScreen.Play(false);
        Time.timeScale = 1;
        if (data.GetSoundState() == 0)
        {
            PlayAllAudio();
        }
    }

	#region Menu
    private void RefreshScores()
    {
        score = 0;
        scoresLabel.text = "Score:" + score;
        data.SetCurrentScore(score);
        // The difficulty and the scheduled power and special vehicle start over too.
        minSpeed = startMinSpeed;
        maxSpeed = startMaxSpeed;
        specialVehicleModulus = 23;
        scoreForPower = 0;
        scoreForSpecialVehicle = 0;
    }

    /// <summary>
    /// All three offer tweens are hidden, since any one of them may still be on screen.
    /// </summary>
    private void RefreshPowerUps()
    {
        tweenFreezePowerUp.Play(false);
        tweenSlowDownPowerUp.Play(false);
        tweenStopAllPowerUp.Play(false);
        // Ends a power that a crash cut short, as CheckForPowerDuration would have.
        currentPowerType = PowerType.PowerType_None;
        currentFreezeType = FreezeType.FreezeType_None;
        poolManagerScript.minSpawnTime = 0.6f;
    }

    /// <summary>
    /// Resets every active car by tag: the y rotation goes back to its lane heading (LeftCar 90,
    /// BackCar 0, FrontCar 180, RightCar -90), rotation is frozen again, the car is deactivated and
    /// its speed is redrawn. After that the tutorial, scores and powers are reset and the crash
    /// camera is switched off.
    /// </summary>
    private void RefreshGameScene()
    {
		isGameOver = false;
        foreach(GameObject go in FindObjectsOfType(typeof(GameObject)))
        {
            if (go.transform.tag == "LeftCar")
            {
                go.transform.localEulerAngles = new Vector3(0, 90, 0);
                go.rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
                go.SetActive(false);
                go.transform.GetComponent<MoveCar>().SetSpeed();
            }
            else if (go.transform.tag == "BackCar")
            {
                go.transform.localEulerAngles = new Vector3(0, 0, 0);
                go.rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
                go.SetActive(false);
                go.transform.GetComponent<MoveCar>().SetSpeed();
            }
            else if (go.transform.tag == "FrontCar")
            {
                go.transform.localEulerAngles = new Vector3(0, 180, 0);
                go.rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
                go.SetActive(false);
                go.transform.GetComponent<MoveCar>().SetSpeed();
            }
            else if (go.transform.tag == "RightCar")
            {
                go.transform.localEulerAngles = new Vector3(0, -90, 0);
                go.rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
                go.SetActive(false);
                go.transform.GetComponent<MoveCar>().SetSpeed();
            }
            else if (go.transform.tag == "SpecialVehicle")
            {
                go.rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
                go.SetActive(false);
            }
        }

        RefreshTutorialScreen();
        RefreshScores();
        RefreshPowerUps();

        animationCamScript.enabled = false;
    }

    /// <summary>
    /// The tutorial pages are pulled back and tutorialHelp is set again, so the tutorial can be
    /// shown from the start.
    /// </summary>
    private void RefreshTutorialScreen()
    {
        tut1.Play(false);
        tut2.Play(false);
        tut3.Play(false);
        tut4.Play(false);
        tutorialHelp = true;
    }


    //--------------------------------CallBack Methods---------------
    private void MainMenu()
    {
        isMainMenu = true;
        tweenMainMenu.Play(false);

        tweenGameOver.Play(false);
        tweenPauseScreen.Play(false);
        tweenHelpPanel.Play(false);
        tweenSoundPanel.Play(false);
        gameCenter.Play(false);
        leaderBoards.Play(false);
        signIn.Play(false);

        RefreshGameScene();

        // The music has to be restarted here because StartGameSound stopped it when the run began.
        if (data.GetMusicState() == 0)
        {
            gameScreenAudioControls.clip = gameMusic;
            gameScreenAudioControls.loop = true;
            gameScreenAudioControls.Play();
        }
        if (data.GetSoundState() == 0)
        {
            PlayAllAudio();
        }

        highScoreLabel.text = string.Empty + data.GetHighScore();
    }

    /// <summary>
    /// Starts a new run straight from game over or pause, without going through the menu.
    /// </summary>
    private void Restart()
    {
        if (data.GetSoundState() == 0)
        {
            PlayAllAudio();
        }

        RefreshGameScene();
        StartGameSound();

        tweenGameOver.Play(false);
		pauseButton.Play(false);
        crashed = false;

        tweenPauseScreen.Play(false);

        // Restarting from the pause screen leaves timeScale at 0, which would freeze the new run
        // and its coroutines.
        if (Time.timeScale != 1)
        {
            Time.timeScale = 1;
        }
        cancelSpawn = false;
        isMainMenu = false;
        // The coroutine is started by name, so a rename of FadeOut must be matched here.
        StartCoroutine("FadeOut");
    }

    /// <summary>
    /// Raises the overlay alpha by 0.4 in ten steps, then lowers it by the same amount. Each wait
    /// lasts at least one frame.
    /// </summary>
    IEnumerator FadeOut()
    {
        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForSeconds(0.01f);
            fadeOutTest.alpha += 0.04f;
        }

        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForSeconds(0.01f);
            fadeOutTest.alpha -= 0.04f;
        }
    }
    #endregion


    //--------------------------------Sound Handling------------------------------------

    public void StartGameSound()
    {
        initialEndAudioControls.audio.clip = initialEngineStart;
        initialEndAudioControls.loop = false;
        initialEndAudioControls.audio.Play();
        gameScreenAudioControls.Stop();
    }

    public AudioClip GetStopSound()
    {
        return carStopSound;
    }

    public AudioClip GetFastSound()
    {
        return carFastSound;
    }

    public AudioClip GetCarHornSound()
    {
        return carHornSound;
    }

    public AudioClip GetCrashSound()
    {
        return vehicleCrashSound;
    }

}
