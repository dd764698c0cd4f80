using UnityEngine;

public class CameraController : MonoBehaviour
{
    public static CameraController instance;
    public float cameraSpeed;                           // How fast the camera moves.
    [HideInInspector] public bool track;

    private Transform player;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Store a reference to the player's transform.
        player = PlayerController.instance.transform;
    }
    void Update()
    {
        // Set the new position of the camera by lerping between the current position and player's position.
        if (track)
        {
            // The lerp factor scales with frame time, so the camera closes a fraction of the gap
            // each frame rather than moving at a fixed speed; a factor of 1 or more snaps straight
            // to the player.
            Vector2 cameraTargetPos = Vector2.Lerp(transform.position, player.position, cameraSpeed * Time.deltaTime);
            // The camera keeps its own z so it stays in front of the 2D scene instead of taking
            // the player's depth.
            transform.position = new Vector3(cameraTargetPos.x, cameraTargetPos.y, transform.position.z);
        }
    }
}
