/*
 * Turns player input into a Left, Right or None direction by which half of the screen a touch is
 * on. The keyboard helpers map D or right arrow and A or left arrow. The two public methods read
 * touches only.
 */
using UnityEngine;

public class InputHandler : MonoBehaviour
{
    /// <summary>
    /// The first touch that began this frame decides the result. Screen.width / 2 is integer
    /// division, so on a 1081-pixel screen x 540 counts as Left.
    /// </summary>
    private static Direction getTouchDirectionStarted()
    {
        foreach (Touch touchInput in Input.touches)
        {
            if (touchInput.phase == TouchPhase.Began)
            {
                if (touchInput.position.x > (Screen.width / 2))
                {
                    return Direction.Right;
                }
                else
                {
                    return Direction.Left;
                }
            }
        }
        return Direction.None;
    }

    /// <summary>
    /// Uses the first touch in the list in any phase, so only that touch counts while several
    /// fingers are down.
    /// </summary>
    private static Direction getTouchDirection()
    {
        foreach (Touch touchInput in Input.touches)
        {
            if (touchInput.position.x > (Screen.width / 2))
            {
                return Direction.Right;
            }
            else
            {
                return Direction.Left;
            }
        }
        return Direction.None;
    }

    //key pressed this frame
    private static Direction getKeyboardDirectionStarted()
    {
        if ((Input.GetKeyDown(KeyCode.D)) || (Input.GetKeyDown(KeyCode.RightArrow)))
        {
            return Direction.Right;
        }
        else if ((Input.GetKeyDown(KeyCode.A)) || (Input.GetKeyDown(KeyCode.LeftArrow)))
        {
            return Direction.Left;
        }
        else
        {
            return Direction.None;
        }
    }

    //key held down
    private static Direction getKeyboardDirection()
    {
        if ((Input.GetKey(KeyCode.D)) || (Input.GetKey(KeyCode.RightArrow)))
        {
            return Direction.Right;
        }
        else if ((Input.GetKey(KeyCode.A)) || (Input.GetKey(KeyCode.LeftArrow)))
        {
            return Direction.Left;
        }
        else
        {
            return Direction.None;
        }
    }

    public static Direction GetInputStarted()
    {
        return getTouchDirectionStarted();
    }

    public static Direction GetInput()
    {
        return getTouchDirection();
    }
}
