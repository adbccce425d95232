/*
 * Component that hooks Unity's OnMouseEnter callback for the collider on this object.
 */
using UnityEngine;

public class TouchCollider : MonoBehaviour {

    void OnMouseEnter() {
    }
}
