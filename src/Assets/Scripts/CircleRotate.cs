/*
 * Spins the object about its local Y axis while GameManager.G_Circle is true, at rotationSpeed
 * degrees per second scaled by frame time.
 */
using UnityEngine;

public class CircleRotate : MonoBehaviour
{
    [SerializeField] private float rotationSpeed = 200f;
    void Update()
    {
        if(GameManager.Instance.G_Circle){
            float yRotation = rotationSpeed * Time.deltaTime;
            transform.Rotate(0, yRotation, 0, Space.Self);
        }
    }
}
