/*
 * Gives a plain, non-Unity class one lazily created static instance; each closed type such as
 * PureSingleton<UIMgr> has its own field.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace PureSingle
{
    /// <summary>
    /// 说明:
    ///（1）这个类为纯类的单例
    /// </summary>
    public abstract class PureSingleton<T> where T : new()
    {
        private static T ms_instance = default(T);
        public static T instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (PureSingleton<T>.ms_instance == null)
                {
                    // For a reference type default(T) is null, so the first read builds a new T;
                    // for example, UIMgr.instance creates the UIMgr on first access and returns
                    // that same object afterwards.
                    if ((object)default(T) == null)
                    {
                        PureSingleton<T>.ms_instance = new T();
                    }
                    else
                    {
                        PureSingleton<T>.ms_instance = default(T);
                    }
                }
                return PureSingleton<T>.ms_instance;
            }
        }

        //构造函数自由产生
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected PureSingleton()
        {
        }
    }
}
