// Stand-in for Firebase's task extensions, namespace Firebase.Extensions (stubs/Firebase): the continuation runs on Unity's
// main thread, at the start of the next frame.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            return task.ContinueWith(continuation, EngineHost.MainThread);
        }

        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return task.ContinueWith(continuation, EngineHost.MainThread);
        }
    }
}
