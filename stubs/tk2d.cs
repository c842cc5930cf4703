/*
 * Stand-in for 2D Toolkit's sprites, which cannot be had here: a sprite component, and an animated
 * sprite that remembers the clip it was told to play.
 */
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
}

public class tk2dAnimatedSprite : tk2dSprite
{
	// The clip playing now
	public string clip;

	public void Play(string name)
	{
		clip = name;
	}
}
