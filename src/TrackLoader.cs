/*
 * Builds the song menu from track description files in the Tracks folder and starts a game for the
 * number key pressed. The list always begins with a Reload entry at index 0, so key 0 rebuilds the
 * list and keys 1 to 9 pick the first nine loaded tracks. A chosen track is handed to
 * Main.StartGame and the menu is hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class TrackLoader : MonoBehaviour {

	public Main main;
	
	public GUIText tracklist;
	public List<Trackinfo> tracks; 

	// Use this for initialization
	void Start () {
	HideTrackList();
	LoadTrackList();
	}
	
	// Update is called once per frame
	void Update () {
	
		if(tracklist.enabled) {
			if(Input.GetKeyDown(KeyCode.Alpha0)) {
				LoadTrackList();
			} else if(Input.GetKeyDown(KeyCode.Alpha1)) {
				// The count check keeps the index inside the list; with three tracks loaded plus
				// Reload, Count is 4, so only keys 1 to 3 can play.
				if(tracks.Count>1) {
					PlayTrack(tracks[1]);
					HideTrackList();
				}
			} else if(Input.GetKeyDown(KeyCode.Alpha2)) {
				if(tracks.Count>2) {
					PlayTrack(tracks[2]);
					HideTrackList();
				}
			} else if(Input.GetKeyDown(KeyCode.Alpha3)) {
				if(tracks.Count>3) {
					PlayTrack(tracks[3]);
					HideTrackList();
				}
			} else if(Input.GetKeyDown(KeyCode.Alpha4)) {
				if(tracks.Count>4) {
					PlayTrack(tracks[4]);
					HideTrackList();
				}
			} else if(Input.GetKeyDown(KeyCode.Alpha5)) {
				if(tracks.Count>5) {
					PlayTrack(tracks[5]);
					HideTrackList();
				}
			} else if(Input.GetKeyDown(KeyCode.Alpha6)) {
				if(tracks.Count>6) {
					PlayTrack(tracks[6]);
					HideTrackList();
				}
			} else if(Input.GetKeyDown(KeyCode.Alpha7)) {
				if(tracks.Count>7) {
					PlayTrack(tracks[7]);
					HideTrackList();
				}
			} else if(Input.GetKeyDown(KeyCode.Alpha8)) {
				if(tracks.Count>8) {
					PlayTrack(tracks[8]);
					HideTrackList();
				}
			} else if(Input.GetKeyDown(KeyCode.Alpha9)) {
				if(tracks.Count>9) {
					PlayTrack(tracks[9]);
					HideTrackList();
				}
			}

		}		
	
	}
	
	public void LoadTrackList()
	{
		tracks = new List<Trackinfo>();
		Trackinfo reload = new Trackinfo();
		reload.name="Reload";
		tracks.Add(reload);
		// The path is relative to the working directory, and Directory.GetFiles throws if the
		// Tracks folder is absent.
		string[] files = System.IO.Directory.GetFiles("Tracks");
		
		for(int i=0;i<files.Length;i++)
		{
			if(files[i].EndsWith(".mpt"))
			{
				FileStream fstream = new FileStream(files[i], FileMode.Open);
				StreamReader sr = new StreamReader(fstream);
				
				Trackinfo track = new Trackinfo();
				track.screwfile = string.Empty;
				track.useAGF = false;
				
				// Keeps only the text after the last backslash, e.g. Tracks\song.mpt gives
				// song.mpt; a path without backslashes stays whole.
				string[] filenames = files[i].Split(new string[]{"\\"}, System.StringSplitOptions.RemoveEmptyEntries);
				track.filename = filenames[filenames.Length-1];
				
				try {
				while(!sr.EndOfStream)
				{
					string line = sr.ReadLine();
					// Lines starting with // are skipped; other lines are read as key=value pairs,
					// and lines without '=' are ignored.
					if(!line.StartsWith("//"))
					{
						string[] linesplit = line.Split(new char[]{'='});
						if(linesplit.Length>1)
						{
							// Unknown keys have no effect, and a later line with the same key
							// overwrites an earlier one.
							switch (linesplit[0])
							{
								case "midifile":
									track.midifile = linesplit[1];
									break;
								case "track":
									// Convert.ToInt32 throws on a value that is not a whole
									// number, which stops the whole load.
									track.tracknumber = System.Convert.ToInt32(linesplit[1]);
									break;
								case "music":
									track.musicfile = linesplit[1];
									break;
								case "artist":
									track.artist = linesplit[1];
									break;
								case "name":
									track.name = linesplit[1];
									break;
								case "screw":
									track.screwfile = linesplit[1];
									break;
								case "id":
									track.id = linesplit[1];
									break;
								case "useagf":
								// Only the exact lowercase text true turns AGF on.
								if(linesplit[1] == "true")
								{
									track.useAGF=true;
								}
								else
								{
									track.useAGF=false;
								}
									break;
								
							}
						}
					}
				}
				
				} finally {
					sr.Close();
				}
				
				tracks.Add(track);
			}
		}
		
		tracklist.text = string.Empty;
		
		for(int i=0;i<tracks.Count;i++)
		{
			// Entries without an artist show just the name, e.g. (0): Reload.
			if(tracks[i].artist!=string.Empty && tracks[i].artist!=null)
				tracklist.text += "("+i+"): "+tracks[i].artist+" - "+tracks[i].name+"\n";
			else
				tracklist.text += "("+i+"): "+tracks[i].name+"\n";
		}
		
	}
	
	public void PlayTrack(Trackinfo track)
	{
		
		main.StartGame(track);
		HideTrackList();
	}
	
	public void ShowTrackList()
	{
		tracklist.enabled=true;
	}
	
	public void HideTrackList()
	{
		tracklist.enabled=false;
	}

}
