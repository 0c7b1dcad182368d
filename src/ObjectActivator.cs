/*
 * When the player enters this trigger, sets objToActivate and all its descendants active or
 * inactive according to the SetActive field.
 */
using UnityEngine;

public class ObjectActivator : MonoBehaviour
{

    [SerializeField]
    GameObject objToActivate;

    [SerializeField]
    bool SetActive;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            SetActiveAllChildren(objToActivate.transform, SetActive);
        }
    }

    void SetActiveAllChildren(Transform parent, bool value)
    {
        parent.gameObject.SetActive(value);
        foreach (Transform child in parent)
        {
            child.gameObject.SetActive(value);
            // The recursion reaches grandchildren and deeper, not just direct children.
            SetActiveAllChildren(child, value);
        }
    }
}
