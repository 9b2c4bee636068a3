using UnityEngine;

public class NpcMove : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // The object is removed 20 seconds after it starts, whatever it is doing.
        Destroy(gameObject, 20);
	}
	
	// Update is called once per frame
	void Update () {
        // Moves along local right at 2 units per second, independent of frame rate.
        transform.Translate(Vector3.right * 2.0f * Time.deltaTime);
	}
}
