/*
 * Tracks whether a four-chair table has any seat free, and recomputes isTableFree each frame from
 * the chair flags.
 */
using UnityEngine;

public class Table : MonoBehaviour
{
    public Transform chair1;
    public Transform chair2;
    public Transform chair3;
    public Transform chair4;
    public bool isChair1Free = true;
    public bool isChair2Free = true;
    public bool isChair3Free = true;
    public bool isChair4Free = true;
    public bool isTableFree = true;
    

    // Update is called once per frame
    void Update()
    {
        // For example, with three chairs taken the table stays free; only when all four are taken
        // does it become not free.
        if(!isChair1Free && !isChair2Free && !isChair3Free && !isChair4Free)
        {
            isTableFree = false;
        } else {
            isTableFree = true;
        }
    }
}
