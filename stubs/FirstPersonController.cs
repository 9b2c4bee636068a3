// Stands in for Unity's first-person movement controller: nothing but what it inherits. The start's goto
// does the walking, and only while this is enabled.
using UnityEngine;

public class FirstPersonController : MonoBehaviour { }
