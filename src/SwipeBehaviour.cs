using UnityEngine;

/// <summary>
/// Turns pointer presses and drags into OnBegin / OnMoved / OnEnd, and keeps the swipe's speed and
/// its tile direction (CurrTileMovement) for the subclass.
/// </summary>
public class SwipeBehaviour : MonoBehaviour
{
    /// <summary>
    /// Stick readings nearer to the centre than this count as no push.
    /// </summary>
    private const float StickDeadZone = 0.5f;

    /// <summary>
    /// Distance in pixels from the press before a drag gives a tile direction.
    /// </summary>
    public float SwipeThreshold = 20f;

    /// <summary>
    /// Speed in pixels per second a swipe must go faster than to count as a move.
    /// </summary>
    public float SwipeSpeedThreshold = 10f;

    public IntVector2 CurrTileMovement { get; set; }

    /// <summary>
    /// Speed of the last drag step in pixels per second.
    /// </summary>
    public float Speed;

    private Vector2 _startPosition;
    private Vector2 _lastPosition;
    private bool _pressed;

    protected void Awake()
    {
        CurrTileMovement = new IntVector2();
    }

    protected virtual void OnBegin(Vector2 position, float deltaTime)
    {
        _startPosition = position;
        Speed = 0f;
        CurrTileMovement.Set(0, 0);
    }

    protected virtual void OnMoved(Vector2 position, Vector2 deltaPosition, float deltaTime)
    {
        Speed = deltaTime > 0f ? deltaPosition.magnitude / deltaTime : 0f;

        var movement = position - _startPosition;
        if (movement.magnitude > SwipeThreshold)
        {
            CurrTileMovement.Set(0, 0);
            DetermineDirection(movement, CurrTileMovement);
        }
    }

    protected virtual void OnEnd(Vector2 position)
    {
    }

    /// <summary>
    /// Writes the one-tile step along the dominant axis of movement into result. A stick reading
    /// inside the dead zone leaves result as it is.
    /// </summary>
    public static void DetermineDirection(Vector2 movement, IntVector2 result, bool stick = false)
    {
        var threshold = stick ? StickDeadZone : 0f;
        if (Mathf.Abs(movement.x) >= Mathf.Abs(movement.y))
        {
            if (Mathf.Abs(movement.x) > threshold)
            {
                result.Set(movement.x > 0f ? 1 : -1, 0);
            }
        }
        else if (Mathf.Abs(movement.y) > threshold)
        {
            result.Set(0, movement.y > 0f ? 1 : -1);
        }
    }

    /// <summary>
    /// Reads the pointer (touches arrive as the mouse) and raises the swipe callbacks.
    /// </summary>
    protected void MoveUpdate()
    {
        Vector2 position = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            _pressed = true;
            _lastPosition = position;
            OnBegin(position, Time.deltaTime);
        }
        else if (_pressed && Input.GetMouseButton(0))
        {
            if (position != _lastPosition)
            {
                OnMoved(position, position - _lastPosition, Time.deltaTime);
                _lastPosition = position;
            }
        }
        else if (_pressed)
        {
            _pressed = false;
            OnEnd(position);
        }
    }
}
