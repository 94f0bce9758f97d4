/*
 * A 2D trigger volume that invokes an event wired up in the inspector whenever something enters
 * it. It can deactivate itself after the first entry, and it draws its box as a translucent red
 * cube in the editor.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(BoxCollider2D))]

public class TriggerBox : MonoBehaviour
{
    [Serializable]
    public class myEvent : UnityEvent { };

    [SerializeField]
    public myEvent enterTrigger;

    [TextArea(10, 10)]
    public string notes = "For your own sake, put down some details here about what this trigger does.";
    public bool triggerOnlyOnce = true;

    BoxCollider2D coll;

    /// <summary>
    /// The parameterless form reacts to every collider that enters, with no filtering by layer or
    /// tag.
    /// </summary>
    void OnTriggerEnter2D()
    {
        enterTrigger.Invoke();

        if (triggerOnlyOnce)
        {
            // Deactivating the whole object stops any further entries and its gizmo.
            gameObject.SetActive(false);
        }
    }

    void OnDrawGizmos()
    {
        if (coll == null)
        {
            coll = GetComponent<BoxCollider2D>();
        }
        Color tileColour = Color.red;
        tileColour.a = 0.25f;
        Gizmos.color = tileColour;
        // The cube is drawn at the transform position using the collider size only, so the
        // collider offset and object scale are not shown.
        Gizmos.DrawCube(transform.position, coll.size);
    }
}
