/*
 * Runs the start menu: Start optionally reads config.ini, and OnGUI draws six track buttons and a
 * quit button. A track button plays the attached AudioSource, stores a track id in Static.songName
 * and loads the Main scene. A starttrack entry in the config file does the same without a click.
 */
using System;
using UnityEngine;
using System.IO;

public class NewBehaviourScript : MonoBehaviour {
    public Texture2D happy;
    public Texture2D tune;
    public Texture2D hour;
    public Texture2D stop;
    public Texture2D oneButton;
    public Texture2D secondHaven;
    public Texture2D trinity;
	public AudioClip clickSound;

	GUIStyleState s_hourglas;
	GUIStyleState s_tune;
	GUIStyleState s_happy;
	GUIStyleState s_stop;
	GUIStyleState s_button;
    public GUIStyle pictureStyle;

	/// <summary>
	/// Positions use a 0 to 99 grid scaled to the screen, e.g. ConvertX(22) on a 990 px wide screen
	/// gives 220 px.
	/// </summary>
	private float width = 99;

	// Use this for initialization
	void Start () {
        try
        {
            // A missing or unreadable file is caught below and only logged, and the menu stays
            // shown.
            FileStream fs = new FileStream("config.ini", FileMode.Open);
            StreamReader reader = new StreamReader(fs);
            while (!reader.EndOfStream)
            {
                LoadSetting(reader.ReadLine());
            }
            reader.Close();
        }
        catch (Exception e) { Debug.Log("No config file found."); }
        pictureStyle = new GUIStyle();
        pictureStyle.stretchHeight = true; pictureStyle.stretchWidth = true;
        s_button = new GUIStyleState();
	}

    void LoadSetting(string setting)
    {
        // Each line is parsed in its own try, so an error on one line is swallowed and reading
        // continues.
        try
        {
            // Blank lines, lines starting with // and lines without = are ignored.
            if (setting == string.Empty) return;
            if (setting.StartsWith("//")) return;
            if (!setting.Contains("=")) return;
            // Splits on = and keeps only the first two parts, untrimmed: "starttrack=tune" gives
            // key starttrack and value tune, while "starttrack = tune" gives key "starttrack ",
            // which no case matches.
            string key = setting.Split(new string[] { "=" }, StringSplitOptions.None)[0];
            string value = setting.Split(new string[] { "=" }, StringSplitOptions.None)[1];

            bool isValueTrue = false;

            // Only the lowercased value is tested for true words, and the result is used only for
            // the log line.
            switch (value.ToLower())
            {
                case "true":
                case "yes":
                case "1":
                case "t":
                case "y":
                    isValueTrue = true;
                    break;
            }

            switch (key)
            {
                case "starttrack":
                    // The value becomes the track id, the same field the menu buttons set.
                    Static.songName = value;
                    Application.LoadLevel("Main");
                    break;
            }

            if (isValueTrue) Debug.Log("Setting " + key + " was enabled.");
        }
        catch (Exception e) { }
    }

	private float ConvertX(float x)
	{
		return (x/width) * Screen.width;
	}
	private float ConvertY(float Y)
	{
        return (Y/width) * Screen.height;
	}
	// Update is called once per frame
	void Update () {
	
	}
    void OnGUI()
    {
		// One GUIStyleState is reused, with its background swapped before each button; GUI.Button
		// draws at once with the current style, so each button shows its own texture.
		s_button.background = hour;
		pictureStyle.normal = s_button;
        if (GUI.Button(new Rect(ConvertX(22), ConvertY(35), ConvertX(30), ConvertY(10)), string.Empty, pictureStyle))
        {
            audio.Play();
            Static.songName = "hg";
            Application.LoadLevel("Main");
        }
		s_button.background = tune;
		pictureStyle.normal = s_button;
        if (GUI.Button(new Rect(ConvertX(22), ConvertY(50), ConvertX(30), ConvertY(10)), string.Empty, pictureStyle))
        {
            audio.Play();
            Static.songName = "tune";
            Application.LoadLevel("Main");
        }
		s_button.background = happy;
		pictureStyle.normal = s_button;
        if (GUI.Button(new Rect(ConvertX(22), ConvertY(65), ConvertX(30), ConvertY(10)), string.Empty, pictureStyle))
        {
            audio.Play();
            Static.songName = "hhft";
            Application.LoadLevel("Main");
        }
		s_button.background = oneButton;
		pictureStyle.normal = s_button;
		if(GUI.Button(new Rect(ConvertX(52),ConvertY(35),ConvertX(30),ConvertY(10)),string.Empty, pictureStyle)) {
            audio.Play();
            Static.songName = "one";
            Application.LoadLevel("Main");
        }
		s_button.background = secondHaven;
		pictureStyle.normal = s_button;
		if(GUI.Button(new Rect(ConvertX(52),ConvertY(50),ConvertX(30),ConvertY(10)),string.Empty, pictureStyle)) {
            audio.Play();
            Static.songName = "sec";
            Application.LoadLevel("Main");
        }
		s_button.background = trinity;
		pictureStyle.normal = s_button;
		if(GUI.Button(new Rect(ConvertX(52),ConvertY(65),ConvertX(30),ConvertY(10)),string.Empty, pictureStyle)) {
            audio.Play();
            Static.songName = "tri";
            Application.LoadLevel("Main");
        }
		s_button.background = stop;
        pictureStyle.normal = s_button;
		// Quit is centred below the two columns of three track buttons at x 22 and 52.
		if(GUI.Button(new Rect(ConvertX(37),ConvertY(80),ConvertX(30),ConvertY(10)),string.Empty, pictureStyle)){
			audio.Play();
			Application.Quit();
		}
        
	}
}
