/// <summary>
/// One song of the track list, as TrackLoader reads it from a .mpt file.
/// </summary>
public class Trackinfo
{
	public string id;
	public string name;
	public string artist;
	public string midifile;
	public int tracknumber;
	public string musicfile;
	public string screwfile;
	public bool useAGF;
	public string filename;
}
