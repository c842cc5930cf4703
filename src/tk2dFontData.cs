/*
 * Holds built bitmap font data: line height, per-glyph records, kerning entries, widest element
 * width, material and gradient settings, with gradientCount starting at 1 like tk2dFont's.
 */
using UnityEngine;

/// <summary>
/// Bitmap font data
/// </summary>
[AddComponentMenu("2D Toolkit/Backend/tk2dFontData")]

public class tk2dFontData : MonoBehaviour 
{
	public float lineHeight;
	// Line height of the font, at 'scale'
	
	public tk2dFontChar[] chars;
	public tk2dFontKerning[] kerning;
	public float largestWidth;
	// width of the widest font element out in world coordinates

	public Material material;
	public Texture2D gradientTexture;
	public bool textureGradients = false;
	
	public int gradientCount = 1;

}
