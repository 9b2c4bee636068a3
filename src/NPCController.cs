/*
 * Moves a spawned guest through the restaurant by steering toward currentPoint and reacting to the
 * triggers it enters. The guest walks to point, takes the first free table, sits on that table's
 * first free chair, drops a paper showing its randomly chosen order and waits for a cooked pizza
 * whose type string equals the order. Once served, it walks to doorPoint, picks the left or right
 * exit, frees its chair and is destroyed at the exit. canDo marks the phase before the guest is
 * seated and leaving marks the departure, while the istable and ischair flags remember the seat so
 * it can be released later.
 */
using UnityEngine;
using UnityEngine.UI;

public class NPCController : MonoBehaviour {

    public Animator am;

    public bool move = true;

    public Transform point, table1, table2, table3, doorPoint;
    public Transform leftPoint, rightPoint;
    public Transform tablepos1, tablepos2, tablepos3;

    /// <summary>
    /// Set when a table is chosen at point. When the guest leaves, the chair on the flagged table
    /// is freed.
    /// </summary>
    bool istable1;
    bool istable2;
    bool istable3;

    /// <summary>
    /// True until the guest is seated. It gates both table choice and sitting, so each happens for
    /// one seat only.
    /// </summary>
    bool canDo = true;

    bool ischair1;
    bool ischair2;
    bool ischair3;
    bool ischair4;


    [HideInInspector]
    public Transform currentPoint;

    public bool leaving;

    public Rigidbody rb;

    public void dropPaperPun()
    {
        dropPaper();
    }

    public bool canDrop;
    public GameObject paper;
    public string pizza = string.Empty;

    /// <summary>
    /// Writes the order onto the Text under the paper's first grandchild. canDrop is set on sitting
    /// and cleared here, so each seating drops one paper.
    /// </summary>
    public void dropPaper()
    {
        if(canDrop)
        {
            GameObject p = Instantiate(paper, transform.GetChild(0).position, Quaternion.identity);
            p.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = pizza;
            canDrop = false;
        }
    }

    void Start()
    {
        // Objects are found by exact name. If any is missing, Find returns null and reading
        // transform throws.
        doorPoint = GameObject.Find("doorPoint").transform;
        leftPoint = GameObject.Find("leftPoint").transform;
        rightPoint = GameObject.Find("rightPoint").transform;

        point = GameObject.Find("point").transform;
        table1 = GameObject.Find("Table1").transform;
        table2 = GameObject.Find("Table2").transform;
        table3 = GameObject.Find("Table3").transform;

        tablepos1 = GameObject.Find("tablepos1").transform;
        tablepos2 = GameObject.Find("tablepos2").transform;
        tablepos3 = GameObject.Find("tablepos3").transform;

        // These strings must match Pizza.typeOfPizza exactly, because serving compares them with
        // ==.
        string[] types = new string[]{"PEPPERONI", "ECHEESE", "SAUSAGE", "BACON", "BLACK OLIVES", "GREEN PEPPERS"};

        // The int Random.Range excludes its max, giving an index from 0 to 5.
        int i = Random.Range(0, types.Length);
        pizza = types[i];

        currentPoint = point;
    }

