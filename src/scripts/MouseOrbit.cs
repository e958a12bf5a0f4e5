/*
 * Orbits the camera around target in LateUpdate. Mouse motion turns yaw and pitch, the scroll
 * wheel zooms between distanceMin and distanceMax, and the camera sits distance units behind
 * target along that rotation. It does nothing until target is set.
 */
using UnityEngine;

public class MouseOrbit : MonoBehaviour {
    public Transform target;
    public float distance = 5.0f;
    public float xSpeed = 120.0f;
    public float ySpeed = 120.0f;
    public float zSpeed = 10f;
    public float yMinLimit = -20f;
    public float yMaxLimit = 80f;
    public float distanceMin = .5f;
    public float distanceMax = 15f;
    private float x = 0.0f;
    private float y = 0.0f;

    void Start() {
        Vector3 angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;

        if(rigidbody)
            rigidbody.freezeRotation = true;
    }

    void LateUpdate() {
        if(target) {
            // Yaw speed scales with distance, so a far camera sweeps faster.
            x += Input.GetAxis("Mouse X") * xSpeed * distance * 0.02f;
            y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;

            y = ClampAngle(y, yMinLimit, yMaxLimit);

            Quaternion rotation = Quaternion.Euler(y, x, 0);
            distance = Mathf.Clamp(distance - Input.GetAxis("Mouse ScrollWheel") * zSpeed, distanceMin, distanceMax);
            Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
            Vector3 position = rotation * negDistance + target.position;

            transform.rotation = rotation;
            transform.position = position;
        }
    }

    /// <summary>
    /// Wraps once, then clamps: -370 becomes -10, which lies inside -20 to 80.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max) {
        if(angle < -360)
            angle += 360;
        if(angle > 360)
            angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }
}
