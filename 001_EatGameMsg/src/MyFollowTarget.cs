using UnityEngine;

/// <summary>
/// 相机跟随: the camera keeps the target in the middle and zooms with the target's size.
/// </summary>
public class MyFollowTarget : MonoBehaviour
{
    public Transform target;
    public float m_fBaseSize = 5f;

    void LateUpdate()
    {
        if (target)
        {
            transform.position = new Vector3(target.position.x, target.position.y, transform.position.z);
        }
    }

    public void SetTargetSize(float fScale)
    {
        GetComponent<Camera>().orthographicSize = m_fBaseSize * fScale;
    }
}
