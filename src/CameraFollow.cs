/*
 * Eases the camera each frame toward the player plus offset; a larger lerpRate closes the gap
 * faster.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    [SerializeField]
    private Transform player;
    [SerializeField]
    private Vector3 offset;
    [SerializeField]
    private float lerpRate;

    private void Update()
    {
        transform.position = Vector3.Lerp(transform.position, player.position + offset, Time.deltaTime * lerpRate);
    }
}
