/*
 * Counts ingredient triggers, marks the pizza cooked once its Food component's cooked value
 * reaches 100, and each frame derives typeOfPizza, which NPCController compares with a guest's
 * order.
 */
using UnityEngine;

public class Pizza : MonoBehaviour {

    public int pepperoni, cheese, bacon, sausage, bolive, gpepper;
    public bool hasKetchup;
    public bool cooked;
    public string typeOfPizza = string.Empty;

	// Update is called once per frame
	void Update () {
        // Nothing here clears cooked, so it stays true once reached.
        if(gameObject.GetComponent<Food>().cooked >= 100)
        {
            cooked = true;
        }

        // The rules run in order and the last match wins. Ketchup, 5 pepperoni and 5 cheese first
        // set PEPPERONI, then ECHEESE, so the pizza ends as ECHEESE. With no match, the previous
        // value stays.
        if(hasKetchup && pepperoni >= 5 && cheese >= 3)
        {
            typeOfPizza = "PEPPERONI";
        }

        if (hasKetchup && sausage >= 10 && cheese >= 3)
        {
            typeOfPizza = "SAUSAGE";
        }

        if (hasKetchup && cheese >= 5)
        {
            typeOfPizza = "ECHEESE";
        }

        if (hasKetchup && bacon >= 4 && cheese >= 3)
        {
            typeOfPizza = "BACON";
        }

        if (hasKetchup && pepperoni >= 5 && cheese >= 3 && bolive >= 7)
        {
            typeOfPizza = "BLACK OLIVES";
        }

        if (hasKetchup && pepperoni >= 5 && cheese >= 3 && gpepper >= 7)
        {
            typeOfPizza = "GREEN PEPPERS";
        }
	}

    void OnTriggerEnter(Collider other)
    {
        // An ingredient counts once, by its tag, and then stays on the pizza.
        if(other.tag == "pepperoni") pepperoni++;
        else if(other.tag == "cheese") cheese++;
        else if(other.tag == "bacon") bacon++;
        else if(other.tag == "sausage") sausage++;
        else if(other.tag == "bolives") bolive++;
        else if(other.tag == "gpeppers") gpepper++;
        else if(other.tag == "ketchup") hasKetchup = true;
        else return;
        // Only tagged ingredients reach this line, and parenting keeps them on the pizza as it
        // moves.
        other.transform.SetParent(transform);
    }
}
