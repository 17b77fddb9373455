/*
 * List that disposes each held item in insertion order when it is itself disposed. WithDispose
 * adds and returns a value, so creating and registering fit in one expression.
 */
using System;
using System.Collections.Generic;

namespace Quanedex.ApplicationManagement
{
    public class DisposeList<T> : List<T>, IDisposable where T : IDisposable
    {
        public T WithDispose(T value)
        {
            Add(value);
            return value;
        }

        public void Dispose()
        {
            foreach (T item in this)
            {
                item.Dispose();
            }
        }
    }
}
