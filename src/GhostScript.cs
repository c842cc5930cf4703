using UnityEngine;

public class GhostScript : MonoBehaviour {
	tk2dAnimatedSprite anim;
	float speed;
	// Use this for initialization
	void Start () {
		anim = GetComponent<tk2dAnimatedSprite> ();
		anim.Play ("wrong");
		Main main = Camera.mainCamera.GetComponent<Main> ();
		speed = main.movementpersecond;
	}
	
	// Update is called once per frame
	void Update () {
		float moveX = Time.deltaTime * speed;
		transform.Translate (moveX * -1, 0,0);

		if (transform.position.x < -20) {
			Object.Destroy(gameObject);
		}
	}
}
