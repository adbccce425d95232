/*
 * Wraps PlayerPrefs to keep scores, the tutorial flag, the sound and music switches and a
 * signed-in state as integers under fixed keys. Missing keys read as 0, the value stored for off,
 * so before anything is saved the tutorial counts as not done and both switches as off.
 */
using UnityEngine;

public class StoreData : MonoBehaviour
{
		
		public void SetCurrentScore (int currentScore)
		{
			PlayerPrefs.SetInt ("CurrentScore", currentScore);
		}
		
		public void SetHighScore (int newScore)
		{
			// Equal scores are written again, and lower ones leave the stored high score
			// unchanged.
			if (newScore >= GetHighScore ()) {
				PlayerPrefs.SetInt ("HighScore", newScore);
			}
		}		
		
		public int GetHighScore ()
		{
				return PlayerPrefs.GetInt ("HighScore");
		}
		
		public int GetCurrentScore ()
		{
				return PlayerPrefs.GetInt ("CurrentScore");
		}
		
		public void SetTutorial ()
		{
				PlayerPrefs.SetInt ("FirstTutorial", 1);
		}
		
		public int GetTutorial ()
		{
				return PlayerPrefs.GetInt ("FirstTutorial");
		}
		
		public void SetSoundState (bool soundState)
		{
				if (soundState) {
						PlayerPrefs.SetInt ("Sound", 1);
				} else {
						PlayerPrefs.SetInt ("Sound", 0);
				}
		}
		
		public int GetSoundState ()
		{
				return PlayerPrefs.GetInt ("Sound");
		}
		
		public void SetMusicState (bool musicState)
		{
				if (musicState) {
						PlayerPrefs.SetInt ("Music", 1);
				} else {
						PlayerPrefs.SetInt ("Music", 0);
				}
		}
		
		public int GetMusicState ()
		{
				return PlayerPrefs.GetInt ("Music");
		}
		
		public void SetSignedState (int state)
		{
				PlayerPrefs.SetInt ("SignedState", state);
		}
		
		public int GetSignedState ()
		{
				return PlayerPrefs.GetInt ("SignedState");
		}
}
