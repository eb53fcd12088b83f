/*
 * Gives signed angles between vectors in the XY plane, using the sign of the cross product's z to
 * choose the side.
 */
using UnityEngine;

public class MathUtil {

    /// <summary>
    /// 两个Vector2向量的夹角。返回值为[-180,+180]之间的度数 
    /// </summary>
    public static float VectorAngle(Vector2 from, Vector2 to)
    {
        float angle;
        angle = Vector2.Angle(from, to);
        var cross = Vector3.Cross(from, to);
        // For example, (1,0) to (0,1) gives cross z 1 and returns 90, while the reverse returns
        // -90.
        if (cross.z > 0)
        {
            return angle;
        }
        else
        {
            return -angle;
        }
    }

    public static float Angle_360(Vector3 from_, Vector3 to_)
    {
        //方向判定
        if (Vector3.Cross(from_, to_).z > 0)
        {
            //顺时针
            return Vector3.Angle(from_, to_);
        }

        // A non-positive z maps 90 to 270.
        return (360f - Vector3.Angle(from_, to_));
    }
}
