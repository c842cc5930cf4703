/*
 * Holds the settings for one 2D Toolkit bitmap font: the raw font source, its material and
 * textures, and import options. The built glyph data is reached through data.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/Backend/tk2dFont")]

/// <summary>
/// Font
/// </summary>
public class tk2dFont : MonoBehaviour
{
	/// <summary>
	/// Raw font data that the exporter reads to create the font.
	/// eg. .fnt files
	/// </summary>
	public Object bmFont;
	
	/// <summary>
	/// Standard material
	/// </summary>
	public Material material;
	
	/// <summary>
	/// Font texture
	/// </summary>
	public Texture	texture;
	
	/// <summary>
	/// Gradient texture
	/// </summary>
	public Texture2D gradientTexture;
	/// <summary>
	/// dupeCaps, flipTextureY and manageMaterial all start false, so none of these options apply
	/// unless set.
	/// </summary>
	public bool dupeCaps = false;
	// Used to map uppercase/lowercase characters
	
	public bool flipTextureY = false;
	// Flip the texture coordinates on the Y axis
	
	public bool manageMaterial = false;
	// Automatic material management, for internal use only
	
	[System.NonSerialized]
	[HideInInspector]
	public int numCharacters = 256;
	// Number of characters in font
	
	public int targetHeight = 640;
	// Target screen height for the specified font size in pixels
	// Ignored for unity fonts
	
	public float targetOrthoSize = 1.0f;

	/// <summary>
	/// Font data
	/// </summary>
	public tk2dFontData data;
	
	/// <summary>
	/// Starts at 1, the same default as gradientCount in tk2dFontData.
	/// </summary>
	public int gradientCount = 1;
}