    void Update () {
        if (move)
        {
            // Velocity is reset every frame to 2 units per second along the facing direction.
            // Seated guests skip this and are kinematic.
            rb.velocity = transform.forward * 2;
        }

        Vector3 pos = currentPoint.position;
        // Keeping the target at the guest's own height makes LookAt turn only around the vertical
        // axis.
        pos.y = transform.position.y;
        transform.LookAt(pos);

        if(leaving)
        {
            am.SetBool("sitting", false);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if(leaving)
        {
            if(other.name == "doorPoint")
            {
                // Random.Range(1, 3) yields 1 or 2: 1 sends the guest to leftPoint and 2 sends it
                // to rightPoint.
                int io = Random.Range(1, 3);
                if (io <= 1)
                {
                    currentPoint = leftPoint;
                }
                else if (io >= 2)
                {
                    currentPoint = rightPoint;
                }
                if (istable1)
                {
                    if (ischair1) table1.GetComponent<Table>().isChair1Free = true;
                    else if (ischair2) table1.GetComponent<Table>().isChair2Free = true;
                    else if (ischair3) table1.GetComponent<Table>().isChair3Free = true;
                    else if (ischair4) table1.GetComponent<Table>().isChair4Free = true;
                }
                else if (istable2)
                {
                    if (ischair1) table2.GetComponent<Table>().isChair1Free = true;
                    else if (ischair2) table2.GetComponent<Table>().isChair2Free = true;
                    else if (ischair3) table2.GetComponent<Table>().isChair3Free = true;
                    else if (ischair4) table2.GetComponent<Table>().isChair4Free = true;
                }
                else if (istable3)
                {
                    if (ischair1) table3.GetComponent<Table>().isChair1Free = true;
                    else if (ischair2) table3.GetComponent<Table>().isChair2Free = true;
                    else if (ischair3) table3.GetComponent<Table>().isChair3Free = true;
                    else if (ischair4) table3.GetComponent<Table>().isChair4Free = true;
                }
            }

            if(other.name == "leftPoint")
            {
                Destroy(gameObject);
            }

            if(other.name == "rightPoint")
            {
                Destroy(gameObject);
            }
        }

        // Table 1 is preferred over tables 2 and 3. If none is free, currentPoint stays on point.
        if(canDo)
        {
            if (other.name == "point")
            {
                if (table1.GetComponent<Table>().isTableFree)
                {
                    currentPoint = table1;
                    istable1 = true;
                }

                else if (table2.GetComponent<Table>().isTableFree)
                {
                    currentPoint = table2;
                    istable2 = true;
                }

                else if (table3.GetComponent<Table>().isTableFree)
                {
                    currentPoint = table3;
                    istable3 = true;
                }
            }
        }


        // The guest faces tablepos, then takes chairs 1 to 4 in order, is placed one unit above
        // the chair and is made kinematic. If all four chairs are taken, sitting and canDrop are
        // still set but canDo stays true, so the next table trigger tries again.
        if (other.tag == "Table" && canDo)
        {
            am.SetBool("sitting", true);
            canDrop = true;

            if(other.gameObject.name == "Table1")
            {
                currentPoint = tablepos1;
            }

            if (other.gameObject.name == "Table2")
            {
                currentPoint = tablepos2;
            }

            if (other.gameObject.name == "Table3")
            {
                currentPoint = tablepos3;
            }


            if (other.GetComponent<Table>().isChair1Free)
            {
                Vector3 pos = other.GetComponent<Table>().chair1.transform.position;
                pos.y++;
                transform.position = pos;
                move = false;
                rb.isKinematic = true;
                other.GetComponent<Table>().isChair1Free = false;
                canDo = false;
                ischair1 = true;
            }

            else if (other.GetComponent<Table>().isChair2Free)
            {
                Vector3 pos = other.GetComponent<Table>().chair2.transform.position;
                pos.y++;
                transform.position = pos;
                move = false;
                rb.isKinematic = true;
                other.GetComponent<Table>().isChair2Free = false;
                canDo = false;
                ischair2 = true;
            }

            else if (other.GetComponent<Table>().isChair3Free)
            {
                Vector3 pos = other.GetComponent<Table>().chair3.transform.position;
                pos.y++;
                transform.position = pos;
                move = false;
                rb.isKinematic = true;
                other.GetComponent<Table>().isChair3Free = false;
                canDo = false;
                ischair3 = true;
            }

            else if (other.GetComponent<Table>().isChair4Free)
            {
                Vector3 pos = other.GetComponent<Table>().chair4.transform.position;
                pos.y++;
                transform.position = pos;
                move = false;
                rb.isKinematic = true;
                other.GetComponent<Table>().isChair4Free = false;
                canDo = false;
                ischair4 = true;
            }
        }

        // A seated guest takes a cooked pizza of its order, gets up and walks to the door.
        Pizza served = other.GetComponent<Pizza>();
        if(!canDo && !leaving && served != null && served.cooked && served.typeOfPizza == pizza)
        {
            Destroy(other.gameObject);
            leaving = true;
            move = true;
            rb.isKinematic = false;
            // Heading to doorPoint lets the leaving branch above pick an exit and free the chair
            // when that trigger is reached.
            currentPoint = doorPoint;
        }
    }
}
