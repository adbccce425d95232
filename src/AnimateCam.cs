using UnityEngine;

/// <summary>
/// Shakes the camera it sits on about its resting place while enabled; disabling puts it back.
/// </summary>
public class AnimateCam : MonoBehaviour {

	public float shakeAmount = 0.3f;
	private Vector3 restPosition;

	void Awake () {
		restPosition = transform.localPosition;
	}

	void Update () {
		transform.localPosition = restPosition + new Vector3 (Random.Range (-shakeAmount, shakeAmount), 0, Random.Range (-shakeAmount, shakeAmount));
	}

	void OnDisable () {
		transform.localPosition = restPosition;
	}
}
