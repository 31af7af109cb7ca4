/*
 * Invocation helpers for Action and Func delegates that tolerate null, plus memoizing wrappers and
 * a test for whether a handler is subscribed. The SafeInvoke variants do nothing, or return
 * default(TReturn), when the delegate is null, so an event with no subscribers can be raised
 * without a check.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class TinyDelegateExtensions
{
    public static void SafeInvoke(this System.Action del)
    {
        if (del != null)
        {
            del();
        }
    }

    public static void SafeInvoke<T>(this Action<T> del, T value)
    {
        if (del != null)
        {
            del(value);
        }
    }

    public static void SafeInvoke<T, U>(this Action<T, U> del, T value1, U value2)
    {
        if (del != null)
        {
            del(value1, value2);
        }
    }

    public static void SafeInvoke<T, U, V>(this Action<T, U, V> del, T value1, U value2, V value3)
    {
        if (del != null)
        {
            del(value1, value2, value3);
        }
    }

    public static void SafeInvoke<T, U, V, W>(this Action<T, U, V, W> del, T value1, U value2, V value3, W value4)
    {
        if (del != null)
        {
            del(value1, value2, value3, value4);
        }
    }

    public static TReturn SafeInvoke<TReturn>(this Func<TReturn> del)
    {
        // A null Func yields default(TReturn), which is 0, false or null depending on the type.
        return del != null ? del() : default(TReturn);
    }

    public static TReturn SafeInvoke<TReturn, T0>(this Func<T0, TReturn> del, T0 arg0)
    {
        return del != null ? del(arg0) : default(TReturn);
    }

    public static TReturn SafeInvoke<TReturn, T0, T1>(this Func<T0, T1, TReturn> del, T0 arg0, T1 arg1)
    {
        return del != null ? del(arg0, arg1) : default(TReturn);
    }

    public static TReturn SafeInvoke<TReturn, T0, T1, T2>(this Func<T0, T1, T2, TReturn> del, T0 arg0, T1 arg1, T2 arg2)
    {
        return del != null ? del(arg0, arg1, arg2) : default(TReturn);
    }

    public static TReturn SafeInvoke<TReturn, T0, T1, T2, T3>(this Func<T0, T1, T2, T3, TReturn> del, T0 arg0, T1 arg1, T2 arg2, T3 arg3)
    {
        return del != null ? del(arg0, arg1, arg2, arg3) : default(TReturn);
    }

    /// <summary>
    /// The closure captures value and hasValue, so getValue runs only on the first call. hasValue
    /// is set before getValue runs, so if getValue throws, later calls return default(TResult)
    /// without retrying.
    /// </summary>
    public static Func<TResult> Memoize<TResult>(this Func<TResult> getValue)
    {
        TResult value = default(TResult);
        var hasValue = false;
        return delegate
        {
            if (!hasValue)
            {
                hasValue = true;
                value = getValue();
            }
            return value;
        };
    }

    public static Func<T, TResult> Memoize<T, TResult>(this Func<T, TResult> func)
    {
        // The cache belongs to the returned delegate and holds one entry per distinct argument,
        // with no eviction; a null argument throws in TryGetValue.
        var dic = new Dictionary<T, TResult>();
        return (n) =>
        {
            TResult result;
            if (!dic.TryGetValue(n, out result))
            {
                result = func(n);
                dic.Add(n, result);
            }
            return result;
        };
    }

    /// <summary>
    /// Contains uses delegate equality, matching a handler with the same target and method. Unlike
    /// SafeInvoke, a null del throws here.
    /// </summary>
    public static bool HasHandler(this Action del, Action handler)
    {
        return del.GetInvocationList().Contains(handler);
    }
}
