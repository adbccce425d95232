// Replacement for NGUI's position tween (not NGUI's code): moves its object's localPosition
// towards `to` when played forward and back towards `from` otherwise, over `duration` seconds of
// real time, so that it also runs while the time scale is 0.
using UnityEngine;
using AnimationOrTween;

public class TweenPosition : MonoBehaviour
{
	public Vector3 from;
	public Vector3 to;
	public float duration = 1f;
	// Toggle until first played.
	public Direction direction;
	float factor;
	float lastTime;

	public void Play (bool forward)
	{
		direction = forward ? Direction.Forward : Direction.Reverse;
		lastTime = Time.realtimeSinceStartup;
	}

	void Update ()
	{
		if (direction == Direction.Toggle)
			return;
		factor += (int)direction * (Time.realtimeSinceStartup - lastTime) / duration;
		factor = factor < 0 ? 0 : (factor > 1 ? 1 : factor);
		lastTime = Time.realtimeSinceStartup;
		transform.localPosition = Vector3.Lerp (from, to, factor);
	}
}
