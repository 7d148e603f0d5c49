using UnityEngine;

/// <summary>
/// The input of one frame, filled by SInput.
/// </summary>
public class InputReceiver
{
    public Vector2 MoveAxis;
    public bool Attack;
    public bool Block;
}
