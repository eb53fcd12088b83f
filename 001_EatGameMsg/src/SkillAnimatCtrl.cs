/*
 * Forwards an animation-event call to the Charactor2D three parent levels above this object.
 */
using UnityEngine;

public class SkillAnimatCtrl : MonoBehaviour
{
    public void DeploySkillEffect()
    {
        base.transform.parent.parent.parent.GetComponent<Charactor2D>().DeploySkillEffect();
    }

    private void Start()
    {
    }
}
