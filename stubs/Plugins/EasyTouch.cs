// Stand-in for the EasyTouch plug-in: the joystick reads the axes that the device stand-in's `axis X Y` sets.
using UnityEngine;

public static class ETCInput
{
    public static float GetAxis(string axisName)
    {
        return Input.GetAxis(axisName);
    }
}

public class ETCJoystick : MonoBehaviour
{
    public RectTransform userArea;

    // Shown while the stick is held away from the centre.
    public bool visible
    {
        get { return Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0; }
    }
}
