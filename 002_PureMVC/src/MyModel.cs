/*
 * Calling Init sets the shared PureMVC model instance to a new MyModel.
 */
using UnityEngine;
using PureMVC.Interfaces;
using System.Runtime.CompilerServices;

public class MyModel : PureMVC.Core.Model
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public new static void Init()
    {
        m_instance = new MyModel();
    }
}
