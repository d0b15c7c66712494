/*
 * A single CancelMode event, using the plain EventHandler signature.
 */
using System;

namespace ElneTo
{
    public interface INotifyWin32Change
    {
        event EventHandler CancelMode;
    }
}
