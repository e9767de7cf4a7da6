using UnityEngine;

public class LocalPositionStabiliser : MonoBehaviour {
    Vector3 deltaPosition;
    Quaternion stableRotation;

    // Use this for initialization
    void Awake () {
        // The world offset from the parent is kept, ignoring the parent's rotation and scale. A
        // parent is required at Awake.
        deltaPosition = transform.position - transform.parent.position;
        stableRotation = transform.rotation;
    }
	
	// Update is called once per frame
	void Update () {
        transform.position = transform.parent.position + deltaPosition;
        transform.rotation = stableRotation;
    }
}
