/*
 * Moves a chain of child transforms like a snake. The first child follows the Move input directly,
 * and each later child steps toward the one before it once it is at least maxRangeBetweenBody
 * away. Start builds the chain from the children, and input applies only while active is set.
 * MoveToPath instead sends the head along a CatmullRom path with DOTween at a linear pace.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using NaughtyAttributes;
using DG.Tweening;

public class SnakeMovement : MonoBehaviour
{
    public bool active;
    public float speed;
    public float maxRangeBetweenBody;
    public Transform[] bodies;
    int bodiesLength;
    Vector3[] refVel;
    float smoothTime;
    [Header("Debug")]
    public Path pathTest;
    public PlayerInputActions inputAction;
    public Vector2 axis;

    private void Awake()
    {
        // Uses its own input action instance, enabled and disabled along with the component.
        inputAction = new PlayerInputActions();
        inputAction.KimoController.Move.performed += ctx =>
        {
            axis = ctx.ReadValue<Vector2>();
        };
    }

    private void OnEnable()
    {
        inputAction.Enable();
    }

    private void OnDisable()
    {
        inputAction.Disable();
    }

    [ContextMenu("Detect Joystick")]
    void DetectJoystick()
    {
        if (Gamepad.current == null)
        {
            print("joystick not detected");
        }
        else
        {
            print("joystick detected");
        }
    }

    void Start()
    {
        AssignSnakeBody();
    }

    void Update()
    {
        if(active)
        {
            Input();
            Move();
        }
    }

    void AssignSnakeBody()
    {
        // Replaces any bodies set in the inspector with the current children, in hierarchy order.
        bodiesLength = transform.childCount;
        bodies = new Transform[bodiesLength];
        for(int i = 0; i < bodiesLength; i++)
        {
            bodies[i] = transform.GetChild(i);
        }
        refVel = new Vector3[bodiesLength];

        smoothTime = 1/speed;
    }

    void Input()
    {
        // The head moves at a fixed 15 units per second at full axis, regardless of speed.
        bodies[0].Translate(axis*15*Time.deltaTime);
    }

    void Move()
    {
        for(int i = 1; i < bodiesLength; i++)
        {
            if(Vector3.Distance(bodies[i].position, bodies[i-1].position) >= maxRangeBetweenBody)
            {
                Vector3 dir = bodies[i - 1].position - bodies[i].position;
                // The step is proportional to the gap, so followers close in fast when far and
                // slowly when near. Example: speed 2 with a 1 unit gap moves about 0.03 units in
                // one frame at 60 fps.
                bodies[i].Translate(dir*speed*Time.smoothDeltaTime);
            }
        }
    }

    public void MoveToPath(Vector3[] path, float duration)
    {
        bodies[0].DOPath(path, duration, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.Linear);
    }

    [ContextMenu("Test Path")]
    void TestPath()
    {
        MoveToPath(pathTest.GetPathPoints(), 2);
    }
}
