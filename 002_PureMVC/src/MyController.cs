/*
 * Calling Init sets the shared PureMVC controller instance to a new MyController.
 */
using UnityEngine;
using PureMVC.Interfaces;
using System.Runtime.CompilerServices;

public class MyController : PureMVC.Core.Controller
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static new void Init()
    {
        m_instance = new MyController();
    }
}
