/*
 * Disables the current EventSystem's GameObject while an instance is alive, blocking UI input, and
 * reactivates it on Dispose. A finalizer run does not reactivate it, because disposing is false
 * there; only an explicit Dispose restores input.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemLocker : IDisposable
{
  bool disposed = false;
  GameObject eventSystem;

  public EventSystemLocker()
  {
    eventSystem = EventSystem.current != null ? EventSystem.current.gameObject : null;
    if (eventSystem != null)
    {
      eventSystem.SetActive(false);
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
        // Dispose managed objects.
        if (eventSystem != null)
        {
          eventSystem.SetActive(true);
          eventSystem = null;
        }
      }

      disposed = true;
    }
  }

  // インスタンスが解放し忘れた場合に、デストラクタはコールされます。
  // ファイナライザは Resource を保持するクラスで使用されることが多いですね。
  ~EventSystemLocker()
  {
    Dispose(false);
  }
}
