/*
 * Turns touch swipes, mouse drags, arrow keys, Space and listener events into commands for the
 * TomRunnerController on the same GameObject. Every source except Space goes through ControlInput,
 * which routes each InputType to a runner call, while Space calls UseSkill directly. Start must
 * run first, because it sets the swipe threshold in pixels and registers with ListenerManager. The
 * touch and mouse paths share touchStartPos: the swipe test measures from the position stored when
 * the mouse button went down.
 */
using RennoTro;
using UnityEngine;

public class TomInGameInputManager : MonoBehaviour, IListener
{
    public enum InputType
    {
        Left,
        Right,
        Up,
        Down,
        UseSkill,
        Move,
    };

    private TomRunnerController runner;

    /// <summary>
    /// Minimum swipe length in inches; Start converts it into minSwipeDistancePixels using the
    /// screen DPI.
    /// </summary>
    public float minSwipeInch = 0.5f;
    private float minSwipeDistancePixels;

    private Plane m_characterPlatformPlane = new Plane();
    private bool m_touching;
    private bool m_dragging;
    private Vector2 touchStartPos;
    private Vector2 prevTouchPos;

    private bool swiped;

    /// <summary>
    /// Events handled here pass isFromListenerEvent as true, so they are not broadcast back as
    /// InGameInputEvent and the tutorial block does not apply to them. The method returns true for
    /// any event name, whether it matched or not.
    /// </summary>
    bool IListener.HandleEvent(string eventName, object data)
    {
        if (eventName == "RunnerRight")
        {
            ControlInput(InputType.Right, true);
        }
        else if (eventName == "RunnerLeft")
        {
            ControlInput(InputType.Left, true);
        }
        else if (eventName == "RunnerUp")
        {
            ControlInput(InputType.Up, true);
        }
        else if (eventName == "RunnerDown")
        {
            ControlInput(InputType.Down, true);
        }
        return true;
    }

    void Start()
    {
        float dpi = 200;

        // Screen.dpi reports 0 when the DPI is unknown, so 200 is used instead. At 200 DPI the
        // default 0.5 inch gives a 100 pixel threshold.
        if (Screen.dpi != 0f)
        {
            dpi = Screen.dpi;
        }

        minSwipeDistancePixels = minSwipeInch * dpi;

        runner = GetComponent<TomRunnerController>();


        ListenerManager.instance.AddListener(this);
    }

    void OnDestroy()
    {
        // The manager may already be destroyed during teardown, so detaching is skipped when it is
        // gone.
        if (ListenerManager.instance != null)
        {
            ListenerManager.instance.DetachListener(this);
        }
    }

    void Update()
    {
        if (InGameManager.Instance.isPlaying == false)
            return;

        // Only the first touch is tracked; other fingers are ignored.
        if (Input.touchCount > 0)
        {
            var touch = Input.touches[0];

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    m_touching = true;
                    swiped = false;
                    break;

                case TouchPhase.Ended:
                    if (m_touching)
                    {
                        TestForSwipeGesture(touch);
                    }

                    // The runner stops at the end of every touch, whether or not a swipe was
                    // recognised.
                    runner.StopMove();
                    break;

                case TouchPhase.Moved:
                    // m_touching is cleared after a gesture, so each touch can produce at most one
                    // swipe. Later Moved and Ended events in the same touch do nothing.
                    if (m_touching)
                    {
                        var gestureMade = TestForSwipeGesture(touch);
                        if (gestureMade)
                        {
                            //Let's ignore the rest of the movingor ending event once we made a gesture
                            m_touching = false;
                        }
                    }
                    break;

                case TouchPhase.Canceled:
                    m_touching = false;
                    break;
            }
        }

        // Evaluated before the pause check. The drag branch needs exactly one touch, so with no
        // touches a held mouse button falls to the else branch and stops dragging.
        bool isOneTouch = (Input.touchCount == 1);

        if (Timer.IsPause()) return;

        if (Input.GetMouseButtonDown(0))
        {
            m_dragging = true;
            touchStartPos = prevTouchPos = Input.mousePosition;
            swiped = false;
        }
        else if (Input.GetMouseButton(0) && isOneTouch)
        {
            if (m_dragging)
            {
                // Both positions are projected onto the play plane and expressed in camera space.
                // This makes the difference a world-scale offset along the camera's axes, not a
                // pixel delta.
                var platformCurDiff = GetPlatformPosFromScreenPos(Input.mousePosition) - GetPlatformPosFromScreenPos(prevTouchPos);

                float dragSensitivity = 2.0f;             // 터치가 카메라가 100% 따라감...
                // The horizontal part is boosted to keep pace with the following camera. For
                // example, a following factor of 0.5 gives 1 + 0.5 * 2 = 2, so x is doubled.
                platformCurDiff.x *= (1.0f + TomInGameCamera.m_battleCameraFollowingFactor * dragSensitivity);

                ControlInput(InputType.Move, false, platformCurDiff);

                // Storing the current position makes each frame send only the movement since the
                // previous frame.
                prevTouchPos = Input.mousePosition;
            }
        }
        else
        {
            // StopMove is sent once, on the frame dragging ends, and not on every idle frame.
            if (m_dragging == true)
            {
                runner.StopMove();
            }
            m_dragging = false;
        }

