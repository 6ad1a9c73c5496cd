/*
 * Runs a delegate on the thread that owns an ISynchronizeInvoke target: when InvokeRequired is
 * true the call is marshalled through Invoke, otherwise it runs directly on the caller's thread.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Otamangle
{
    public static class ISynchronizeInvokeExtensions
    {
        public static void InvokeEx<T>(this T @this, Action<T> action) where T : ISynchronizeInvoke
        {
            if (@this.InvokeRequired)
            {
                @this.Invoke(action, new object[] { @this });
            }
            else
            {
                action(@this);
            }
        }

        public static TResult InvokeEx<T, TResult>(this T @this, Func<T, TResult> func) where T : ISynchronizeInvoke
        {
            // Invoke returns object, so the marshalled result is cast back to TResult.
            return @this.InvokeRequired ? (TResult)@this.Invoke(func, new object[] { @this }) : func(@this);
        }
    }
}
