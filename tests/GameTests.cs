/*
 * Drives the game through the scene that Scene.Build opens and the text commands that Scene.Do
 * runs, then checks what the player would see and hear. Engine state such as prefs, input, time
 * and the object lists is static, so each test starts from Player.Clear and a fixed random seed,
 * and tests run one at a time. Helpers open the scene with stored prefs, start a run, spawn single
 * cars and wait frame by frame until a condition holds or a time limit fails the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AnimationOrTween;
using UnityEngine;
using Xunit;
using static System.FormattableString;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// The game's jobs and the rules they rest on, played through the start's scene and commands.
public class GameTests
{
	Scene s;

	/// <summary>
	/// Clearing first matters because every test shares the static engine state, and seed 1 makes
	/// spawn gaps and power choices repeat from run to run.
	/// </summary>
	public GameTests ()
	{
		Player.Clear ();
		UnityEngine.Random.seed = 1;
	}

	// The scene, opened with these stored prefs.
	void Open (params string[] prefs)
	{
		// Each pref is written as "key=value" and must be stored before Build, because the scene
		// reads them as it opens; for example "HighScore=7" shows 7 on the menu.
		foreach (string pref in prefs)
			PlayerPrefs.SetInt (pref.Split ('=') [0], int.Parse (pref.Split ('=') [1]));
		s = Scene.Build ();
	}

	// A run started with the tutorial seen; when quiet, only the vehicles a test spawns come.
	void Play (bool quiet = false)
	{
		Open ("FirstTutorial=1");
		// A spawn time of 1000 holds off the pool's own traffic for the length of any test here.
		if (quiet)
			s.pool.spawnTime = 1000;
		s.Do ("press PlayAfterTutorial");
	}

	static MoveCar[] Cars ()
	{
		// The array holds only MoveCar components, so special vehicles are counted only where a
		// test asks for SpecialVehicle.
		return (MoveCar[])UnityEngine.Object.FindObjectsOfType (typeof(MoveCar));
	}

	MoveCar Spawn (SpawnDirection direction)
	{
		// One frame after the spawn, exactly one new car must exist; Single throws if the pool
		// made none or more than one.
		MoveCar[] before = Cars ();
		s.pool.SpawnVehicles (direction, false);
		s.Do ("wait 0.02");
		return Cars ().Except (before).Single ();
	}

	// A quiet run with two left cars in one lane, the second at the spawn point behind the first.
	MoveCar[] OneBehindAnother ()
	{
		Play (true);
		// The 1.5 s wait lets the first car clear the spawn point; lanes alternate for each
		// direction, so the middle spawn takes the other lane and the third lands behind the
		// first.
		MoveCar ahead = Spawn (SpawnDirection.left);
		s.Do ("wait 1.5");
		Spawn (SpawnDirection.left);
		return new[] { ahead, Spawn (SpawnDirection.left) };
	}

	void Touch (string command, MoveCar car, string move = "")
	{
		// Tap and swipe commands take screen coordinates, so the car's world position goes through
		// the main camera; Invariant keeps '.' as the decimal point whatever the culture.
		Vector3 p = Camera.main.WorldToScreenPoint (car.transform.position);
		s.Do (Invariant ($"{command} {p.x} {p.y} {move}"));
	}

	void Until (Func<bool> done, float seconds)
	{
		// Each loop waits 0.02 s of game time and counts Scene.FrameTime toward the limit; the
		// final assert fails the test if the limit runs out first.
		for (float t = 0; t < seconds && !done (); t += Scene.FrameTime)
			s.Do ("wait 0.02");
		Assert.True (done ());
	}

	// Runs the traffic until done, tapping and restarting after each crash as a player would.
	void Drive (Func<bool> done, float seconds, Action<MoveCar> spawned)
	{
		MoveCar[] seen = new MoveCar[0];
		for (float t = 0; t < seconds && !done (); t += Scene.FrameTime) {
			// A crash leaves the run waiting for a tap, so tapping and pressing Restart keeps
			// traffic coming until done holds.
			if (s.manager.isTouchToContinue) {
				s.Do ("tap 400 400");
				s.Do ("press Restart");
				restarts++;
			}
			// Cars not present on the previous frame are passed to spawned once, so a callback
			// sees each arrival as it appears.
			foreach (MoveCar car in Cars ().Except (seen))
				spawned (car);
			seen = Cars ();
			s.Do ("wait 0.02");
		}
		Assert.True (done ());
	}

	/// <summary>
	/// Counts restarts made by Drive, so a test can tell samples from the first run apart from
	/// later ones.
	/// </summary>
	int restarts;

	void Crash ()
	{
		Play ();
		Until (() => s.manager.isTouchToContinue, 30);
	}

	[Fact]
	public void OpeningShowsTheBestScoreAndAppliesTheStoredSoundAndMusic ()
	{
		Open ("HighScore=7", "Sound=1", "Music=1");
		Assert.Equal ("7", s.manager.highScoreLabel.text);
		Assert.Equal ("sound_off", s.buttons.sound.spriteName);
		Assert.Equal ("stop", s.buttons.music.spriteName);
		// Sound off mutes every source except the camera's, which carries the music; music off
		// instead keeps the camera's source from playing.
		Assert.All (s.manager.allAudioSources, a => Assert.Equal (a != s.camera.audio, a.mute));
		Assert.False (s.camera.audio.isPlaying);
	}

	[Fact]
	public void PlaySlidesTheMenuAwayStartsTheEngineAndTheTraffic ()
	{
		Play ();
		AudioSource engine = GameObject.Find ("EnviornmentListener").audio;
		// Forward on the menu tween means the menu is sliding off the screen.
		Assert.Equal (Direction.Forward, s.buttons.mainMenuTween.direction);
		Assert.Equal ("initialEngineStart", engine.clip.name);
		Assert.True (engine.isPlaying);
		Assert.False (s.camera.audio.isPlaying);
		s.Do ("wait 1");
		Assert.NotEmpty (Cars ());
	}

	[Fact]
	public void TutorialShowsFourPagesBeforeTheFirstRunAndAgainFromHelp ()
	{
		Open ();
		// With no FirstTutorial pref, PlayAfterTutorial opens the tutorial first; each tap moves
		// to the next page, and after the fourth the run begins.
		TweenPosition[] pages = { s.manager.tut1, s.manager.tut2, s.manager.tut3, s.manager.tut4 };
		s.Do ("press PlayAfterTutorial");
		foreach (TweenPosition page in pages) {
			Assert.True (s.manager.tutorialPanel.activeSelf && s.manager.isMainMenu);
			Assert.Equal (Direction.Forward, page.direction);
			s.Do ("tap 10 10");
		}
		Assert.False (s.manager.tutorialPanel.activeSelf || s.manager.isMainMenu);
		s.Do ("press PauseGame");
		s.Do ("press MainMenu");
		s.Do ("press ShowTutorial");
		foreach (TweenPosition page in pages) {
			Assert.Equal (Direction.Forward, page.direction);
			s.Do ("tap 10 10");
		}
		Assert.False (s.manager.tutorialPanel.activeSelf);
		Assert.True (s.manager.isMainMenu);
	}

	[Fact]
	public void TrafficComesFromFourDirectionsAtRandomGapsInAlternatingLanes ()
	{
		Play ();
		HashSet<Tuple<string, float>> lanes = new HashSet<Tuple<string, float>> ();
		List<float> firstRun = new List<float> ();
		Drive (() => Time.time > 12, 13, car => {
			Vector3 p = car.transform.position;
			// Left and right cars travel along x, so z tells their lane; front and back cars
			// travel along z, so x tells theirs. Four tags and eight lanes mean two lanes in each
			// direction.
			lanes.Add (Tuple.Create (car.tag, car.tag == "LeftCar" || car.tag == "RightCar" ? p.z : p.x));
			if (restarts == 0)
				firstRun.Add (Time.time);
		});
		Assert.Equal (4, lanes.Select (lane => lane.Item1).Distinct ().Count ());
		Assert.Equal (8, lanes.Count);
		// Gaps are taken from first-run spawn times only, since a restart would break the
		// sequence; they must lie between 0.6 s and 1.25 s and not all be equal.
		float[] gaps = firstRun.Zip (firstRun.Skip (1), (a, b) => b - a).ToArray ();
		Assert.All (gaps, gap => Assert.InRange (gap, 0.6f, 1.25f));
		Assert.True (gaps.Distinct ().Count () > 1);
	}

	[Fact]
	public void TapStopsACarTheOneBehindQueuesAndHonksAndTheyDriveOnToTheWall ()
	{
		MoveCar[] lane = OneBehindAnother ();
		MoveCar first = lane [0], behind = lane [1];
		Touch ("tap", first);
		Assert.Equal (CarState.Stopped, first.currentCarState);
		Assert.Equal ("carStopSound", first.audio.clip.name);
		// The lights object is private, so it is read by reflection; sampling it 48 times every
		// 0.1 s must find it both on and off while the car stays still.
		GameObject lights = (GameObject)typeof(MoveCar).GetField ("lights", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (first);
		Vector3 stoppedAt = first.transform.position;
		HashSet<bool> lit = new HashSet<bool> ();
		for (int i = 0; i < 48; i++) {
			s.Do ("wait 0.1");
			lit.Add (lights.activeSelf);
		}
		Assert.Equal (stoppedAt, first.transform.position);
		Assert.Equal (2, lit.Count);
		// Left cars drive toward +x, so the car behind queues 4 to 5.5 units short of the stopped
		// one.
		Assert.InRange (stoppedAt.x - behind.transform.position.x, 4, 5.5f);
		Assert.Equal ("carHornSound", behind.audio.clip.name);
		// By now about 5.8 s have passed since the tap, and the stopped car has moved on; later it
		// drives past x = 25 and is deactivated.
		s.Do ("wait 1");
		Assert.NotEqual (stoppedAt, first.transform.position);
		Until (() => !first.gameObject.activeSelf, 10);
		Assert.True (first.transform.position.x > 25);
		Assert.True (behind.transform.position.x > stoppedAt.x);
	}

	[Fact]
	public void SwipeSendsACarOnFastWithSmokeUntilItClosesOnTheOneAhead ()
	{
		MoveCar[] lane = OneBehindAnother ();
		MoveCar ahead = lane [0], car = lane [1];
		// The swipe moves 40 screen units along x from the car's screen position.
		Touch ("swipe", car, "40 0");
		Assert.Equal (CarState.Fast, car.currentCarState);
		Assert.True (car.vehicleSmoke.activeSelf);
		Assert.Equal ("carFastSound", car.audio.clip.name);
		Until (() => car.isStateFastToNormal, 2);
		Assert.Equal (CarState.Normal, car.currentCarState);
		Assert.InRange (ahead.transform.position.x - car.transform.position.x, 4, 5.5f);
		s.Do ("wait 1");
		Assert.False (s.manager.isTouchToContinue);
	}

	[Fact]
	public void RunStartsTrafficSpawnsAndAVehicleAcrossScores ()
	{
		Play ();
		s.Do ("wait 1");
		Assert.NotEmpty (Cars ());
		Drive (() => s.manager.scoresLabel.text == "Score:1", 30, car => { });
	}

	[Fact]
	public void APowerOfferedAndTappedRunsAboutSixSecondsWithTheClock ()
	{
		Play (true);
		TweenPosition[] offers = { s.manager.tweenFreezePowerUp, s.manager.tweenSlowDownPowerUp, s.manager.tweenStopAllPowerUp };
		// Scores at most 39 points, stopping as soon as one of the three offers slides in.
		for (int score = 1; score < 40 && offers.All (o => o.direction != Direction.Forward); score++)
			s.manager.UpdateScoreAndCheckForPower ();
		s.Do ("wait 4.9");
		Assert.Contains (offers, o => o.direction == Direction.Forward);
		s.Do ("press TweenBack");
		Assert.All (offers, o => Assert.NotEqual (Direction.Forward, o.direction));
		Assert.NotEqual (PowerType.PowerType_None, s.manager.currentPowerType);
		Assert.Equal (Direction.Forward, s.manager.tweenClock.direction);
		// 2.5 s into the power the dial is about half full; at 5.8 s the power still holds while
		// the clock slides back with its dial reset to 1, and by 6.2 s the power has ended.
		s.Do ("wait 2.5");
		Assert.InRange (s.manager.clockDial.fillAmount, 0.45f, 0.55f);
		s.Do ("wait 3.3");
		Assert.NotEqual (PowerType.PowerType_None, s.manager.currentPowerType);
		Assert.Equal (Direction.Reverse, s.manager.tweenClock.direction);
		Assert.Equal (1f, s.manager.clockDial.fillAmount);
		s.Do ("wait 0.4");
		Assert.Equal (PowerType.PowerType_None, s.manager.currentPowerType);
		Assert.Equal (FreezeType.FreezeType_None, s.manager.currentFreezeType);
	}

	[Fact]
	public void ASpecialVehicleComesAtItsOwnSpeedWithItsLightsFlashing ()
	{
		Play (true);
		SpecialVehicle[] specials;
		do {
			s.manager.UpdateScoreAndCheckForPower ();
			specials = (SpecialVehicle[])UnityEngine.Object.FindObjectsOfType (typeof(SpecialVehicle));
		} while (specials.Length == 0);
		SpecialVehicle special = specials [0];
		s.Do ("wait 0.1");
		// Speeds expected from each prefab name: 15 for the ambulance, 12 for the fire brigade, 8
		// otherwise.
		int speed = special.name == "Ambulance(Clone)" ? 15 : (special.name == "FireBrigade(Clone)" ? 12 : 8);
		Assert.Equal (speed, special.vehicleSpeed);
		Vector3 from = special.transform.position;
		string[] lightNames = { "AmbulanceLight", "PoliceLight_Left", "PoliceLight_Right", "Light_Left", "Light_Right" };
		List<string> lit = new List<string> ();
		for (int i = 0; i < 10; i++) {
			s.Do ("wait 0.1");
			lit.Add (string.Join (",", lightNames.Where (n => GameObject.Find (n) != null)));
		}
		Vector3 moved = special.transform.position - from;
		// The distance covered over the ten 0.1 s steps must be within half a unit of the speed,
		// so speed is in units per second; the set of lights found must change at least 4 times in
		// those steps.
		Assert.InRange (Math.Abs (moved.x) + Math.Abs (moved.z), speed - 0.5f, speed + 0.5f);
		Assert.True (lit.Zip (lit.Skip (1), (a, b) => a != b).Count (changed => changed) >= 4);
	}

	[Fact]
	public void CrashShakesTheCameraThenATapShowsGameOverStoresTheBestAndAsksForAnAd ()
	{
		// A stored best of 1 lets the two points scored below become the new best.
		PlayerPrefs.SetInt ("HighScore", 1);
		Play ();
		s.manager.UpdateScoreAndCheckForPower ();
		s.manager.UpdateScoreAndCheckForPower ();
		// A freeze is kept going, so its timer still runs when the crash comes.
		Until (() => {
			if (s.manager.currentPowerType == PowerType.PowerType_None)
				s.manager.SetCurrentPowerTypeAndStartPower (PowerType.PowerType_Freeze);
			return s.manager.isTouchToContinue;
		}, 30);
		MoveCar[] atCrash = Cars ();
		Assert.Equal ("vehicleCrashSound", GameObject.Find ("EnviornmentListener").audio.clip.name);
		Assert.Equal (Direction.Forward, s.manager.tweenTapToContinue.direction);
		s.Do ("wait 0.1");
		// The camera rests at (0, 50, 0), so any other position this soon after the crash is the
		// shake.
		Assert.NotEqual (new Vector3 (0, 50, 0), s.camera.transform.position);
		s.Do ("wait 3");
		Assert.True (s.manager.crashed);
		Assert.All (Cars (), c => Assert.Equal (CarState.Stopped, c.currentCarState));
		s.Do ("tap 400 400");
		s.Do ("wait 2");
		// Positions recorded 2 s after the game-over tap must hold for another second, and no car
		// may appear that was absent at the crash.
		Vector3[] stopped = Cars ().Select (c => c.transform.position).ToArray ();
		s.Do ("wait 1");
		Assert.Equal (stopped, Cars ().Select (c => c.transform.position));
		Assert.Empty (Cars ().Except (atCrash));
		Assert.All (Cars (), c => Assert.Equal (CarState.Stopped, c.currentCarState));
		int score = PlayerPrefs.GetInt ("CurrentScore");
		Assert.True (score >= 2);
		Assert.Equal ("Your Score : " + score, s.manager.currentScoreLabel.text);
		Assert.Equal (score, PlayerPrefs.GetInt ("HighScore"));
		Assert.Equal (Direction.Forward, s.manager.tweenGameOver.direction);
		Assert.Equal (1, s.ads.adsAskedFor);
		s.Do ("press Restart");
		Assert.Equal (FreezeType.FreezeType_None, s.manager.currentFreezeType);
	}

	[Fact]
	public void PauseHoldsTheGameUntilResumedAndGoingToTheBackgroundPauses ()
	{
		Play (true);
		MoveCar car = Spawn (SpawnDirection.front);
		s.Do ("press PauseGame");
		// Player.Frame scales each frame's time by timeScale, so at 0 no time passes, FixedUpdate
		// and physics are skipped, and the car cannot move.
		Assert.Equal (0, Time.timeScale);
		Assert.Equal (Direction.Forward, s.manager.tweenPauseScreen.direction);
		Assert.True (car.audio.mute);
		Vector3 at = car.transform.position;
		s.Do ("wait 1");
		Assert.Equal (at, car.transform.position);
		s.Do ("press ResumeGame");
		Assert.False (car.audio.mute);
		s.Do ("wait 0.5");
		Assert.NotEqual (at, car.transform.position);
		// Going to the background must pause the game just as the pause button does.
		s.Do ("background");
		Assert.Equal (0, Time.timeScale);
	}

	[Fact]
	public void RestartAfterGameOverClearsTheCrossingWithAWhiteFlash ()
	{
		Crash ();
		// The private isCollided field picks out a car that took part in the crash.
		MoveCar crashed = Cars ().First (c => (bool)typeof(MoveCar).GetField ("isCollided", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (c));
		s.Do ("tap 400 400");
		// Pushing the spawn time out before Restart keeps fresh traffic from joining the checks
		// that follow.
		s.pool.spawnTime = 1000;
		s.Do ("press Restart");
		Assert.True (Cars ().Length <= 1);
		Assert.All (Cars (), c => Assert.Equal (CarState.Normal, c.currentCarState));
		Assert.Equal ("Score:0", s.manager.scoresLabel.text);
		Assert.False (s.manager.crashed || s.manager.isGameOver);
		Assert.Equal (Direction.Reverse, s.manager.tweenGameOver.direction);
		Assert.Equal (new Vector3 (0, 50, 0), s.camera.transform.position);
		float peak = 0;
		for (int i = 0; i < 25; i++) {
			s.Do ("wait 0.02");
			// Over 25 frames (0.5 s) the white overlay must peak near 0.4 alpha and fade back to
			// about 0.
			peak = Math.Max (peak, s.manager.fadeOutTest.alpha);
		}
		Assert.InRange (peak, 0.39f, 0.41f);
		Assert.InRange (s.manager.fadeOutTest.alpha, -0.01f, 0.01f);
		// A car from the crash, when it comes again, stops for a tap and drives on.
		SpawnDirection direction = (SpawnDirection)Array.IndexOf (new[] { "LeftCar", "FrontCar", "RightCar", "BackCar" }, crashed.tag);
		// Spawning that direction every 1.5 s goes on until the pool brings the crashed car back
		// into play.
		while (!crashed.gameObject.activeSelf) {
			s.Do ("wait 1.5");
			Spawn (direction);
		}
		Touch ("tap", crashed);
		Assert.Equal (CarState.Stopped, crashed.currentCarState);
		// Six seconds after the tap the car is back to Normal.
		s.Do ("wait 6");
		Assert.Equal (CarState.Normal, crashed.currentCarState);
	}

	[Fact]
	public void MainMenuAfterGameOverClearsTheCrossingAndBringsTheMusicBack ()
	{
		Crash ();
		s.Do ("tap 400 400");
		s.Do ("press MainMenu");
		Assert.Empty (Cars ());
		Assert.True (s.manager.isMainMenu);
		Assert.Equal (Direction.Reverse, s.buttons.mainMenuTween.direction);
		Assert.True (s.camera.audio.isPlaying);
		// The menu's best-score label must match the stored HighScore after the crash.
		Assert.Equal (PlayerPrefs.GetInt ("HighScore").ToString (), s.manager.highScoreLabel.text);
	}

	[Fact]
	public void SoundAndMusicTogglesChangeTheSpriteTheStoredChoiceAndTheAudio ()
	{
		Open ();
		// A stored 1 means off for both; pressing each toggle a second time sets the choice back
		// and unmutes.
		s.Do ("press SoundToggle");
		s.Do ("press MusicToggle");
		Assert.Equal ("sound_off", s.buttons.sound.spriteName);
		Assert.Equal ("stop", s.buttons.music.spriteName);
		Assert.Equal (1, PlayerPrefs.GetInt ("Sound"));
		Assert.Equal (1, PlayerPrefs.GetInt ("Music"));
		Assert.All (s.manager.allAudioSources, a => Assert.Equal (a != s.camera.audio, a.mute));
		Assert.False (s.camera.audio.isPlaying);
		s.Do ("press SoundToggle");
		s.Do ("press MusicToggle");
		Assert.Equal ("sound", s.buttons.sound.spriteName);
		Assert.Equal (0, PlayerPrefs.GetInt ("Music"));
		Assert.All (s.manager.allAudioSources, a => Assert.False (a.mute));
		Assert.True (s.camera.audio.isPlaying);
	}

	[Fact]
	public void BackKeyQuitsFromTheMainMenuOnly ()
	{
		Play (true);
		// Escape during a run does nothing; from the main menu it calls Application.Quit, which
		// sets Player.quit.
		s.Do ("escape");
		Assert.False (Player.quit);
		s.Do ("press PauseGame");
		s.Do ("press MainMenu");
		s.Do ("escape");
		Assert.True (Player.quit);
	}

	[Fact]
	public void FlipbookStepsThroughTheTilesOfTheSheet ()
	{
		Open ();
		Material sheet = s.smoke.renderer.sharedMaterial;
		// A scale of 0.5 by 0.5 shows one quarter of the sheet, so the offsets step through a 2 by
		// 2 grid of tiles, one every 0.1 s.
		Assert.Equal (new Vector2 (0.5f, 0.5f), sheet.GetTextureScale ("_MainTex"));
		List<Vector2> offsets = new List<Vector2> ();
		for (int i = 0; i < 4; i++) {
			offsets.Add (sheet.GetTextureOffset ("_MainTex"));
			s.Do ("wait 0.1");
		}
		Assert.Equal (new[] { new Vector2 (0.5f, 0), new Vector2 (0, 0.5f), new Vector2 (0.5f, 0.5f), new Vector2 (0, 0) }, offsets);
	}

	[Fact]
	public void MenuSignsInShowsTheLeaderboardAndTheGameCenterPanel ()
	{
		Open ();
		s.Do ("press OnSignIn");
		s.Do ("press OnLeaderBoard");
		Assert.Equal (1, PlayerPrefs.GetInt ("SignedState"));
		Assert.Equal (1, Player.leaderboardShows);
		Assert.Contains ("leaderboard shows 1, signed state 1", s.Screen ());
		Assert.False (s.buttons.gameCenterPanel.gameObject.activeSelf);
		s.Do ("press ShowGameCenter");
		Assert.True (s.buttons.gameCenterPanel.gameObject.activeSelf);
	}

	[Fact]
	public void StoreDataKeepsTheBestScoreOnlyWhenANewScoreReachesIt ()
	{
		Open ();
		StoreData data = s.manager.data;
		// A lower score after 5 leaves 5 in place; a higher one replaces it.
		data.SetHighScore (5);
		data.SetHighScore (3);
		Assert.Equal (5, data.GetHighScore ());
		data.SetHighScore (8);
		Assert.Equal (8, data.GetHighScore ());
	}

	// Rules that the jobs rest on.

	[Fact]
	public void PowersAndSpecialVehiclesAreScheduledAheadOfTheirScores ()
	{
		Play (true);
		TweenPosition[] offers = { s.manager.tweenFreezePowerUp, s.manager.tweenSlowDownPowerUp, s.manager.tweenStopAllPowerUp };
		// A game that got to 64 leaves nothing behind for the next one.
		for (int score = 1; score <= 64; score++)
			s.manager.UpdateScoreAndCheckForPower ();
		// Restart after 64 points must bring minSpeed back to 6 and clear the schedule carried
		// from that game.
		s.Do ("press Restart");
		s.pool.spawnTime = 1000;
		Assert.Equal (6, s.manager.minSpeed);
		List<int> specials = new List<int> (), powers = new List<int> ();
		// No frame runs, so only these calls score; each offer is hidden again once counted.
		for (int score = 1; score <= 70; score++) {
			int before = UnityEngine.Object.FindObjectsOfType (typeof(SpecialVehicle)).Length;
			s.manager.UpdateScoreAndCheckForPower ();
			if (UnityEngine.Object.FindObjectsOfType (typeof(SpecialVehicle)).Length > before)
				specials.Add (score);
			if (offers.Any (o => o.direction == Direction.Forward)) {
				powers.Add (score);
				foreach (TweenPosition offer in offers)
					offer.Play (false);
			}
		}
		// Specials every 23 points, then every 22 from 31 and every 21 from 62; powers after 31 and 62.
		Assert.InRange (specials [0], 25, 28);
		Assert.InRange (specials [1], 46, 49);
		Assert.InRange (specials [2], 65, 68);
		Assert.Equal (2, powers.Count);
		Assert.InRange (powers [0], 32, 39);
		Assert.InRange (powers [1], 63, 70);
	}

	[Fact]
	public void FreezeStopsOneDirectionAndBlocksOnlyItsSpawning ()
	{
		Play (true);
		SpawnDirection[] directions = { SpawnDirection.left, SpawnDirection.front, SpawnDirection.right, SpawnDirection.back };
		MoveCar[] cars = directions.Select (Spawn).ToArray ();
		s.manager.SetCurrentPowerTypeAndStartPower (PowerType.PowerType_Freeze);
		MoveCar frozen = cars.Single (c => c.currentCarState == CarState.Stopped);
		SpawnDirection direction = directions [Array.IndexOf (cars, frozen)];
		// The freeze type's name must match the frozen car's direction, ignoring case.
		Assert.Equal ("FreezeType_" + direction, s.manager.currentFreezeType.ToString (), true);
		int count = Cars ().Length;
		// Spawning in the frozen direction adds no car, while any other direction adds one.
		s.pool.SpawnVehicles (direction, false);
		Assert.Equal (count, Cars ().Length);
		s.pool.SpawnVehicles (directions.First (d => d != direction), false);
		Assert.Equal (count + 1, Cars ().Length);
	}

	[Fact]
	public void RestartTurnsEachCarBackToItsDirection ()
	{
		Play (true);
		MoveCar[] cars = new[] { SpawnDirection.left, SpawnDirection.front, SpawnDirection.right, SpawnDirection.back }.Select (Spawn).ToArray ();
		foreach (MoveCar car in cars)
			car.transform.localEulerAngles = new Vector3 (0, 45, 0);
		s.Do ("press Restart");
		// Restart sets each car's yaw back to its direction's heading: 90 for left, 180 for front,
		// -90 for right and 0 for back.
		Assert.Equal (new float[] { 90, 180, -90, 0 }, cars.Select (c => c.transform.localEulerAngles.y));
		Assert.All (cars, c => Assert.False (c.gameObject.activeSelf));
	}

	[Fact]
	public void SlowDownSlowsTrafficAndStopAllHaltsItAndSpawningForAboutSixSecondsEach ()
	{
		Play (true);
		MoveCar car = Spawn (SpawnDirection.back);
		s.manager.SetCurrentPowerTypeAndStartPower (PowerType.PowerType_SlowDown);
		Assert.Equal (CarState.Slow, car.currentCarState);
		// Slow down raises the minimum spawn time from 0.6 to 1.1 until the power ends.
		Assert.Equal (1.1f, s.pool.minSpawnTime);
		s.Do ("wait 6.2");
		Assert.Equal (0.6f, s.pool.minSpawnTime);
		s.manager.SetCurrentPowerTypeAndStartPower (PowerType.PowerType_StopAll);
		Vector3 at = car.transform.position;
		// For 5.8 s of stop all, the car holds still and nothing spawns; by 6.2 s the spawn block
		// is lifted, and 1.3 s later new traffic has come.
		s.Do ("wait 5.8");
		Assert.Equal (at, car.transform.position);
		Assert.Single (Cars ());
		s.Do ("wait 0.4");
		Assert.False (s.manager.cancelSpawn);
		Assert.Equal (CarState.Normal, car.currentCarState);
		s.Do ("wait 1.3");
		Assert.True (Cars ().Length > 1);
	}
}
