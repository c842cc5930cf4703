using UnityEngine;
using System;
using System.Collections.Generic;
using MIDIRead;
using Sanford.Multimedia.Midi;
using System.Threading;

/// <summary>
/// This script implements the main functionality of the game. This includes loading the track, animating the player, scrolling, hit detection, displaying the HUD, etc.
/// </summary>
public class Main : MonoBehaviour
{
// The next 5 definitions are the file paths for the hit quality feedback sprites
public const string SPRITE_NONE = "hq_none";
public const string SPRITE_BAD = "hq_bad";
public const string SPRITE_GOOD = "hq_good";
public const string SPRITE_GREAT = "hq_great";
public const string SPRITE_PERFECT = "hq_perfect";

// The following 4 definitions refer to the dimensions of the objects (notes/bees/clouds)
public const float OBJECT_DEFAULT_ROTATION_X = 90f;
public const float OBJECT_DEFAULT_ROTATION_Y = 180f;
public const float OBJECT_DEFAULT_ROTATION_Z = 0f;
public const float OBJECT_HEIGHT = 0f;

// The following definitions configure the power/score mechanics
public const int POWER_DEFAULT = 50;
public const int POWER_MAX = 100;
public const int POWER_GAIN_PER_HIT = 0;
public const int POWER_GAIN_PER_GREAT = 2;
public const int POWER_GAIN_PER_PERFECT = 4;
public const int POWER_LOSS_PER_MISS = 10;

// The following definitions position the clouds
public const float NOTE_HEIGHT_C = 4.049f;
public const float NOTE_HEIGHT_DIFFERENCE = 0.247f;

public const long HITQUALITY_FADEOUT = 500000;

// The following booleans are all switches for cheat mode
private bool godmode = false;
private bool perfectplay = false;
private bool fpscounter = false;
private bool invisiblemode = false;
private bool cloudsonly = false;

[NonSerialized]
public string playerName = "<Enter your name>";

// The next 3 definitions are used for the end-of-game statistics
[NonSerialized]
public int longestcombo = 0;
[NonSerialized]
public long score = 0;
[NonSerialized]
public HitQuality[] notesHit;

// The next definitions consist of class/member variables 
private bool showGhost = true;

public string fileName;
public string songName;

public enum HitQuality
{
none = 0,
miss = 1,
good = 2,
great = 3,
perfect = 4
};

/// <summary>
/// Struct containtain an object on the screen.
/// </summary>
private struct Scrollobject
{
public long time;
public MIDIRead.NoteType note;
public bool handled;
public int number;


public Scrollobject(long time, MIDIRead.NoteType note, int number)
{
        this.time = time;
        this.note = note;
        this.handled = false;
        this.number = number;
}
}

// The following definitions are used for the hit detection
private long display_offset = 10000000; //10 seconds
private float push_offset = 1.9f;
private long action_time = 180000;
private long response_start = -130000;
private long great_start = -75000;
private long perfect_start = -30000;
private long perfect_end = 30000;
private long great_end = 75000;
private long response_end = 130000;

// The following definitions reference the countdown and the scrolling speed
private long currenttime = -40000000; //-40 seconds
public float movementpersecond = 10f;

public int currentpower = POWER_DEFAULT;
private int currentobject = 0;

// The next definitions are trackinfo and a reference to the trackloader
private Trackinfo track;
public TrackLoader loader;

// The next definitions refer to the player and its animations
public GameObject player;
private string currentaction = "default";
private float actionstart = 0;
private long hqeffectstart = 0;
public GameObject hqeffect;
private bool name_initialized = false;

// The following definitions refer to the midifile, the gameobjects on the screen, the clouds and the music
private MIDIRead.MIDIObject midi;
private List<Scrollobject> plannedobjects;
private List<Scrollobject> respondobjects;
private List<GameObject> objects;
private List<GameObject> clouds;
private List<GameObject> flyingbees;
public GameObject musicholder;

// The following refer to the visual representation of the animations
private Quaternion rotation;
public GUIText debugtext;
public GUIText combocounter;
public GameObject background;

// The following definitions are used for the energybar

public GUIText energyBar;
private bool actionReset = false;

// The next definitions are used for the music and to animate the player sprite. 
private AudioSource musicplayer;
private tk2dAnimatedSprite anim;
private bool screwSupport;
private AudioSource screwplayer;

// A boolean wether everything has been initialised
bool initialized = false;

// Variables for checking the midi keyboard
private InputDevice midiKeyboard;
private SynchronizationContext context;
private string playedNote = string.Empty;
private bool definedLatency = false;
private long latency = 0;

// Current number of notes hit in one combo
private int combo = 0;

// Everybody jump cheat mode
private bool everybodyJump;

// GUI textures
public Texture2D replay;
public Texture2D stop;
public Texture2D scorebox;
public Texture2D topRight;
public Texture2D statScreen;
public Texture2D scoreTexture;
public Texture2D comboTexture;
public GUIStyle pictureStyle;

// Reference width used to convert relative GUI positions to pixels
private float width = 99f;

/// <summary>
/// Function that is called when the program starts.
/// </summary>
void Start()
{
if (InputDevice.DeviceCount > 0)
{
try
{
context = SynchronizationContext.Current;

this.midiKeyboard = new InputDevice(0);
this.midiKeyboard.ChannelMessageReceived += new EventHandler<ChannelMessageEventArgs>(this.ReceiveChannelMessage);
this.midiKeyboard.StartRecording();

Debug.Log("MIDI keyboard activated.");
}
catch (Exception ex)
{
Debug.Log(ex.Message);
}
}
else
{
Debug.Log("No MIDI devices found.");
}

// Load the configuration file
try
{
System.IO.FileStream configFile = new System.IO.FileStream("config.ini", System.IO.FileMode.Open);
System.IO.StreamReader reader = new System.IO.StreamReader(configFile);

while (!reader.EndOfStream)
{
LoadSetting(reader.ReadLine());
}
reader.Close();
}
catch (Exception)
{
UnityEngine.Debug.Log("No config file found.");
}
}

/// <summary>
/// Called when the application is quitting
/// </summary>
void OnApplicationQuit()
{
this.CloseMIDIKeyboard();
}

/// <summary>
/// This method is called when the object is destroyed.
/// </summary>
void OnDestroy()
{
this.CloseMIDIKeyboard();
}

/// <summary>
/// Disposes the MIDI keyboard and thus closes it.
/// </summary>
private void CloseMIDIKeyboard()
{
if (this.midiKeyboard != null)
{
this.midiKeyboard.Close();
}
}

/// <summary>
/// Load a configuration line. Very basic.
/// </summary>
/// <param name="setting"></param>
void LoadSetting(string setting)
{
try
{
// Escape empty or commented lines
if (setting == string.Empty)
{
return;
}

if (setting.StartsWith("//"))
{
return;
}

// Escape lines that aren't setting definitions
if (!setting.Contains("="))
{
return;
}

string key = setting.Split("=".ToCharArray())[0];
string value = setting.Split("=".ToCharArray())[1];

bool isValueTrue = false;

switch (value.ToLower())
{
case "true":
case "yes":
case "1":
case "y":
case "t":
isValueTrue = true;
break;
}

switch (key)
{
case "godmode":
godmode = isValueTrue;
break;
case "perfectplay":
perfectplay = isValueTrue;
break;
case "invisiblemode":
invisiblemode = isValueTrue;
break;
case "cloudsonly":
cloudsonly = isValueTrue;
break;
case "everybodyjump":
everybodyJump = isValueTrue;
break;
case "latency":
latency = Convert.ToInt64(value);
definedLatency = true;
UnityEngine.Debug.Log("Setting " + key + " set to " + latency);
break;
}

if (isValueTrue)
{
UnityEngine.Debug.Log("Setting " + key + " was enabled.");
}
}
catch (Exception)
{
}
}

/// <summary>
/// Initializes the whole game
/// </summary>
void OnRenderObject()
{
if (initialized == false)
{
initialized = true;

pictureStyle = new GUIStyle();

this.pictureStyle.stretchHeight = true;
this.pictureStyle.stretchWidth = true;

// The next lines setup the main variables, initialize them or assign default values to them
anim = (tk2dAnimatedSprite)player.GetComponent("tk2dAnimatedSprite");

musicplayer = new AudioSource();
currenttime = -40000000;
rotation = new Quaternion(0, 0, 0, 0);
rotation.eulerAngles = new Vector3(OBJECT_DEFAULT_ROTATION_X, OBJECT_DEFAULT_ROTATION_Y, 0);
plannedobjects = new List<Scrollobject>();
objects = new List<GameObject>();
clouds = new List<GameObject>();
flyingbees = new List<GameObject>();
respondobjects = new List<Scrollobject>();

// We search for a matching track in the list loaded with TrackLoader and let the loader play it.
Trackinfo trackinfo = new Trackinfo();
for (int i = 0; i < loader.tracks.Count; i++)
{
if (loader.tracks[i].id == Static.songName)
{
trackinfo = loader.tracks[i];
}
}

LayerController layerController = Camera.mainCamera.GetComponent<LayerController>();
layerController.StartStopScrolling(true);

loader.PlayTrack(trackinfo);
}
}

/// <summary>
/// Handles incoming note event messages and converts them to note events
/// </summary>
/// <param name="sender"></param>
/// <param name="e"></param>
private void ReceiveChannelMessage(object sender, ChannelMessageEventArgs e)
{
if (e.Message.Command != ChannelCommand.NoteOn || e.Message.Data2 == 0)
{
return;
}

int note = e.Message.Data1 % 12;

switch (note)
{
case 0:
this.playedNote = "c";
break;
case 1:
this.playedNote = "csharp";
break;
case 2:
this.playedNote = "d";
break;
case 3:
this.playedNote = "dsharp";
break;
case 4:
this.playedNote = "e";
break;
case 5:
this.playedNote = "f";
break;
case 6:
this.playedNote = "fsharp";
break;
case 7:
this.playedNote = "g";
break;
case 8:
this.playedNote = "gsharp";
break;
case 9:
this.playedNote = "a";
break;
case 10:
this.playedNote = "asharp";
break;
case 11:
this.playedNote = "b";
break;
}
}

public void PlayNote(string note)
{
//plays the note you have hit
if (currenttime < -30000000) return;
string actionfinal = string.Empty;
if (note == "NoteA")
{
actionfinal = "a";
}
if (note == "NoteB")
{
actionfinal = "b";
}
if (note == "NoteC")
{
actionfinal = "c";
}
if (note == "NoteD")
{
actionfinal = "d";
}
if (note == "NoteE")
{
actionfinal = "e";
}
if (note == "NoteF")
{
actionfinal = "f";
}
if (note == "NoteG")
{
actionfinal = "g";
}
if (note == "Note8")
{
actionfinal = "csharp";
}
if (note == "Note9")
{
actionfinal = "dsharp";
}
if (note == "Note10")
{
actionfinal = "fsharp";
}
if (note == "Note11")
{
actionfinal = "gsharp";
}
if (note == "Note12")
{
actionfinal = "asharp";
}
 
 if (currentaction != actionfinal)
        {
            currentaction = actionfinal;
            ChangeSprite(actionfinal);
            actionstart = currenttime;
        }
}

/// <summary>
/// Update is called once per frame
/// </summary>
void Update()
{
// No actions need to be performed during the countdown
if (currenttime > -30000000)
{
List<Scrollobject> removables = new List<Scrollobject>();

if (respondobjects.Count > 0)
{
Scrollobject o = respondobjects[0];
if (currenttime > o.time + response_start)
{
if (currenttime < o.time + response_end)
{
bool accepted = true;
string hit = string.Empty;

// Define our current hit
if (o.note == NoteType.NoteA)
{
hit = "a";
}
if (o.note == NoteType.NoteB)
{
hit = "b";
}
if (o.note == NoteType.NoteC)
{
hit = "c";
}
if (o.note == NoteType.NoteD)
{
hit = "d";
}
if (o.note == NoteType.NoteE)
{
hit = "e";
}
if (o.note == NoteType.NoteF)
{
hit = "f";
}
if (o.note == NoteType.NoteG)
{
hit = "g";
}
if (o.note == NoteType.NoteAsharp)
{
hit = "asharp";
}
if (o.note == NoteType.NoteCsharp)
{
hit = "csharp";
}
if (o.note == NoteType.NoteDsharp)
{
hit = "dsharp";
}
if (o.note == NoteType.NoteFsharp)
{
hit = "fsharp";
}
if (o.note == NoteType.NoteGsharp)
{
hit = "gsharp";
}

// Define the perfect center for perfect play
if (o.handled == false && perfectplay == true)
{
    long middle = perfect_start + (perfect_end - perfect_start) / 2;
	if (currenttime > o.time + middle)
	{
		currentaction = hit;
		ChangeSprite(hit);
		actionstart = currenttime;
	}
}

// Check wether the hit was accepted
if (currentaction != hit && hit != string.Empty)
{
accepted = false;
}

if (o.handled == false && accepted)
{
musicplayer.volume = 1;
screwplayer.volume = 0;
o.handled = true;
respondobjects[0] = o;
HitQuality hq = HitQuality.good;

if (currenttime > o.time + great_start && currenttime < o.time + great_end)
{
	hq = HitQuality.great;

	if (currenttime > o.time + perfect_start && currenttime < o.time + perfect_end)
	{
		hq = HitQuality.perfect;
	}
}
notesHit[o.number] = hq;
HitFeedback(hq);
GainPower(hq);
HitScore(hq);
currentaction = "default";
actionReset = true;

if (o.note == NoteType.NoteE || (track.useAGF && o.note == NoteType.NoteF))
{
GameObject thebee = null;
for (int i = 0; i < this.objects.Count; i++)
{
	if (this.objects[i] != null && this.objects[i].name.Contains("Object_E"))
	{
		thebee = this.objects[i]; 
		break;
	}
}
if (thebee != null)
{
	objects.Remove(thebee);
	flyingbees.Add(thebee);
}
}
}
}
else // One was too late and thus missed a note
{
if (o.handled == false)
{
if (godmode == false)
{
    if (screwSupport)
    {
        screwplayer.volume = 100;
        musicplayer.volume = 0;
    }
LosePower();
ChangeSprite("wrong");
notesHit[o.number] = HitQuality.miss;
HitFeedback(HitQuality.miss);

combo = 0;
DisplayCombo(combo);
}
else
{
notesHit[o.number] = HitQuality.miss;
HitFeedback(HitQuality.miss);
}
}
removables.Add(o);
}
}
}

// Objects that were 'too late' are removed here
for (int i = 0; i < removables.Count; i++)
{
respondobjects.Remove(removables[i]);
}

// Reset the player to his default state after some time
if (currentaction != "default" || actionReset == true)
{
if (currenttime > actionstart + action_time)
{
ChangeSprite("default");
currentaction = "default";
actionReset = false;
}
}

string hitnote = string.Empty;

// Process the incoming notes
if (Input.GetKeyDown(KeyCode.U))
{
hitnote = "b";
}
if (Input.GetKeyDown(KeyCode.Y))
{
hitnote = "a";
}
if (Input.GetKeyDown(KeyCode.T))
{
hitnote = "g";
}
if (Input.GetKeyDown(KeyCode.R))
{
hitnote = "f";
}
if (Input.GetKeyDown(KeyCode.E))
{
hitnote = "e";
}
if (Input.GetKeyDown(KeyCode.W))
{
hitnote = "d";
}
if (Input.GetKeyDown(KeyCode.Q))
{
hitnote = "c";
}
if (Input.GetKeyDown(KeyCode.Alpha7))
{
hitnote = "asharp";
}
if (Input.GetKeyDown(KeyCode.Alpha6))
{
hitnote = "gsharp";
}
if (Input.GetKeyDown(KeyCode.Alpha5))
{
hitnote = "fsharp";
}
if (Input.GetKeyDown(KeyCode.Alpha3))
{
hitnote = "dsharp";
}
if (Input.GetKeyDown(KeyCode.Alpha2))
{
hitnote = "csharp";
}
// Takes the MIDI thread's note and clears it in one step, so a note written in between is not lost
string midiNote = Interlocked.Exchange(ref this.playedNote, string.Empty);
if (midiNote != string.Empty)
{
hitnote = midiNote;
}
if (hitnote != string.Empty)
{
if (currentaction != hitnote)
{
currentaction = hitnote;
ChangeSprite(hitnote);
actionstart = currenttime;
}
}

// Scroll our stuff away to the left
List<GameObject> removelist = new List<GameObject>();
foreach (GameObject o in objects)
{
o.transform.Translate(new Vector3(-movementpersecond * Time.deltaTime, 0f, 0f));
if (o.transform.position.x < -20)
removelist.Add(o);
}
foreach (GameObject o in clouds)
{
o.transform.Translate(new Vector3(-movementpersecond * Time.deltaTime, 0f, 0f));
if (o.transform.position.x < -20)
removelist.Add(o);
}
foreach (GameObject bee in flyingbees)
{
if (bee != null)
{
bee.transform.Translate(new Vector3(50 * Time.deltaTime, 5 * Time.deltaTime, 0));
}
}
for (int i = 0; i < removelist.Count; i++)
{
objects.Remove(removelist[i]);
clouds.Remove(removelist[i]);
Destroy(removelist[i]);
}

if (plannedobjects.Count > currentobject)
{
if (plannedobjects[currentobject].time - currenttime < display_offset)
{
UnityEngine.Object resourceObject = null;
UnityEngine.Object cloudResourceObject = null;
int cloudposition = 0;

if (track.useAGF == false)
{
switch (plannedobjects[currentobject].note)
{
case NoteType.NoteB:
resourceObject = Resources.Load("Object_B");
cloudResourceObject = Resources.Load("Cloud_B");
cloudposition = 6;
break;
case NoteType.NoteA:
resourceObject = Resources.Load("Object_A");
cloudResourceObject = Resources.Load("Cloud_A");
cloudposition = 5;
break;
case NoteType.NoteG:
resourceObject = Resources.Load("Object_G");
cloudResourceObject = Resources.Load("Cloud_G");
cloudposition = 4;
break;
case NoteType.NoteF:
resourceObject = Resources.Load("Object_F");
cloudResourceObject = Resources.Load("Cloud_F");
cloudposition = 3;
break;
case NoteType.NoteE:
resourceObject = Resources.Load("Object_E");
cloudResourceObject = Resources.Load("Cloud_E");
cloudposition = 2;
break;
case NoteType.NoteD:
resourceObject = Resources.Load("Object_D");
cloudResourceObject = Resources.Load("Cloud_D");
cloudposition = 1;
break;
case NoteType.NoteC:
resourceObject = Resources.Load("Object_C");
cloudResourceObject = Resources.Load("Cloud_C");
cloudposition = 0;
break;
case NoteType.NoteAsharp:
resourceObject = Resources.Load("Object_ASharp");
cloudResourceObject = Resources.Load("Cloud_ASharp");
cloudposition = 5;
break;
case NoteType.NoteCsharp:
resourceObject = Resources.Load("Object_CSharp");
cloudResourceObject = Resources.Load("Cloud_CSharp");
cloudposition = 0;
break;
case NoteType.NoteDsharp:
resourceObject = Resources.Load("Object_DSharp");
cloudResourceObject = Resources.Load("Cloud_DSharp");
cloudposition = 1;
break;
case NoteType.NoteFsharp:
resourceObject = Resources.Load("Object_FSharp");
cloudResourceObject = Resources.Load("Cloud_FSharp");
cloudposition = 3;
break;
case NoteType.NoteGsharp:
resourceObject = Resources.Load("Object_GSharp");
cloudResourceObject = Resources.Load("Cloud_GSharp");
cloudposition = 4;
break;
}
}
else
{
switch (plannedobjects[currentobject].note)
{
case NoteType.NoteA:
resourceObject = Resources.Load("Object_C");
cloudResourceObject = Resources.Load("Cloud_A");
cloudposition = 5;
break;
case NoteType.NoteG:
resourceObject = Resources.Load("Object_D");
cloudResourceObject = Resources.Load("Cloud_G");
cloudposition = 4;
break;
case NoteType.NoteF:
resourceObject = Resources.Load("Object_E");
cloudResourceObject = Resources.Load("Cloud_F");
cloudposition = 3;
break;
}
}
// Objects and clouds are separated
if (resourceObject != null && invisiblemode == false && cloudsonly == false)
{
objects.Add((GameObject)Instantiate(resourceObject, new Vector3(-10 + (((plannedobjects[currentobject].time - currenttime) / 1000000f) * movementpersecond) + push_offset, OBJECT_HEIGHT, 4.49f), rotation));
}
if (cloudResourceObject != null && invisiblemode == false)
{
clouds.Add((GameObject)Instantiate(cloudResourceObject, new Vector3(-10 + (((plannedobjects[currentobject].time - currenttime) / 1000000f) * movementpersecond) + push_offset, NOTE_HEIGHT_C + (NOTE_HEIGHT_DIFFERENCE * cloudposition), 4.48f), rotation));
}
// Add the object to the responselist
respondobjects.Add(plannedobjects[currentobject]);
currentobject++;
}
}

// Call a hit quality fadeout method
if (currenttime > hqeffectstart + HITQUALITY_FADEOUT)
{
HitEffect(HitQuality.none);
}

// The song ended. Stop.
if (musicplayer.isPlaying == false)
{
    currenttime = -50000000;
}

// Shows the framerate ingame
if (fpscounter == true)
{
energyBar.text = "FPS: " + (1/Time.smoothDeltaTime);
}
// Increase the countdown accurately
currenttime = currenttime + (long)Math.Floor(Time.deltaTime * 1000000); //time adjustment in microseconds
}
}

/// <summary>
/// Starts a game with a certain track
/// </summary>
/// <param name="trackinfo"></param>
public void StartGame(Trackinfo trackinfo)
{
    if (musicplayer != null && musicplayer.isPlaying==true)
    {
        musicplayer.Stop();
        screwplayer.Stop();
    }
if (trackinfo.useAGF)
{
background.renderer.material.SetTexture("_MainTex", Resources.Load("SkyBG_night") as Texture);
Camera.main.backgroundColor = new Color(0.25f, 0.25f, 0.25f);
}
LoadTrack(trackinfo);
track = trackinfo;
ChangePower(POWER_DEFAULT);
musicplayer.volume = 1;
musicplayer.Play();
screwplayer.volume = 0;
screwplayer.Play();
currenttime = -GetLatency();	
combo = 0;		
longestcombo = 0;	
score = 0;	
string tempstr = "Energy: ";
for (int i = 0; i < POWER_DEFAULT; i++)
{
if (currentpower > i * 2 - 1) {
tempstr += "I"; } else { tempstr += ":"; }
}
energyBar.text = tempstr;
DisplayCombo(combo);
anim.Play("Running");
}

/// <summary>
/// Loads a track into memory.
/// </summary>
/// <param name="trackinfo"></param>
void LoadTrack(Trackinfo trackinfo)
{
currenttime = -40000000; //40 seconds
songName = trackinfo.name;
midi = new MIDIObject("Tracks/" + trackinfo.midifile);
for (int i = 0; i < midi.tracks[trackinfo.tracknumber].notes.Length; i++)
{
plannedobjects.Add(new Scrollobject(midi.tracks[trackinfo.tracknumber].notes[i].time, midi.tracks[trackinfo.tracknumber].notes[i].note.type, i));
}

notesHit = new HitQuality[midi.tracks[trackinfo.tracknumber].notes.Length];
WWW wwwmaintrack = null;
WWW wwwscrewtrack = null;
wwwmaintrack = new WWW("file:///"+Application.dataPath+"/../Tracks/"+trackinfo.musicfile);

if (trackinfo.screwfile != String.Empty)
{
wwwscrewtrack = new WWW("file:///"+Application.dataPath+"/../Tracks/"+trackinfo.screwfile);
}

while (wwwmaintrack.isDone == false)
{
System.Threading.Thread.Sleep(50);
}

if (wwwscrewtrack != null)
{
while (wwwscrewtrack.isDone == false)
{
System.Threading.Thread.Sleep(50);
}
screwSupport = true;
}
else
{
screwSupport = false;
}

musicplayer = (AudioSource)musicholder.AddComponent("AudioSource");

screwplayer = (AudioSource)musicholder.AddComponent("AudioSource");

musicplayer.clip = wwwmaintrack.audioClip;

if (wwwscrewtrack != null)
{
screwplayer.clip = wwwscrewtrack.audioClip;
}
}

/// <summary>
/// Method for changing the sprite to hit certain notes.
/// </summary>
/// <param name="newsprite"></param>
void ChangeSprite(string newsprite)
{

if (everybodyJump)
{
switch (newsprite)
{
case "default":
anim.Play("Running");
break;
case "wrong":
if (showGhost)
{
var go = (GameObject)Instantiate(player, player.transform.position, new Quaternion());
(go.GetComponent<GhostScript>()).enabled = true;
}
else
{
anim.Play("wrong");
}
break;
default:
anim.Play("C");
break;
}
}
else if (track.useAGF == false)
{
switch (newsprite)
{
case "default":
anim.Play("Running");
break;
case "wrong":
if (showGhost)
{
var go = (GameObject)Instantiate(player, player.transform.position, new Quaternion());
(go.GetComponent<GhostScript>()).enabled = true;
}
else
{
anim.Play("wrong");
}
break;
case "c":
anim.Play("C");
break;
case "d":
anim.Play("D");
break;
case "e":
anim.Play("E");
break;
}
}
else
{
switch (newsprite)
{
case "default":
anim.Play("Running");
break;
case "wrong":
if (showGhost)
{
var go = (GameObject)Instantiate(player, player.transform.position, new Quaternion());
(go.GetComponent<GhostScript>()).enabled = true;
}
else
{
anim.Play("wrong");
}
break;
case "a":
anim.Play("C");
break;
case "g":
anim.Play("D");
break;
case "f":
anim.Play("E");
break;
}
}
}

/// <summary>
/// Gains power points based on the hit.
/// </summary>
/// <param name="hq"></param>
public void GainPower(HitQuality hq)
{
switch (hq)
{
case HitQuality.good:
ChangePower(currentpower);
break;
case HitQuality.great:
ChangePower(currentpower + POWER_GAIN_PER_GREAT);
break;
case HitQuality.perfect:
ChangePower(currentpower + POWER_GAIN_PER_PERFECT);
break;
}
}

/// <summary>
/// Gets called every time a note is missed.
/// </summary>
public void LosePower()
{
ChangePower(currentpower - POWER_LOSS_PER_MISS);
}

/// <summary>
/// Changes the power and should call everything that needs to act on power changes.
/// </summary>
/// <param name="newpower"></param>
public void ChangePower(int newpower)
{
currentpower = newpower;
if (currentpower > POWER_MAX)
{
currentpower = POWER_MAX;
}
if (currentpower < 0)
{
currentpower = 0;
}
string tempstr = "Energy: ";
for (int i = 0; i < POWER_DEFAULT; i++)
{
if (currentpower > i * 2 - 1) {
tempstr += "I"; } else { tempstr += ":"; }
}
if (fpscounter == false)
{
energyBar.text = tempstr;
}
if (currentpower < 1)
{
showGhost = false;
LoseGame();
}
}

/// <summary>
/// Method that gets called when the player runs out of power
/// </summary>
public void LoseGame()
{
LayerController layerController = Camera.mainCamera.GetComponent<LayerController>();
layerController.StartStopScrolling(false);
musicplayer.Stop();
screwplayer.Stop();
debugtext.text = "GAME OVER";
}

// These functions convert relative positions to screen pixels
private float ConvertX(float x)
{
return x / width * Screen.width;
}

private float ConvertY(float Y)
{
return Y / width * Screen.height;
}

/// <summary>
/// This function draws the HUD and the buttons
/// </summary>
void OnGUI()
{
GUI.DrawTexture(new Rect(ConvertX(0f), ConvertY(0f), ConvertX(20f), ConvertY(20f)), scorebox, ScaleMode.StretchToFill);
GUI.DrawTexture(new Rect(ConvertX(90f), ConvertY(0f), ConvertX(10f), ConvertY(22f)), topRight, ScaleMode.StretchToFill);

GUI.DrawTexture(new Rect(ConvertX(3f), ConvertY(10f), ConvertX(15f), ConvertY(7f)), scoreTexture, ScaleMode.StretchToFill);
GUI.Label(new Rect(ConvertX(4f), ConvertY(13f), ConvertX(15f), ConvertY(7f)), score.ToString());
GUI.DrawTexture(new Rect(ConvertX(3f), ConvertY(25f), ConvertX(15f), ConvertY(7f)), comboTexture);
GUI.Label(new Rect(ConvertX(9f), ConvertY(27f), ConvertX(15f), ConvertY(7f)), combocounter.text);

// This is the restart button in the top right
if (GUI.Button(new Rect(ConvertX(92f), ConvertY(0f), ConvertX(10f), ConvertY(10f)), replay, pictureStyle)) 
{ 
    audio.Play();
    Application.LoadLevel("Main");
}

// This is the exit button in the top right
if (GUI.Button(new Rect(ConvertX(92f), ConvertY(10f), ConvertX(10f), ConvertY(10f)), stop, pictureStyle)) 
{ 
    audio.Play();
    Application.LoadLevel("Menu");
}

// This part shows the stats after the game ends
if (currenttime < -40000001)
{
// Initialize counters for all hit qualities
int missed = 0;
int great = 0;
int perfect = 0;
int good = 0;
for (int i = 0; i < notesHit.Length; i++)
{
if (notesHit[i] == HitQuality.miss)
{
missed++;
}
if (notesHit[i] == HitQuality.perfect)
{
perfect++;
}
if (notesHit[i] == HitQuality.great)
{
great++;
}
if (notesHit[i] == HitQuality.good)
{
good++;
}
}
// Calculate percentages for all hit qualities
float missedpercentage = (float)Math.Round((float)missed / notesHit.Length * 100);
float goodpercentage = (float)Math.Round((float)good / notesHit.Length * 100);
float greatpercentage = (float)Math.Round((float)great / notesHit.Length * 100);
float perfectpercentage = (float)Math.Round((float)perfect / notesHit.Length * 100);
float longestcombopercentage = (float)Math.Round((float)longestcombo / notesHit.Length * 100);

LayerController layerController = Camera.mainCamera.GetComponent<LayerController>();
layerController.StartStopScrolling(false);

GUI.Box(new Rect(ConvertX(20f), ConvertY(15f), ConvertX(70f), ConvertY(50f)), statScreen, pictureStyle);

if (name_initialized == false)
{
playerName = "<Enter your name>";
name_initialized = true;
}

playerName = GUI.TextField(new Rect(ConvertX(35f), ConvertY(17f), ConvertX(30f), ConvertY(5f)), playerName, 25);
GUI.Label(new Rect(ConvertX(67f), ConvertY(25f), ConvertX(15f), ConvertY(7f)), "Score: " + score);
GUI.Label(new Rect(ConvertX(67f), ConvertY(32f), ConvertX(15f), ConvertY(7f)), "Max combo: " + longestcombo + " (" + longestcombopercentage + "%)");

GUI.Box(new Rect(ConvertX(25f), ConvertY(25f), ConvertX(8f), ConvertY(9f)), (Texture)Resources.Load(SPRITE_PERFECT));
GUI.Label(new Rect(ConvertX(35f), ConvertY(27f), ConvertX(15f), ConvertY(7f)), perfect + " (" + perfectpercentage + "%)");

GUI.Box(new Rect(ConvertX(45f), ConvertY(25f), ConvertX(8f), ConvertY(9f)), (Texture)Resources.Load(SPRITE_GREAT));
GUI.Label(new Rect(ConvertX(55f), ConvertY(27f), ConvertX(15f), ConvertY(7f)), great + " (" + greatpercentage + "%)");

GUI.Box(new Rect(ConvertX(25f), ConvertY(45f), ConvertX(8f), ConvertY(9f)), (Texture)Resources.Load(SPRITE_GOOD));
GUI.Label(new Rect(ConvertX(35f), ConvertY(48f), ConvertX(15f), ConvertY(7f)), good + " (" + goodpercentage + "%)");

GUI.Box(new Rect(ConvertX(45f), ConvertY(45f), ConvertX(8f), ConvertY(9f)), (Texture)Resources.Load(SPRITE_BAD));
GUI.Label(new Rect(ConvertX(55f), ConvertY(48f), ConvertX(15f), ConvertY(7f)), missed + " (" + missedpercentage + "%)");


bool enableScore = false;
if (godmode)
{
enableScore = true;
}
if (perfectplay)
{
enableScore = true;
}

if (enableScore == false)
{
if (GUI.Button(new Rect(ConvertX(25f), ConvertY(57f), ConvertX(15f), ConvertY(5f)), "Submit and return"))
{
StartCoroutine(UnityScoreUploader.UploadScore(playerName, score, longestcombo, missed, songName));
audio.Play();
Application.LoadLevel("Menu");
}
}
else
{
if (GUI.Button(new Rect(ConvertX(25f), ConvertY(57f), ConvertX(15f), ConvertY(5f)), "Return"))
{
audio.Play();
Application.LoadLevel("Menu");
}
}

// Other buttons
if (GUI.Button(new Rect(ConvertX(43f), ConvertY(57f), ConvertX(10f), ConvertY(5f)), "Restart"))
{
audio.Play();
Application.LoadLevel("Main");
}
}
}

/// <summary>
/// Shows the feedback for a hit.
/// </summary>
/// <param name="hq"></param>
public void HitFeedback(HitQuality hq)
{
HitEffect(hq);
}

/// <summary>
/// Score calculation can become serious math, but right now it's just multiplying by a coefficient.
/// </summary>
/// <param name="hq"></param>
public void HitScore(HitQuality hq)
{
switch (hq)
{
case HitQuality.miss:
break;
case HitQuality.good:
score += (long) (System.Math.Pow(combo+1,1.0/3.0)*1000);
break;
case HitQuality.great:
combo++;
score += (long) (System.Math.Pow(combo+1,1.0/3.0)*1500);
break;
case HitQuality.perfect:
combo++;
score += (long) (System.Math.Pow(combo+1,1.0/3.0)*2000);
break;
}
if (longestcombo < combo)
{
longestcombo = combo;
}
DisplayCombo(combo);
}

/// <summary>
/// Changes the sprite that fades in the quality of your hit.
/// </summary>
/// <param name="hq"></param>
public void HitEffect(HitQuality hq)
{
Texture quality = null;

switch (hq)
{
case HitQuality.miss:
quality = (Texture)Resources.Load(SPRITE_BAD);
break;
case HitQuality.good:
quality = (Texture)Resources.Load(SPRITE_GOOD);
break;
case HitQuality.great:
quality = (Texture)Resources.Load(SPRITE_GREAT);
break;
case HitQuality.perfect:
quality = (Texture)Resources.Load(SPRITE_PERFECT);
break;
default:
quality = (Texture)Resources.Load(SPRITE_NONE);
break;
}

// Create new material and assign sprite
hqeffect.renderer.material.SetTexture("_MainTex", quality);
// Store time 
hqeffectstart = currenttime;
}

public void DisplayCombo(int combo)
{
if (combo == 0)
{
combocounter.text = "0";
}
else
{
combocounter.text = combo.ToString();
}
}

/// <summary>
/// Returns the audio latency in microseconds, either configured or based on the device.
/// </summary>
/// <returns></returns>
public long GetLatency()
{
if (this.definedLatency == true)
{
return latency;
}

switch (UnityEngine.SystemInfo.deviceModel.ToLower())
{
case "asus transformer tf101":
return 290000;
case "htc htc desire":
return 360000;
case "unityeditor":
return 120000;
default:
return 0;
}
}
}