        // The else-if chain handles at most one key per frame, in the order Left, Right, Up, Down,
        // Space.
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            ControlInput(InputType.Left);
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            ControlInput(InputType.Right);
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            ControlInput(InputType.Up);
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            ControlInput(InputType.Down);
        }
        else if (Input.GetKeyDown(KeyCode.Space))
        {
            UseSkill();
        }
    }

    private Vector3 GetPlatformPosFromScreenPos(Vector3 screenPos)
    {
        var mainCamera = TomInGameCamera.Instance.m_camera;

        var mainCameraRay = mainCamera.ScreenPointToRay(screenPos);
        var gameManager = InGameManager.Instance as TomInGameManager;

        // The plane passes through the in-game centre and faces the camera's forward direction, so
        // it lies parallel to the screen.
        m_characterPlatformPlane.SetNormalAndPosition(mainCamera.transform.forward, gameManager.GetInGameCenter());


        float enter = 0.0f;
        // The bool result of Raycast is ignored, so GetPoint uses whatever distance Raycast wrote
        // into enter.
        m_characterPlatformPlane.Raycast(mainCameraRay, out enter);

        Vector3 touchPoint3 = mainCameraRay.GetPoint(enter);


        // The result is in the camera's local space, so x is screen-right and y is screen-up at
        // the plane's depth.
        return mainCamera.transform.InverseTransformPoint(touchPoint3);
    }

    private void ControlInput(InputType input, bool isFromListenerEvent = false, Vector3 vec = default(Vector3))
    {
        if (!isFromListenerEvent)
        {
            // The broadcast happens before the tutorial check, so listeners hear about the input
            // even when the tutorial then blocks it.
            ListenerManager.instance.SendDirectEvent("InGameInputEvent", input.ToString());

            //튜토리얼..
            if (TutorialMgr.instance.GetCurTutorialInfo() != null &&
                TutorialMgr.instance.GetCurTutorialInfo().IsInGameInputBlocked)
            {
                return;
            }
        }

        // The pause check applies to every source, listener events included.
        if (Timer.IsPause()) return;
        switch (input)
        {
            case InputType.Left:
                // 카메라 무빙상에서
                runner.HorMove(true);
                break;
            case InputType.Right:
                // 카메라 무빙상에서
                runner.HorMove(false);
                break;
            case InputType.Up:
                runner.Up();
                break;
            case InputType.Down:
                runner.Down();
                break;
            case InputType.UseSkill:
                UseSkill();
                break;

            case InputType.Move:
                runner.MoveOffset(vec);
                break;
        }
    }

    void UseSkill()
    {
        // The SkillManager is looked up on every call; without one, the skill key does nothing.
        var skillManager = runner.GetComponent<SkillManager>();
        if (skillManager)
        {
            skillManager.Use();
        }
    }

    bool TestForSwipeGesture(Touch touch)
    {
        var touchPos = touch.position;
        Vector2 lengthVector = touchPos - touchStartPos;
        float swipeDistance = Vector2.Distance(touchPos, touchStartPos);


        if (swipeDistance > minSwipeDistancePixels)
        {
            // Atan2 is given (x, y), so the angle is measured clockwise from up: up is 0, right is
            // 90, down is 180 and left is -90.
            float swipeAngle = Mathf.Atan2(lengthVector.x, lengthVector.y) * Mathf.Rad2Deg;

            // Shifting by -45 and wrapping into 0..360 makes four 90-degree sectors centred on the
            // axes. Up: 0 - 45 + 360 = 315, which maps to Up. Right: 90 - 45 = 45, which maps to
            // Right. Left: -90 - 45 + 360 = 225, which maps to Left.
            swipeAngle -= 45;
            swipeAngle += 360;
            swipeAngle %= 360;

            if (swipeAngle < 90)
            {
                ControlInput(InputType.Right);
            }
            else if (swipeAngle < 180)
            {
                ControlInput(InputType.Down);
            }
            else if (swipeAngle < 270)
            {
                ControlInput(InputType.Left);
            }
            else
            {
                ControlInput(InputType.Up);
            }

            swiped = true;
            return true;
        }

        return false;
    }
}
