// Stand-in for the LTFPSPanel plug-in: shows the frames counted over each second.
using UnityEngine;
using UnityEngine.UI;

public class LTFPSPanel : MonoBehaviour
{
    public Text fpsText;
    private int m_nFrames;
    private float m_fStart;

    void Update()
    {
        m_nFrames++;
        float elapsed = Time.realtimeSinceStartup - m_fStart;
        if (elapsed >= 1f)
        {
            if (fpsText)
            {
                fpsText.text = "FPS:" + Mathf.RoundToInt(m_nFrames / elapsed);
            }
            m_nFrames = 0;
            m_fStart = Time.realtimeSinceStartup;
        }
    }
}
