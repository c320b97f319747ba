/*
 * Lets code await a Unity AsyncOperation: the returned Task completes once the operation's
 * completed event fires.
 */
using System.Threading.Tasks;
using UnityEngine;

public static class AsyncOperationExpand
{
    public static Task GetAwait(this AsyncOperation asyncOperation)
    {
        var temp= new TaskCompletionSource<bool>();
        asyncOperation.completed += (async) =>
        {
            temp.TrySetResult(true);
        };
        return temp.Task;
    }
}
