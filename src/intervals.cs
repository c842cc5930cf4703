/// <summary>
/// How far apart LayerController spawns the sprites of a layer.
/// </summary>
public enum intervals
{
	NONE,
	SHORT,
	MEDIUM,
	LONG
}
