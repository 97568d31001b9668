// Stand-in for the Oculus Rift's Unity integration (OVR): no headset is attached, so the head turns only when
// the host turns it, and the player rig walks by keyboard and turns by mouse.
using UnityEngine;

public static class OVRDevice
{
    /// <summary>Without a headset there are no lens offsets.</summary>
    public static bool GetPhysicalLensOffsets(ref float lensOffsetLeft, ref float lensOffsetRight)
    {
        lensOffsetLeft = 0;
        lensOffsetRight = 0;
        return false;
    }
}

public class OVRGUI
{
    int _stereoSpreadX;

    public void SetStereoSpreadX(int spreadX) { _stereoSpreadX = spreadX; }

    /// <summary>The text once in each eye's half of the screen, in the given colour.</summary>
    public void StereoBox(int X, int Y, int wX, int wY, ref string text, Color color)
    {
        foreach (int x in new[] { X, X + Screen.width / 2 + _stereoSpreadX })
        {
            Engine.drawn.Add("StereoBox " + new Rect(x, Y, wX, wY) + " " + text + " " + color);
        }
    }
}

public class OVRCrosshair : MonoBehaviour
{
}

/// <summary>Holds the yaw it is given and turns its object, and with it the cameras below it.</summary>
public class OVRCameraController : MonoBehaviour
{
    float _yRotation;
    public bool trackerRotatesY = true;

    void Awake() { _yRotation = transform.rotation.eulerAngles.y; }
    public void GetYRotation(ref float yRotation) { yRotation = _yRotation; }

    public void SetYRotation(float yRotation)
    {
        _yRotation = yRotation;
        transform.rotation = Quaternion.Euler(0, yRotation, 0);
    }

    public void SetTrackerRotatesY(bool rotatesY) { trackerRotatesY = rotatesY; }
}

/// <summary>
/// Walks with W/S/A/D or the arrows along its ForwardDirection child, Acceleration units a frame; with
/// MouseRotationOn the mouse turns its heading. Each frame it gives its camera controller that heading.
/// </summary>
public class OVRPlayerController : MonoBehaviour
{
    public static bool MouseRotationOn = true;
    public float Acceleration = 0.1f;
    public float RotationAmount = 1.5f;
    float _yRotation;

    void Awake() { _yRotation = transform.rotation.eulerAngles.y; }

    void Update()
    {
        Transform forwardDirection = transform.Find("ForwardDirection");
        if (MouseRotationOn)
        {
            _yRotation += Input.GetAxis("Mouse X") * RotationAmount;
            forwardDirection.rotation = Quaternion.Euler(0, _yRotation, 0);
        }
        var step = new Vector3(Key(KeyCode.D, KeyCode.RightArrow) - Key(KeyCode.A, KeyCode.LeftArrow), 0, Key(KeyCode.W, KeyCode.UpArrow) - Key(KeyCode.S, KeyCode.DownArrow));
        transform.position = transform.position + forwardDirection.rotation * step * Acceleration;
        ((OVRCameraController)GetComponentInChildren(typeof(OVRCameraController))).SetYRotation(_yRotation);
    }

    static float Key(KeyCode key, KeyCode other) { return Input.GetKey(key) || Input.GetKey(other) ? 1 : 0; }
}
