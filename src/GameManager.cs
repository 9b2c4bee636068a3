/*
 * Runs the shop and the flow of guests. Update copies money into moneyText every frame. Start
 * launches a coroutine that repeats itself and spawns an NPC at doorSpawn every 30 to 79 seconds
 * whenever any of the three tables is free. UI buttons call buy, no, yesNo, openMenu and
 * disableMenu. buy checks a price, deducts it, stores the matching box prefab in cacheBox and
 * starts sendItem, which reads cacheBox at once and delivers a copy under boughtItems a minute
 * later. The button handlers close the clicked button's parent panel, so they need
 * EventSystem.current.currentSelectedGameObject to be that button.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameManager : MonoBehaviour {

    public Text moneyText;
    public GameObject nomoneytext;
    public Transform boughtItems;
    public Transform spawn;
    public Transform doorSpawn;
    /// <summary>
    /// Player funds in whole dollars. buy subtracts only when money is at least the price, so a
    /// purchase never takes it below zero.
    /// </summary>
    public int money;
    public Text fText;
    public GameObject pepperoniBox, sausageBox, baconBox, cheeseBox, bolivesBox, gpeppersBox, doughBox;
    public GameObject PC, buyFood, deliveries;
    public GameObject NPC;
    public Table table1, table2, table3;
    public GameObject textMailbox;

    /// <summary>
    /// Prefab chosen by the latest buy and read by sendItem.
    /// </summary>
    GameObject cacheBox;
    public FirstPersonController pc;
    public bool canCallVan = true;
    public bool ovenDoorOpen;
    public GameObject ovenDoorOpened, ovenDoorClosed;
    public AudioSource source;
    public AudioClip buySnd, slice, openOven, closeOven, boxshake;

    // Use this for initialization
    void Start () {
        StartCoroutine(spawnNPC());
	}
	
	// Update is called once per frame
	void Update () {
        moneyText.text = "$" + money;
	}

    public void openMenu(GameObject menu)
    {
        menu.SetActive(true);
    }

    IEnumerator spawnNPC()
    {
        // Random.Range with ints excludes the max, so the delay is 30 to 79 seconds. The tables
        // are checked only after the delay ends.
        int time = Random.Range(30, 80);
        yield return new WaitForSeconds(time);
        if(table1.isTableFree == false && table2.isTableFree == false && table3.isTableFree == false)
        {
            print("we wont spawn NPC cause there are no tables!");
        }

        else
        {
            Instantiate(NPC, doorSpawn.transform.position, Quaternion.identity);
        }

        // Restarting itself makes this an endless spawn loop for as long as this object stays
        // active.
        StartCoroutine(spawnNPC());
    }

    public void disableMenu()
    {
        PC.SetActive(false);
        deliveries.SetActive(false);
        buyFood.SetActive(false);
        // Closing the menus hands control back to first-person mode: the cursor is locked and
        // hidden and the pc controller is enabled again.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        pc.enabled = true;
    }

    IEnumerator nomoney()
    {
        nomoneytext.SetActive(true);
        yield return new WaitForSeconds(1);
        nomoneytext.SetActive(false);
    }

    IEnumerator sendItem()
    {
        // The box is captured before the first yield, and that part runs inside the StartCoroutine
        // call in buy. A later purchase that overwrites cacheBox during the 60 second wait
        // therefore does not change this delivery.
        GameObject box = cacheBox;
        yield return new WaitForSeconds(60);
        GameObject boxs = Instantiate(box, boughtItems.position, Quaternion.identity);

        // Parenting the box under boughtItems keeps it from being opened, since Box.openBox acts
        // only when the box has no parent.
        boxs.transform.parent = boughtItems.transform;
        textMailbox.SetActive(true);
        yield return new WaitForSeconds(2);
        textMailbox.SetActive(false);
    }

    public void yesNo(GameObject yesNo)
    {
        yesNo.SetActive(true);
    }

    public void no()
    {
        // Closes the panel that holds the clicked button. It needs a selected UI object, so call
        // it only from a button event.
        EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.SetActive(false);
    }

    public void buy(string item)
    {
        // Prices are pepperoni 300, cheese 250, bacon 500, sausage 450, bolives 250, gpeppers 300
        // and dough 35; any other string does nothing. With money 320, buying pepperoni leaves 20
        // and the box arrives 60 seconds later. With money 200, buying cheese closes the panel,
        // shows nomoneytext for one second and leaves money at 200.
        if(item == "pepperoni")
        {
            if(money >= 300)
            {
                money -= 300;
                EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.SetActive(false);
                cacheBox = pepperoniBox;
                StartCoroutine(sendItem());
                source.clip = buySnd;
                source.Play();
            }
            else
            {
                EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.SetActive(false);

                StartCoroutine(nomoney());
            }
        }

        else if (item == "cheese")
        {
            if (money >= 250)
            {
                money -= 250;
                EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.SetActive(false);
                cacheBox = cheeseBox;
                StartCoroutine(sendItem());
                source.clip = buySnd;
                source.Play();
            }
            else
            {
                EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.SetActive(false);

                StartCoroutine(nomoney());
            }
        }

        else if (item == "bacon")
        {
            if (money >= 500)
            {
                money -= 500;
                EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.SetActive(false);
                cacheBox = baconBox;
                StartCoroutine(sendItem());
                source.clip = buySnd;
                source.Play();
            }
            else
            {
                EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.SetActive(false);
                StartCoroutine(nomoney());
            }
        }

        else if (item == "sausage")
        {
            if (money >= 450)
            {
                money -= 450;
                EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.SetActive(false);
                cacheBox = sausageBox;
                StartCoroutine(sendItem());
                source.clip = buySnd;
                source.Play();
            }
            else
            {
                EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.SetActive(false);
                StartCoroutine(nomoney());
            }
        }

        else if (item == "bolives")
        {
            if (money >= 250)
            {
                money -= 250;
                EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.SetActive(false);
                cacheBox = bolivesBox;
                StartCoroutine(sendItem());
                source.clip = buySnd;
                source.Play();
            }
            else
            {
                EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.SetActive(false);
                StartCoroutine(nomoney());
            }
        }

        else if (item == "gpeppers")
        {
            if (money >= 300)
            {
                money -= 300;
                EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.SetActive(false);
                cacheBox = gpeppersBox;
                StartCoroutine(sendItem());
                source.clip = buySnd;
                source.Play();
            }
            else
            {
                EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.SetActive(false);
                StartCoroutine(nomoney());
            }
        }

        else if (item == "dough")
        {
            if (money >= 35)
            {
                money -= 35;
                EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.SetActive(false);
                cacheBox = doughBox;
                StartCoroutine(sendItem());
                source.clip = buySnd;
                source.Play();
            }
            else
            {
                EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.SetActive(false);
                StartCoroutine(nomoney());
            }
        }
    }

    IEnumerator text()
    {
        // Shows the van message for two seconds, then clears fText.
        fText.text = "You can't call Van right now!";
        yield return new WaitForSeconds(2);
        fText.text = string.Empty;
    }
}
