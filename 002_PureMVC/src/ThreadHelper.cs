/*
 * Runs a function on a new thread for each request and delivers its result to a completion
 * callback on whichever thread calls DoWork. CreateWork packs the function, callback and input
 * into a parameter object and starts the thread. That thread pairs the result with the callback
 * and appends it to a list shared under LockObj. DoWork must be polled repeatedly to drain that
 * list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

public class ThreadHelper
{
    /// <summary>
    /// Pairs a finished result with its callback so DoWork can invoke it later on the polling
    /// thread.
    /// </summary>
    protected class tagThreadParamRet
    {
        public Action<System.Object> EndFunc;
        public System.Object AfterData;
    }
    public class tagThreadParam
    {
        public Func<System.Object, Object> HandleFunc;      //待执行函数
        public Action<System.Object> EndFunc;          //线程执行完成函数
        public object BeforeData;             //待执行函数的输入数据
    };

    [MethodImplAttribute(MethodImplOptions.NoInlining)]
    private void MyThread(System.Object obj)
    {
        tagThreadParam param = (tagThreadParam)obj;
        // Runs on the new thread; a handler that throws hands its exception to EndFunc as the data.
        Object retdata;
        try
        {
            retdata = param.HandleFunc(param.BeforeData);
        }
        catch (Exception e)
        {
            retdata = e;
        }
        tagThreadParamRet threadret = new tagThreadParamRet();
        threadret.AfterData = retdata;
        threadret.EndFunc = param.EndFunc;
        // DoWork reads and removes from this same list on another thread, so adding must take the
        // same lock.
        lock (LockObj)
        {
            WaitList.Add(threadret);
        }
    }
    //HandleFunc：线程句柄
    //EndFunc：线程句柄完成后调用的函数
    //Data：初始数据
    [MethodImplAttribute(MethodImplOptions.NoInlining)]
    public void CreateWork(Func<System.Object, Object> HandleFunc, Action<System.Object> EndFunc, System.Object Data = null)
    {
        tagThreadParam param = new tagThreadParam();
        param.HandleFunc = HandleFunc;
        param.EndFunc = EndFunc;
        param.BeforeData = Data;
        // Each call starts a separate thread.
        Thread TmpTask = new Thread(new ParameterizedThreadStart(MyThread));
        TmpTask.Start(param);
    }
    [MethodImplAttribute(MethodImplOptions.NoInlining)]
    public void DoWork()
    {
        lock (LockObj)
        {
            // At most one result is handled per call, oldest first: three finished workers need
            // three DoWork calls.
            if (WaitList.Count > 0)
            {
                tagThreadParamRet oneret = WaitList[0];
                WaitList.RemoveAt(0);   //移除回调数据
                // The callback runs while the lock is held, so any worker finishing meanwhile
                // blocks at its lock until the callback returns.
                oneret.EndFunc(oneret.AfterData);
            }
        }
    }

    private object LockObj = new object();
    List<tagThreadParamRet> WaitList = new List<tagThreadParamRet>();
}
