/*
 * Spins its object on every physics step about one local axis. rotateSpeed is in degrees per
 * second, and rotateType chooses which way along the axis it turns.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour
{
    public AxisType axisType;
    public float rotateSpeed = 100;
    public RotateType rotateType = RotateType.RIGHT;

    void FixedUpdate()
    {
        // Normal is handled the same as Z.
        if (axisType == AxisType.Normal || axisType == AxisType.Z)
        {
            if (rotateType == RotateType.RIGHT)
            {
                // Scaling by fixedDeltaTime keeps the speed independent of the step length: at 100
                // with a 0.02 s step, the object turns 2 degrees per call. RIGHT uses the negative
                // axis on Z but the positive axis on X and Y.
                transform.Rotate(Vector3.back*Time.fixedDeltaTime*rotateSpeed);
            }
            else
            {
                transform.Rotate(Vector3.forward * Time.fixedDeltaTime * rotateSpeed);
            }
        }
        else if(axisType == AxisType.X)
        {
            if (rotateType == RotateType.RIGHT)
            {
                transform.Rotate(Vector3.right * Time.fixedDeltaTime * rotateSpeed);
            }
            else
            {
                transform.Rotate(Vector3.left * Time.fixedDeltaTime * rotateSpeed);
            }
        }
        else if (axisType == AxisType.Y)
        {
            if (rotateType == RotateType.RIGHT)
            {
                transform.Rotate(Vector3.up * Time.fixedDeltaTime * rotateSpeed);
            }
            else
            {
                transform.Rotate(Vector3.down * Time.fixedDeltaTime * rotateSpeed);
            }
        }
      
    }
}

public enum RotateType
{
    LEFT,
    RIGHT
}
public enum AxisType
{
    Normal,
    X,
    Y,
    Z
}
