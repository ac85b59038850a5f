using System;
using System.Threading;

namespace TORLATIA.Util
{
  public abstract class ThreadWrapper
  {
    private Thread thread;

    public abstract void Run();

    public void Start()
    {
      thread = new Thread(RunSafe);
      // Background thread, so a running Run does not keep the process alive.
      thread.IsBackground = true;
      thread.Start();
    }

    public void Join()
    {
      // Joining from inside Run would wait on itself forever, so that call returns at once.
      if (thread != null && thread != Thread.CurrentThread)
        thread.Join();
    }

    private void RunSafe()
    {
      try
      {
        Run();
      }
      catch (Exception e)
      { // like an uncaught exception in a Java thread: report it, do not end the process
        Console.Error.WriteLine(this + ": " + e);
      }
    }
  }
}
