/// <summary>
/// Values kept from one scene to the next.
/// </summary>
public static class Static
{
	// The id of the song chosen in the Menu, played by Main
	public static string songName;
}
