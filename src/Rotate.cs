/*
 * Spins the object about its local z axis at speed degrees per second.
 */
using UnityEngine;

public class Rotate : MonoBehaviour {
    [SerializeField]
    private float speed;
    private float rotationZ;

    [SerializeField]
    private bool clockwise = true;

    private void Start() {
        rotationZ = transform.localEulerAngles.z;
    }

    private void Update() {
        // Positive z turns counterclockwise, so clockwise negates the step; the angle accumulates
        // in a field instead of being read back.
        rotationZ += (Time.deltaTime * (speed * (clockwise ? -1 : 1)));
        transform.localRotation = Quaternion.Euler(
            transform.localEulerAngles.x, 
            transform.localEulerAngles.y, 
            rotationZ
            );
    }
}
