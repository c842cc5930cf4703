/*
 * Serializable kerning entry: two int fields and a float amount.
 */
using UnityEngine;

[System.Serializable]
public class tk2dFontKerning
{
	public int c0;
	public int c1;
	public float amount;
}
