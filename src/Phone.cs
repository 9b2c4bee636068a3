/*
 * Starts one coroutine at Start that picks a random caller name and pizza order, then waits 120 to
 * 299 seconds plus another 30.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Phone : MonoBehaviour {

    public bool isTalking;
    public string[] names = new string[] {"JOHN", "JAMES", "CAYLA", "LAURA", "ADRIANA", "ZAYN"};
    /// <summary>
    /// These are the same order strings as in NPCController, so an order here matches
    /// Pizza.typeOfPizza values.
    /// </summary>
    string[] pizzaTypes = new string[] { "PEPPERONI", "ECHEESE", "SAUSAGE", "BACON", "BLACK OLIVES", "GREEN PEPPERS" };

    // Use this for initialization
    void Start () {
        StartCoroutine(ring());
	}

    IEnumerator ring()
    {
        string name = names[Random.Range(0, names.Length)];
        string pizza = pizzaTypes[Random.Range(0, pizzaTypes.Length)];
        int sec = Random.Range(120, 300);
        yield return new WaitForSeconds(sec);
        yield return new WaitForSeconds(30);
    }
	// Update is called once per frame
	void Update () {
        if (isTalking)
        {
        }
	}
}
