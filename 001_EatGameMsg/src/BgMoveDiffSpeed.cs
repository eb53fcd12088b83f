/*
 * Moves background layers by a fraction of the camera's movement, for a parallax effect. Each
 * frame, target i moves by m_pprecent[i] times the camera's change in position since the last
 * move.
 */
using UnityEngine;

public class BgMoveDiffSpeed : MonoBehaviour
{
    public GameObject m_pCamera;
    public GameObject[] m_targetList = new GameObject[3];
    /// <summary>
    /// Indexed in step with m_targetList, so it needs at least as many entries as that list.
    /// </summary>
    public float[] m_pprecent = new float[3];
    private Vector3 m_vLastPos = new Vector3(0f, 0f, 0f);

    public void LateUpdate()
    {
        this.UpdateTargetPos(this.m_pCamera.transform.position - this.m_vLastPos);
    }

    public void Start()
    {
        if (!this.m_pCamera)
        {
            this.m_pCamera = GameObject.Find("/Main Camera");
        }
        this.UpdateTargetPos(this.m_pCamera.transform.position - this.m_vLastPos);
    }

    private void UpdateTargetPos(Vector3 delta)
    {
        if (delta == Vector3.zero)
        {
            return;
        }
        for (int i = 0; i < this.m_targetList.Length; i++)
        {
            if (!this.m_targetList[i])
            {
                continue;
            }
            this.m_targetList[i].transform.position += this.m_pprecent[i] * delta;
        }
        // The reference position is updated only after a nonzero move; when the camera is still,
        // the early return keeps the old value.
        this.m_vLastPos = this.m_pCamera.transform.position;
    }
}
