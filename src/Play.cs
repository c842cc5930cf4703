/*
 * Turns touches into piano key presses: a touch that is not ending casts a ray from the camera,
 * and a hit on a key tagged White or Black that is not pushed in yet pushes it in and asks Main to
 * play the note named after it. When a touch ends, every pushed key is moved back and the list is emptied.
 */
using UnityEngine;
using System.Collections.Generic;

public class Play : MonoBehaviour {
	
	private Transform obj;
	public List<Transform> keys;
	public Main main;
	public Object piano;
	
	// Use this for initialization
	void Start ()
	{
		Destroy(piano);
		Camera.main.transform.Translate(0,2,0); //camera naar piano tafel
		keys = new List<Transform>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		TapSelect (); //check click
	}
	
	
	void TapSelect()
	{
		foreach (Touch touch in Input.touches) //alle touchpoints
		{

				if (touch.phase != TouchPhase.Ended) //phase = mogelijk is touch uitgevoerd? ended = false
				{
						Ray ray = Camera.main.ScreenPointToRay (touch.position); //punt naar ray voor physics check
						RaycastHit hit;
						if (Physics.Raycast (ray, out hit)) { //werk vd physics
								if ((hit.collider.tag == "White" || hit.collider.tag == "Black") && !keys.Contains(hit.collider.transform)) { //1 vd keys aangeraakt, nog niet ingedrukt

										obj = hit.collider.transform;
										// Each recorded key is undone by exactly one -20 move when
										// a touch ends, so every add must stay paired with one +20
										// push.
										keys.Add(obj);
										obj.Translate (0, 0, 20); //key verplaatsen
										main.PlayNote(obj.name);
								}
					}
				} else {
						foreach (Transform item in keys) {
								item.Translate (0, 0, -20);	//toetsen naar orgineel pos
						}
				keys.Clear();
			}
		}
	}

}
