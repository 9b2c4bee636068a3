/*
 * Spawns one copy of spawnObject at spawnPoint each time a collider tagged LeftHand or RightHand
 * enters its trigger.
 */
using UnityEngine;

public class Machine : MonoBehaviour {

    public Transform spawnPoint;
    public GameObject spawnObject;

    void OnTriggerEnter(Collider col)
    {
        if(col.tag == "LeftHand" || col.tag == "RightHand")
        {
            Instantiate(spawnObject, spawnPoint.position, Quaternion.identity);
        }
    }
}
