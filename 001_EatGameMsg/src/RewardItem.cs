/*
 * A pickup that scatters away from a point, drifts, and gives HP and experience to the character
 * whose AttackBox touches it. Setting Vo runs Refresh, which picks a stop radius, schedules
 * self-destruction after LIFE_TIME seconds, and places, aims and scales the item. Update moves it
 * each frame and stops full-circle items once they pass that radius.
 */
using System;
using EatGameMsg;
using UnityEngine;

public class RewardItem : MonoBehaviour
{
    public static float LIFE_TIME = 20;

    RewardItemVO vo;

    private float m_fRadius;
    Vector3 startPos;
    Vector3 speed;
    
    public RewardItemVO Vo
    {
        set {
            vo = value;
            Refresh();
        }
        get { return vo; }
    }

    private void Refresh()
    {
        // A full-circle spread (Angle within 1 of 360) gives a radius of 2 to 3, and any other
        // spread gives 1 to 2. Update only uses the radius for full-circle items.
        m_fRadius = Mathf.Abs(vo.Angle - 360) < 1 ? 2 : 1;
        m_fRadius += UnityEngine.Random.value;

        Invoke("DestroyAtTime",LIFE_TIME);
        Init();
    }

    void Init()
    {
        float angle = UnityEngine.Random.value*vo.Angle - vo.Angle/2;
        if (vo.Angle < 360)
        {
            // Integer Random.Range(-1, 1) yields -1 or 0, and Mathf.Sign(0) is 1, so the sign is
            // -1 or 1. With Angle 180 the offset is 45 to 90 degrees to either side.
            float sign = Mathf.Sign(UnityEngine.Random.Range(-1, 1));
            angle = (UnityEngine.Random.value * (vo.Angle - 90) / 2+45)* sign;
        }
        float begin = GameUtil.FromToAngle(Vector3.right , vo.Direction);
        begin = begin + angle;
        // Adding 180 sends the item away from Direction.
        begin += 180;
        float fDir = begin * Mathf.Deg2Rad;

        speed = new Vector3();
        speed.x = Mathf.Cos(fDir);
        speed.y = Mathf.Sin(fDir);
        speed *= UnityEngine.Random.value*1f+0.5f;

        float random = 0;
        if (vo.Angle >= 360)
        {
            random = 3+ UnityEngine.Random.value * 2;
            random += vo.halfLength;
        }
        else
        {
            random = vo.halfLength + UnityEngine.Random.value * 2;
        }


        Vector3 pos = new Vector3(Mathf.Cos(fDir), Mathf.Sin(fDir)) * random;
        Vector3 aimpos = vo.pos + pos;
        transform.position = aimpos;
        startPos = aimpos;


        // Scale follows RewardValue: 0 gives 0.5, 2 gives 1.1, and 5 or more gives 2.
        float factor = Mathf.Lerp(0.5f , 2f , vo.RewardValue/5f);
        factor = Mathf.Clamp(factor , 0.5f , 2f);
        transform.localScale = Vector3.one * factor;
    }

    private void Update()
    {
        if (speed == Vector3.zero)
        {
            return;
        }
        transform.position += speed*Time.deltaTime;

        if (vo.Angle >= 360
            && Vector3.Distance(transform.position, startPos) > m_fRadius)
        {
            speed = Vector3.zero;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only a collider named AttackBox under an unprotected Charactor2D collects the item.
        if (other.name != "AttackBox")
        {
            return;
        }

        var tar = other.GetComponentInParent<Charactor2D>();
        if (!tar)
        {
            return;
        }
        if (tar.m_bIsProtected)
        {
            return;
        }
        tar.AddHp(vo.RewardValue, null);
        tar.AddExp(vo.RewardValue);
        Destroy(gameObject);
        CancelInvoke("DestroyAtTime");
    }

    void DestroyAtTime()
    {
        Destroy(gameObject);
    }
}

public class RewardItemVO
{
    public Vector3 Direction;
    public float Angle;
    public int RewardValue;
    public Vector3 pos;
    public float halfLength;
}
