/*
 * Frees each object listed in the box into the scene and destroys the box, but only when the box
 * has no parent.
 */
using UnityEngine;

public class Box : MonoBehaviour
{

    public GameObject[] objectsInBox;

    public void openBox()
    {
        if (transform.parent == null)
        {
            foreach (GameObject j in objectsInBox)
            {
                j.transform.parent = null;
                j.SetActive(true);
            }
            Destroy(gameObject);
        }
    }
}
