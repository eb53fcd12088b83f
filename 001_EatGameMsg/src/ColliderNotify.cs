/*
 * Passes Unity trigger enter, stay and exit events on to delegates that another component assigns.
 * An event whose delegate is left null is dropped.
 */
using System;
using UnityEngine;

public class ColliderNotify : MonoBehaviour
{
    public Action<Collider> m_OnTriggerEnter;
    public Action<Collider> m_OnTriggerExit;
    public Action<Collider> m_OnTriggerStay;

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Collision contacts are only logged and reach no delegate.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        Debug.Log("OnCollisionEnter");
    }

    void OnTriggerStay(Collider other)
    {
        if (m_OnTriggerStay != null)
        {
            m_OnTriggerStay(other);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (m_OnTriggerEnter != null)
        {
            m_OnTriggerEnter(other);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (m_OnTriggerExit != null)
        {
            m_OnTriggerExit(other);
        }
    }
}
