/*
 * Glides the camera toward a point offset from its start by the latest Move input times range;
 * Start first drops it range units below, so it drifts up into place.
 */
using UnityEngine.InputSystem;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ParalaxCamera : MonoBehaviour
{
    public float range;
    public float speed;

    Vector3 startPos;

    Vector2 deltaMovement;
    public PlayerInputActions inputAction;
    private void Awake()
    {
        inputAction = new PlayerInputActions();
        inputAction.UIController.Move.performed += ctx => deltaMovement = ctx.ReadValue<Vector2>();
    }
    private void OnEnable()
    {
        inputAction.Enable();
    }
    private void OnDisable()
    {
        inputAction.Disable();
    }
    void Start()
    {
        startPos = transform.position;
        transform.position = startPos + Vector3.down * range;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 dest = startPos + new Vector3(deltaMovement.x, deltaMovement.y, 0) * range;
        // Lerp by Time.deltaTime * speed covers a share of the remaining gap each frame: speed 2
        // at 60 fps moves about 3% of it.
        transform.position = Vector3.Lerp(transform.position, dest, Time.deltaTime * speed);
    }
}
