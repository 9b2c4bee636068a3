using UnityEngine;

public class Food : MonoBehaviour {

    // Seconds spent in the closed oven; a pizza is cooked at 100.
    public float cooked;

    void OnTriggerStay(Collider col)
    {
        if(col.tag == "oven" && !GameObject.Find("GameManager").GetComponent<GameManager>().ovenDoorOpen)
        {
            cooked += Time.deltaTime;
        }

        // Loose food that a shown hand touches while that hand's button is held goes into the hand.
        if(transform.parent == null && (col.tag == "RightHand" || col.tag == "LeftHand"))
        {
            PlayerController player = GameObject.Find("Player").GetComponent<PlayerController>();
            bool right = col.tag == "RightHand";
            if(right ? player.isRightClicked : player.isLeftClicked)
            {
                GameObject pickup = right ? player.pickupRight : player.pickupLeft;
                transform.SetParent(pickup.transform);
                transform.position = pickup.transform.position;
                GetComponent<Rigidbody>().isKinematic = true;
                if(right) player.holdingRight = true;
                else player.holdingLeft = true;
            }
        }
    }
}
