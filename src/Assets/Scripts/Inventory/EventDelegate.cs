using UnityEngine;

/// <summary>
/// Marks an inventory object as one that has a click action
/// </summary>
public class EventDelegate : MonoBehaviour
{
}
