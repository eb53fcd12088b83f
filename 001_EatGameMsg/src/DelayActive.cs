using UnityEngine;

/// <summary>
/// After the delay, sets the object to m_bActive and then removes this component, so it fires only
/// once.
/// </summary>
public class DelayActive : MonoBehaviour
{
    private float m_fStartTime;
    public bool m_bActive = true;
    public float m_fDelayTime = 1f;

    private void Update()
    {
        // Without StartCalc the start time is 0, so the delay counts from game start.
        if (Time.time - this.m_fStartTime > this.m_fDelayTime)
        {
            base.gameObject.SetActive(this.m_bActive);
            UnityEngine.Object.Destroy(this);
        }
    }

    public void StartCalc()
    {
        this.m_fStartTime = Time.time;
        // An inactive object gets no Update, so the check is invoked until it fires.
        if (!base.gameObject.activeInHierarchy)
        {
            base.InvokeRepeating("Update", this.m_fDelayTime, 0.1f);
        }
    }
}
