// Stand-in for the ad service: no ad is shown; each interstitial asked for is written out and
// counted.
using UnityEngine;

namespace ELVEDOR.Common
{
	public class AdsHandler : MonoBehaviour
	{
		public int adsAskedFor;

		public void ShowChartboostAd ()
		{
			adsAskedFor++;
			Debug.Log ("interstitial ad asked for");
		}
	}
}
