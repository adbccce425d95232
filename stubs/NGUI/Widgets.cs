// Replacement for the NGUI widgets that the game's scripts use (not NGUI's code): they only keep
// their state, which the host prints.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = string.Empty;
}

public class UISprite : MonoBehaviour
{
	public string spriteName;
	public float alpha = 1f;
}

public class UISlicedSprite : UISprite
{
}

public class UIFilledSprite : UISprite
{
	public float fillAmount = 1f;
}
