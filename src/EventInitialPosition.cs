/*
 * Sets the object's start position in Awake, either to _Position or, when IsRelative is set, to
 * its current position plus _Position.
 */
using UnityEngine;

public class EventInitialPosition : MonoBehaviour {
    [SerializeField]
    private bool IsRelative;
    
    [SerializeField]
    private Vector2 _Position = Vector2.zero;

    private void Awake() {
        
        if (IsRelative == false) {
            // Assigning a Vector2 sets z to 0 here; the relative branch keeps the existing z.
            transform.position = _Position;
        }
        else {
            var pos = transform.position;
            pos.x += _Position.x;
            pos.y += _Position.y;
            transform.position = pos;
        }
    }
}
