/*
 * Per-prefab settings LayerController reads: gap category and leftward speed per second.
 */
using UnityEngine;

public class LayerParameters : MonoBehaviour {
	public intervals RespawnInterval;
	public int speed;
	public float spawnTime;
}
