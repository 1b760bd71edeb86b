/*
 * Disables a Behaviour while the locker lives and re-enables it on Dispose, so a using block
 * scopes the disabled span; a null Behaviour is accepted.
 */
using System;
using UnityEngine;

public class ComponentLocker : IDisposable
{
    bool disposed = false;
    Behaviour component;

    public ComponentLocker(Behaviour b)
    {
        component = b; 
        if (component != null)
        {
            component.enabled = false;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                if (component != null)
                {
                    component.enabled = true;
                    component = null;
                }
            }

            disposed = true;
        }
    }

    /// <summary>
    /// The finalizer only marks the locker disposed and leaves the component alone, so a missed
    /// Dispose leaves it disabled.
    /// </summary>
    ~ComponentLocker()
    {
        Dispose(false);
    }
}
