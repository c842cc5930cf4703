/*
 * Builds and scrolls parallax background layers, one for each distinct z value among the Layers
 * prefabs. Start fills each layer with random prefabs, then removes the clones made only to
 * measure width. Once StartStopScrolling(true) is called, each frame moves the clones left; a
 * clone past the left limit is queued for deletion, and a prefab of the same z is queued to spawn
 * after that layer's rightmost clone. The queues are applied after the loop over clones, because
 * that list cannot change while it is enumerated.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LayerController : MonoBehaviour {
	public List<tk2dSprite> Layers;
	bool gameStarted;
	private List<tk2dSprite> clones = new List<tk2dSprite>();
	private List<tk2dSprite> toBeDeleted = new List<tk2dSprite>();
	private List<tk2dSprite> toBeAdded = new List<tk2dSprite>();
	float screenWidth;
	
	/// <summary>
	/// Initialize the sprites and make sure nothing will trigger.
	/// Destroy the old clone and remove it from the list of clones.
	/// </summary>
	void Start () {
		InitSprites ();
		foreach (tk2dSprite sprite in toBeDeleted) {
			clones.Remove(sprite);
			DestroyImmediate(sprite.gameObject);
		}
		gameStarted = false;
		toBeDeleted.Clear ();
	}
	
	// Update is called once per frame
	void Update () {
		//If the sprite is not outside the screen, then just move the sprites else, destroy the broken sprite and spawn a new one.
		foreach (tk2dSprite sprite in clones) {
			LayerParameters script = sprite.GetComponent<LayerParameters>();
			MoveLayer (sprite, script);
			RespawnLayer(sprite);
		}
		
		
		//When there is a new sprite to spawn, calculate the position where it should spawn, add the clone to the cloneList and check the interval.
		foreach (tk2dSprite sprite in toBeAdded) {
			LayerParameters script = sprite.GetComponent<LayerParameters>();
			tk2dSprite clone;
			Vector3 maxScreenPoint = new Vector3 (0, 0, 0);
			Vector3 pos = new Vector3(0,0,0);
			// Finds the clone of the same layer with the greatest world x above zero and takes its
			// right bounds edge in screen pixels; if no clone qualifies, pos stays at zero.
			foreach(tk2dSprite addedSprites in clones)
			{
				if(addedSprites.transform.position.z == sprite.transform.position.z)
				{
					if(addedSprites.transform.position.x > maxScreenPoint.x)
					{
						maxScreenPoint = addedSprites.transform.position;
						pos = Camera.mainCamera.WorldToScreenPoint( addedSprites.gameObject.renderer.bounds.max);
						
					}
				}
			}
			
			clone = Spawn(sprite);
			switch (script.RespawnInterval) {
			case intervals.NONE:
				// NONE places the new sprite against that edge with a 1 px overlap; the other
				// cases add a random gap, e.g. SHORT on a 1000 px screen adds 100 to 300 px.
				CorrectSpawnPosition(clone, pos.x - 1);
				break;
			case intervals.SHORT:
				float shortInterval = Random.Range(screenWidth * 0.1f, screenWidth * 0.3f);
				CorrectSpawnPosition(clone, pos.x + shortInterval);
				break;
			case intervals.MEDIUM:
				float mediumInterval = Random.Range(screenWidth * 0.4f, screenWidth * 0.7f);
				CorrectSpawnPosition(clone, pos.x + mediumInterval);
				break;
			case intervals.LONG:
				float longInterval = Random.Range(screenWidth * 1f, screenWidth * 1.4f);
				CorrectSpawnPosition(clone, pos.x + longInterval);
				break;
			}
		}
		toBeAdded.Clear ();
		//Destroy the objects on the toBeDeleted list and remove them from the clone list.
		foreach (tk2dSprite sprite in toBeDeleted) {
			clones.Remove(sprite);
			DestroyImmediate(sprite.gameObject);
		}
		toBeDeleted.Clear ();
	}
	//Remove broken sprites
	void RespawnLayer(tk2dSprite sprite)
	{
		// The limit is the negated world x of the screen point ten screen widths to the right of
		// the left edge.
		if (sprite.transform.position.x < -Camera.mainCamera.ScreenToWorldPoint(new Vector3(screenWidth * 10, 0, 0)).x) {
			float zLayer = sprite.transform.position.z;
			toBeDeleted.Add(sprite);
			List<tk2dSprite> spritesInLayer = new List<tk2dSprite>();
			foreach (tk2dSprite _sprite in Layers) {
				if(_sprite.transform.position.z == zLayer)
				{
					spritesInLayer.Add(_sprite);
				}
			}
			// The dropped clone keeps its prefab's z, so at least one prefab matches here.
			int randomIndex = Random.Range(0, spritesInLayer.Count);
			toBeAdded.Add (spritesInLayer[randomIndex]);
		}
	}
	//Move the layers by the speed given in the parameters
	void MoveLayer(tk2dSprite sprite, LayerParameters script)
	{
		if (gameStarted) {
			float moveX = Time.deltaTime * script.speed;
			sprite.transform.Translate (moveX * -1, 0, 0);
		}
	}
	
	public void InitSprites()
	{
		List<tk2dSprite> layerSprite = new List<tk2dSprite>();
		// Each distinct z among the prefabs counts as one layer, and one random prefab starts each
		// layer.
		List<float> existingLayers = (from d in Layers select d.transform.position.z).Distinct().ToList();
		foreach (float layerNr in existingLayers) {
			layerSprite.Add(GetRandomSprite(layerNr));
		}
		foreach (tk2dSprite layer in layerSprite) {
			tk2dSprite sprite = layer;
			LayerParameters script = sprite.GetComponent<LayerParameters>();
			screenWidth = Camera.mainCamera.GetScreenWidth();
			float spriteWidth = GetWidth(sprite);
			tk2dSprite clone;
			float interval = 0;
			switch (script.RespawnInterval) {
			case intervals.NONE :
				float spawnLocation0 = 0;
				// Tiling runs while spawnLocation is under 11 screen widths, and each position is
				// shifted by -5 screen widths, so a layer spans about -5w to 6w; NONE advances by
				// the width minus 1.
				while(spawnLocation0 < screenWidth + 10 * screenWidth)
				{
					clone = Spawn(sprite);
					CorrectSpawnPosition(clone, spawnLocation0 - 5*screenWidth);
					// Measures the prefab just spawned, before sprite is replaced by the next
					// random pick of the same z.
					spriteWidth = GetWidth(sprite);
					sprite = GetRandomSprite(sprite.transform.position.z);
					spawnLocation0 += spriteWidth - 1;
				}
				break;
			case intervals.SHORT :
				float spawnLocation1 = 0;
				while(spawnLocation1 < screenWidth + 10 * screenWidth)
				{
					interval = Random.Range(screenWidth * 0.1f, screenWidth * 0.3f);
					spriteWidth += interval;
					clone = Spawn(sprite);
					CorrectSpawnPosition(clone, spawnLocation1 - 5*screenWidth);
					spriteWidth = GetWidth(sprite);
					sprite = GetRandomSprite(sprite.transform.position.z);
					spriteWidth += interval;
					// Advances by the measured width plus this iteration's interval, e.g. a 200 px
					// sprite and a 150 px gap advance 350 px.
					spawnLocation1 += spriteWidth;
				}
				break;
			case intervals.MEDIUM :
				float spawnLocation2 = 0;
				while(spawnLocation2 < screenWidth + 10 * screenWidth)
				{
					interval = Random.Range(screenWidth * 0.4f, screenWidth * 0.7f);
					spriteWidth += interval;
					clone = Spawn(sprite);
					CorrectSpawnPosition(clone, spawnLocation2 - 5*screenWidth);
					spriteWidth = GetWidth(sprite);
					sprite = GetRandomSprite(sprite.transform.position.z);
					spriteWidth += interval;
					spawnLocation2 += spriteWidth;
				}
				break;
			case intervals.LONG :
				float spawnLocation3 = 0;
				while(spawnLocation3 < screenWidth + 10 * screenWidth)
				{
					interval = Random.Range(screenWidth * 1, screenWidth * 1.4f);
					spriteWidth += interval;
					clone = Spawn(sprite);
					CorrectSpawnPosition(clone, spawnLocation3 - 5*screenWidth);
					spriteWidth = GetWidth(sprite);
					sprite = GetRandomSprite(sprite.transform.position.z);
					spriteWidth += interval;
					spawnLocation3 += spriteWidth;
				}
				break;
			}
		}
	}
	
	public tk2dSprite GetRandomSprite(float zLayer)
	{
		List<tk2dSprite> spritesInLayer = new List<tk2dSprite>();
		foreach(tk2dSprite sprite in Layers)
		{
			Vector3 pos = sprite.transform.position;
			if(pos.z.Equals(zLayer))
				spritesInLayer.Add(sprite);
		}
		// Random.Range with int bounds excludes the maximum, so any index can come back; if no
		// prefab has exactly this z, the list is empty and the indexing throws.
		int randomIndex = Random.Range(0, spritesInLayer.Count);
		return (spritesInLayer[randomIndex]);
	}
	
	public void CorrectSpawnPosition(tk2dSprite sprite, float xPosition)
	{
		// xPosition is a screen pixel x; only the resulting world x is applied, and y and z stay
		// as they are.
		float newX = Camera.mainCamera.ScreenToWorldPoint(new Vector3(xPosition, 0, 0)).x;
		sprite.transform.position = new Vector3(newX, sprite.transform.position.y, sprite.transform.position.z);
		
	}
	
	tk2dSprite Spawn(tk2dSprite sprite){
		tk2dSprite clone = ((tk2dSprite)Instantiate (sprite));
		clones.Add (clone);
		return clone;
	}
	
	/// <summary>
	/// Returns the screen distance from the transform origin to the renderer's max bounds corner,
	/// which is the full width only when the origin is on the left edge; the temporary clone is
	/// queued for deletion.
	/// </summary>
	float GetWidth(tk2dSprite spriteObject){
		tk2dSprite clone = Spawn(spriteObject); 
		Vector3 spriteMaxValue = Camera.mainCamera.WorldToScreenPoint( clone.gameObject.renderer.bounds.max); 
		Vector3 spriteOrigin = Camera.mainCamera.WorldToScreenPoint( clone.gameObject.transform.position); 
		
		toBeDeleted.Add (clone);
		
		Vector3 spriteWidth = spriteMaxValue - spriteOrigin; 
		
		return spriteWidth.x;
	}
	
	public void StartStopScrolling(bool b)
	{
		this.gameStarted = b;
	}
}
