using UnityEngine;

public class Gui : MonoBehaviour {

	/// <summary>
	/// This class is used to handle the GUI.
	/// </summary>
	public TrackLoader loader;
	public Texture2D levelSelect;
	public Texture2D hourglas;
	GUIStyleState s_hourglas;
	public Texture2D happy;
	GUIStyleState s_happy;
	public Texture2D tune;
	GUIStyleState s_tune;
    public GUIStyle pictureStyle;
	private float width = 99;

	/// <summary>
	/// In the Start method, the style of the GUIElements is declared.
	/// </summary>
	void Start()
	{
        pictureStyle = new GUIStyle();
        pictureStyle.stretchHeight = true; pictureStyle.stretchWidth = true;

		s_happy = new GUIStyleState();
		s_happy.background = happy;
		s_tune = new GUIStyleState();
		s_tune.background = tune;
		s_hourglas = new GUIStyleState();
		s_hourglas.background = hourglas;
	}

	
	// Update is called once per frame
	void Update () {
	
	}
	/// <summary>
	/// Converts the x-value to a position along the screen width.
	/// </summary>
	/// <returns>The screen x position.</returns>
	/// <param name="x">The X coordinate.</param>
	private float ConvertX(float x)
	{
		return (x/width) * Screen.width;
	}
	/// <summary>
	/// Converts the y-value to a position along the screen height.
	/// </summary>
	/// <returns>The screen y position.</returns>
	/// <param name="Y">The Y coordinate</param>
	private float ConvertY(float Y)
	{
		return (Y / width) * Screen.height;
	}
	/// <summary>
	/// Draws the level select and the track buttons.
	/// </summary>
	void OnGUI()
	{
		GUI.DrawTexture(new Rect(ConvertX(40),ConvertY(35),ConvertX(25), ConvertY(40)), levelSelect);
		pictureStyle.normal = s_hourglas;
		if (GUI.Button (new Rect (ConvertX (42), ConvertY (45), ConvertX (20), ConvertY (7.5f)), string.Empty, pictureStyle)) {
			PlayTrack("hg");
			this.enabled = false;
			LayerController layerController = Camera.mainCamera.GetComponent<LayerController>();
			layerController.StartStopScrolling(true);  
		}
		pictureStyle.normal = s_tune;
		if (GUI.Button (new Rect (ConvertX (42), ConvertY (55), ConvertX (20), ConvertY (7.5f)), string.Empty, pictureStyle)) {
            PlayTrack("tune");
			this.enabled = false;
			LayerController layerController = Camera.mainCamera.GetComponent<LayerController>();
			layerController.StartStopScrolling(true);  
		}
		pictureStyle.normal = s_happy;
		if (GUI.Button (new Rect (ConvertX (42), ConvertY (65), ConvertX (20), ConvertY (7.5f)), string.Empty, pictureStyle)) {
            PlayTrack("hhft");
			this.enabled = false;
			LayerController layerController = Camera.mainCamera.GetComponent<LayerController>();
			layerController.StartStopScrolling(true);  
		
		}
	}
	/// <summary>
	/// Plays the track, given a track ID
	/// </summary>
	/// <param name="id">The track ID.</param>
	private void PlayTrack(string id)
	{
		Trackinfo trackinfo = new Trackinfo();
		for (int i = 0; i < loader.tracks.Count; i++) {
			if(loader.tracks[i].id == id)
			{
				trackinfo = loader.tracks[i];
			}
		}
		loader.PlayTrack(trackinfo);
	}
}
