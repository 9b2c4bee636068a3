/*
 * Handles the first-person player's input each frame: a two-press Escape confirmation that loads
 * scene 0, a hold-Z zoom, a 3-unit look raycast that shows an F prompt and acts on the hit object
 * by its tag, and held keys that show the hands and drop what they carry. Actions on the PC panel,
 * oven door, mailbox and sound go through the GameManager object found in Start. Two coroutines
 * gate repeated input: one gives the mailbox a one-second cooldown, and the other opens a short
 * quit-confirm window.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    public Animator mailboxZeksam;
    /// <summary>
    /// True while the mailbox can be used; mboxreturn clears it for one second, so repeated F
    /// presses cannot retrigger the animation and sound.
    /// </summary>
    bool mbox = true;
    IEnumerator mboxreturn()
    {
        mbox = false;
        yield return new WaitForSeconds(1f);
        mbox = true;
    }
    bool really;
    /// <summary>
    /// Shows the quit prompt and arms really only after 0.2 seconds, so a second Escape within the
    /// following 4 seconds loads scene 0; then the prompt hides and the flag resets.
    /// </summary>
    IEnumerator reallyBro()
    {
        quitText.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        really = true;
        yield return new WaitForSeconds(4);
        really = false;
        quitText.SetActive(false);
    }
    public GameObject quitText;

    /// <summary>
    /// Found by name in Start, so the scene needs an object called GameManager carrying that
    /// component before any Update runs.
    /// </summary>
    GameObject gm;
    public GameObject leftHand;
    public GameObject rightHand;
    public bool isRightClicked;
    public bool isLeftClicked;
    public GameObject pickupLeft;
    public GameObject pickupRight;
    public bool holdingLeft;
    public bool holdingRight;
    public GameObject fText;
    public Rigidbody rb;

    void Start()
    {
        rb = gameObject.GetComponent<Rigidbody>();
        fText = GameObject.Find("FText");
        gm = GameObject.Find("GameManager");
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    // Update is called once per frame
    void Update()
    {
        // The checks run in this order so that one press cannot confirm itself: really is still
        // false in this frame, because reallyBro sets it only after its wait.
        if(Input.GetKeyDown(KeyCode.Escape) && !really)
        {
            StartCoroutine(reallyBro());
        }
        if(Input.GetKeyDown(KeyCode.Escape) && really)
        {
            SceneManager.LoadScene(0);
        }
        // Both the main camera and the camera on its first child switch together, 30 while Z is
        // held and 60 otherwise, so the two views keep the same zoom.
        if(Input.GetKey(KeyCode.Z))
        {
            Camera.main.fieldOfView = 30;
            Camera.main.transform.GetChild(0).GetComponent<Camera>().fieldOfView = 30;
        } else {
            Camera.main.fieldOfView = 60;
            Camera.main.transform.GetChild(0).GetComponent<Camera>().fieldOfView = 60;
        }
        // While the PC panel is closed, a left click locks and hides the cursor again after the
        // panel had freed it.
        if(!gm.GetComponent<GameManager>().PC.activeSelf && Input.GetKey(KeyCode.Mouse0))
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
        // While the cursor is locked, the mouse position is the screen centre, so this ray follows
        // the view direction.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // Only hits within 3 units count; if nothing is hit the prompt text is cleared.
        if(Physics.Raycast(ray, out hit, 3))
        {
            // The NPC prompt appears only while canDrop is set; F then calls dropPaperPun on that
            // NPC.
            if(hit.collider.gameObject.tag == "NPC" && hit.collider.GetComponent<NPCController>().canDrop)
            {
                fText.GetComponent<Text>().text = "Press 'F' to perfom an action!";
                if(Input.GetKeyDown(KeyCode.F))
                {
                    hit.collider.GetComponent<NPCController>().dropPaperPun();
                }
            } else if(hit.collider.gameObject.tag == "pc")
            {
                // The prompt shows only while the panel is closed; F opens it, frees the cursor
                // and turns off FirstPersonController so the mouse moves a pointer rather than the
                // view.
                if(!gm.GetComponent<GameManager>().PC.activeSelf)
                {
                    fText.GetComponent<Text>().text = "Press 'F' to perfom an action!";
                    if(Input.GetKeyDown(KeyCode.F))
                    {
                        gm.GetComponent<GameManager>().PC.SetActive(true);
                        Cursor.lockState = CursorLockMode.None;
                        Cursor.visible = true;
                        fText.GetComponent<Text>().text = string.Empty;
                        GetComponent<FirstPersonController>().enabled = false;
                    }
                }
            } else if(hit.collider.gameObject.tag == "mailbox")
            {
                fText.GetComponent<Text>().text = "Press 'F' to perfom an action!";
                if(Input.GetKeyDown(KeyCode.F) && mbox == true)
                {
                    StartCoroutine(mboxreturn());
                    mailboxZeksam.SetTrigger("use");
                    gm.GetComponent<GameManager>().source.clip = gm.GetComponent<GameManager>().boxshake;
                    gm.GetComponent<GameManager>().source.Play();
                    // The returned array is built before the loop, so unparenting while iterating
                    // is fine; every Transform under boughtItems, at any depth, ends up at the
                    // scene root.
                    Transform[] childs = gm.GetComponent<GameManager>().boughtItems.GetComponentsInChildren<Transform>();
                    foreach(Transform child in childs)
                    {
                        child.parent = null;
                    }
                }
            }  else if(hit.collider.gameObject.tag == "box")
            {
                // A box can be opened only when it has no parent, for example after the mailbox
                // has detached it.
                if(hit.collider.gameObject.transform.parent == null)
                {
                    fText.GetComponent<Text>().text = "Press 'F' to perfom an action!";
                    if(Input.GetKeyDown(KeyCode.F))
                    {
                        hit.collider.gameObject.GetComponent<Box>().openBox();
                    }
                }
                
            }
            else if(hit.collider.gameObject.tag == "pizzaType")
            {
                // The pizzaType collider sits on a child of the Pizza object. When the type is
                // empty, nothing is written, so the prompt from an earlier frame stays.
                if(hit.collider.gameObject.transform.parent.GetComponent<Pizza>().typeOfPizza != string.Empty)
                {
                    fText.GetComponent<Text>().text = "Pizza: " + hit.collider.gameObject.transform.parent.GetComponent<Pizza>().typeOfPizza;
                    
                }
            } else if(hit.collider.gameObject.tag == "ovenDoor")
            {
                fText.GetComponent<Text>().text = "Press 'F' to perfom an action!";
                if(Input.GetKeyDown(KeyCode.F))
                {
                    // Each F press toggles the door: the flag flips, the open and closed models
                    // swap visibility, and the matching clip plays.
                    if(!gm.GetComponent<GameManager>().ovenDoorOpen)
                    {
                        gm.GetComponent<GameManager>().ovenDoorOpen = true;
                        gm.GetComponent<GameManager>().ovenDoorOpened.SetActive(true);
                        gm.GetComponent<GameManager>().ovenDoorClosed.SetActive(false);
                        gm.GetComponent<GameManager>().source.clip = gm.GetComponent<GameManager>().openOven;
                        gm.GetComponent<GameManager>().source.Play();
                    } else if(gm.GetComponent<GameManager>().ovenDoorOpen)
                    {
                        gm.GetComponent<GameManager>().ovenDoorOpen = false;
                        gm.GetComponent<GameManager>().ovenDoorOpened.SetActive(false);
                        gm.GetComponent<GameManager>().ovenDoorClosed.SetActive(true);
                        gm.GetComponent<GameManager>().source.clip = gm.GetComponent<GameManager>().closeOven;
                        gm.GetComponent<GameManager>().source.Play();
                    }
                }
            }
            else
            {
                // Any other tag clears the prompt, as does a miss below.
                fText.GetComponent<Text>().text = string.Empty;
            }
        }
        else
        {
            fText.GetComponent<Text>().text = string.Empty;
        }
        //RIGHT
        if(Input.GetKey(KeyCode.Q))
        {
            
            // Holding Q shows the right hand; pressing the left mouse button at the same time
            // marks it as clicked.
            if (Input.GetKey(KeyCode.Mouse0))
            {
                isRightClicked = true;
            }
            rightHand.SetActive(true);
        }
        else if (Input.GetKeyUp(KeyCode.Q))
        {
            // ToArray copies the child list first, because SetParent(null) removes children from
            // the collection being walked; turning off isKinematic hands each item back to
            // physics.
            foreach (Transform child in pickupRight.transform.Cast<Transform>().ToArray())
            {
                child.transform.SetParent(null);
                child.GetComponent<Rigidbody>().isKinematic = false;
            }
            rightHand.SetActive(false);

            isRightClicked = false;
        }
        //LEFT
        if(Input.GetKey(KeyCode.E))
        {
            
            // The left hand pairs E with the right mouse button, mirroring Q with the left button.
            if (Input.GetKey(KeyCode.Mouse1))
            {
                isLeftClicked = true;
            }
           

            leftHand.SetActive(true);
        }
        else if (Input.GetKeyUp(KeyCode.E))
        {
            foreach (Transform child in pickupLeft.transform.Cast<Transform>().ToArray())
            {
                child.transform.SetParent(null);
                child.GetComponent<Rigidbody>().isKinematic = false;
            }
            isLeftClicked = false;

            leftHand.SetActive(false);
            
        }
        // Releasing the right mouse button drops the left-hand items and clears holdingLeft even
        // while E is still held; the left button does the same for the right hand below.
        if (Input.GetKeyUp(KeyCode.Mouse1))
        {
            foreach (Transform child in pickupLeft.transform.Cast<Transform>().ToArray())
            {
                child.transform.SetParent(null);
                child.GetComponent<Rigidbody>().isKinematic = false;
            }
            isLeftClicked = false;
            holdingLeft = false;
        }
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            foreach (Transform child in pickupRight.transform.Cast<Transform>().ToArray())
            {
                child.transform.SetParent(null);
                child.GetComponent<Rigidbody>().isKinematic = false;
            }
            isRightClicked = false;
            holdingRight = false;
        }
    }
}
