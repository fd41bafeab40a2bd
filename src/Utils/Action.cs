/*
 * Runs a delegate and logs any exception as a warning rather than letting it propagate; a null
 * delegate throws inside the try and is logged as well.
 */
using System;
using UnityEngine;

namespace RopeSwinger.Utils
{
    public static class Action
    {
        public static void Try(System.Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }
    }
}
