/*
 * Plays the end-of-battle result screen and hides the battle UI. RefreshData shows the local
 * role's model art sliding in from x = 600, shrinks the level icon from four times its size, hides
 * the reward and reads the role's experience as the score. Each frame RollNumber counts the
 * displayed score up toward that value. After three seconds it shows the final score and enables a
 * click that opens the settlement panel with UIRank and destroys this screen.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PureMVC.Patterns;
using UnityEngine.EventSystems;

public class UIGameover : MonoBehaviour
{
    private GameObject m_pSettlePanel;

    /// <summary>
    /// Target score copied from the local role's experience; m_nShownScore is the value counted up
    /// toward it.
    /// </summary>
    private int m_nScore;
    private Text m_pShowScoreText;
    private int m_nShownScore;

    private GameObject m_pReward01;
    private Text m_pShowGoldText;

    private bool m_bSetClick = false;

    /// <summary>
    /// Seconds since the roll started; once past 3, the final score is forced and the click is
    /// enabled.
    /// </summary>
    private float m_fRollTime;
    
    void Start ()
	{
        RefreshData();
        MySingleton<UIBattle>.instance.gameObject.SetActive(false);
	}
    
    void Update ()
	{
        RollNumber();
	}

    private void RefreshData()
    {
        //角色立绘
        string strModel = (string)MySingleton<UIBattle>.instance.m_MyRole.m_pRoleCfg["model"];

        GameObject player = transform.FindChild("player").gameObject;
        // The role config's "model" value must name a child under "player", otherwise Find returns
        // null and this line throws.
        GameObject characterImage = player.transform.FindChild(strModel).gameObject;
        characterImage.SetActive(true);

        Vector2 startpos = new Vector2(600, 0);
        Vector2 endpos = new Vector2(0, 0);
        DoTweenAnchorPos(characterImage, startpos, endpos, 0.8f);

        //经验
        m_nScore = MySingleton<UIBattle>.instance.m_MyRole.m_nExp;

        m_pShowScoreText = transform.FindChild("Score/Text").GetComponent<Text>();
        m_pShowScoreText.text = string.Empty;

        Image levelImage = transform.FindChild("levelicon/Image").GetComponent<Image>();
        levelImage.gameObject.SetActive(true);

        Vector3 startScale = new Vector3(4f, 4f, 4f);
        Vector3 endScale = new Vector3(1f, 1f, 1f);
        DOTweenScale(levelImage.gameObject, startScale, endScale, 0.4f);

        m_pReward01 = transform.FindChild("reward01").gameObject;
        m_pReward01.SetActive(false);
        m_pShowGoldText = transform.FindChild("reward01/Text").GetComponent<Text>();
    }

    /// <summary>
    /// Both tweens here use SetUpdate(true), so they run on unscaled time and are not affected by
    /// Time.timeScale.
    /// </summary>
    private void DOTweenScale(GameObject target, Vector3 startScale, Vector3 endScale, float t)
    {
        Transform targetTransform = target.GetComponent<Transform>();
        if (targetTransform != null)
        {
            targetTransform.localScale = startScale;
            var tween = targetTransform.DOScale(endScale, t);
            tween.SetUpdate(true);
        }
    }

    /// <summary>
    /// Returns null when the target has no RectTransform, so callers must not assume a tween.
    /// </summary>
    private Tweener DoTweenAnchorPos(GameObject target, Vector2 startpos, Vector2 endpos, float t)
    {
        RectTransform rectTransform = target.GetComponent<RectTransform>();
        Tweener tween = null;
        if (rectTransform != null)
        {
            rectTransform.anchoredPosition = startpos;
            tween = rectTransform.DOAnchorPos(endpos, t);
            tween.SetUpdate(true);
        }
        return tween; 
    }

    private void RollNumber()
    {
        if (m_fRollTime <= 3)
        {
            m_fRollTime = m_fRollTime + Time.deltaTime;

            if (m_nShownScore < m_nScore)
            {
                // Each frame adds score × deltaTime, so the count reaches the target in about one
                // second; with a score of 600 at 60 fps it adds 10 per frame.
                m_nShownScore = m_nShownScore + (int)(m_nScore * Time.deltaTime);

                m_pShowScoreText.text = m_nShownScore.ToString();
            }
            // Clamps any overshoot from the last step to the exact score.
            if (m_nShownScore >= m_nScore)
            {              
                m_nShownScore = m_nScore;
                m_pShowScoreText.text = m_nShownScore.ToString();
            }
        }
        else
        {   //加减之后显示的值
            m_pShowScoreText.text = m_nScore.ToString();
            m_bSetClick = true;
        }

        if (m_bSetClick)
        {
            UIEventListener.Get(gameObject).onClick = delegate(GameObject go, PointerEventData data)
            {
                OpenSettlement();
                Destroy(gameObject);
            };

            // Reset straight after assignment so the same handler is not attached again on the
            // next frame.
            m_bSetClick = false;
        }
    }

    //打开结算界面
    private void OpenSettlement()
    {
        m_pSettlePanel = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_Settlement");
        // After parenting, the local position and scale are set explicitly below so the panel sits
        // at its parent's origin.
        m_pSettlePanel.transform.SetParent(transform.parent);
        m_pSettlePanel.AddComponent<UIRank>();
        m_pSettlePanel.transform.localPosition = Vector3.zero;

        Vector3 scale=new Vector3(0.97f,0.95f,1f);
        m_pSettlePanel.transform.localScale = scale;
    }

}
