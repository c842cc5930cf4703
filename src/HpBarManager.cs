/*
 * Draws a 50-segment power bar centred on screen and rebuilds it every frame so its first segments
 * match Main.currentpower as a share of Main.POWER_MAX. Start measures one segment's screen width
 * and lays out the row. Update swaps each segment for a filled or an empty variant, queues the old
 * instance in toBeDeleted and destroys it after the swap. sprites is read in pairs: index 2k is
 * the filled look and 2k+1 the empty look for the k-th group of colorInterval segments.
 */
using UnityEngine;
using System.Collections.Generic;

public class HpBarManager : MonoBehaviour {
	int currentHp;
	int maxHP;
	
	Main main;
	
	float spriteWidth;
	float screenWidth;
	float barStartPos;
	
	private int colorInterval = 10;
	private List<tk2dSprite> clones = new List<tk2dSprite>();
	private List<tk2dSprite> toBeDeleted = new List<tk2dSprite>();
	
	public List<tk2dSprite> sprites;
	// Use this for initialization
	void Start () {
		maxHP = Main.POWER_MAX;
		main = Camera.mainCamera.GetComponent<Main> ();
		screenWidth = Camera.mainCamera.GetScreenWidth ();
		spriteWidth = GetWidth (sprites [0]);
		// Half the screen minus 25 segment widths centres the 50 segments, e.g. an 800 px screen
		// with 10 px segments starts at 150.
		barStartPos = screenWidth / 2 - 25 * spriteWidth;
		// Drops the measuring clone that GetWidth added, so clones holds only the 50 bar segments;
		// that clone is still destroyed through toBeDeleted.
		clones.Clear ();
		initHpBar ();
	}
	
	// Update is called once per frame
	void Update () {
		updateHpBar ();
		foreach (tk2dSprite sprite in toBeDeleted) {
			Object.Destroy(sprite.gameObject);
		}
		toBeDeleted.Clear ();
	}
	
	void updateHpBar()
	{
		//Draw the correct amount of health points and clear the others
		currentHp = main.currentpower;
		
		float percentage = (float)currentHp / maxHP;
		
		// With 10 prefabs this gives 50 points; at half power it gives 25 filled segments.
		int amountOfPoints = (int)(sprites.Count * 5 * percentage);
		
		for(int i = 0; i < amountOfPoints; i++)
		{
			Vector3 oldpos = clones[i].transform.position;
			toBeDeleted.Add(clones[i]);
			int intervalCount = Mathf.FloorToInt(i / colorInterval);
			clones[i] = ((tk2dSprite)Instantiate (sprites[intervalCount * 2],oldpos,new Quaternion()));
		}
		for(int i = amountOfPoints; i < clones.Count; i++)
		{
			Vector3 oldpos = clones[i].transform.position;
			toBeDeleted.Add(clones[i]);
			int intervalCount = Mathf.FloorToInt(i / colorInterval);
			clones[i] = ((tk2dSprite)Instantiate (sprites[intervalCount * 2 + 1],oldpos,new Quaternion()));
		}
	}
	
	void initHpBar()
	{
		float spawnLocation = barStartPos;
		for (int i = 0; i < 50; i++) {
			float xPos = Camera.mainCamera.ScreenToWorldPoint(new Vector3(spawnLocation, 0, 0)).x;
			int intervalCount = Mathf.FloorToInt(i / colorInterval);
			clones.Add((tk2dSprite)Instantiate(sprites[intervalCount * 2], new Vector3(xPos, sprites[0].transform.position.y, sprites[0].transform.position.z), new Quaternion()));
			spawnLocation +=  spriteWidth;
		}
	}
	
	tk2dSprite Spawn(tk2dSprite sprite){
		tk2dSprite clone = ((tk2dSprite)Instantiate (sprite));
		clones.Add (clone);
		return clone;
	}
	
	float GetWidth(tk2dSprite spriteObject){
		tk2dSprite clone = Spawn(spriteObject); 
		Vector3 spriteMaxValue = Camera.mainCamera.WorldToScreenPoint( clone.gameObject.renderer.bounds.max); 
		Vector3 spriteOrigin = Camera.mainCamera.WorldToScreenPoint( clone.gameObject.transform.position); 
		
		toBeDeleted.Add (clone);
		
		Vector3 spriteWidth = spriteMaxValue - spriteOrigin; 
		
		return spriteWidth.x;
	}

}
