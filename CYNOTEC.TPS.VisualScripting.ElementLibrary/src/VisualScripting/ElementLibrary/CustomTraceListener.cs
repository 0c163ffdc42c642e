/*
 * Forwards each Trace Write and WriteLine message unchanged to the ILogger given at construction,
 * such as ConsoleWindow.
 */
using System.Diagnostics;

namespace CYNOTEC.TPS.VisualScripting.ElementLibrary
{
  internal class CustomTraceListener : TraceListener
  {
    private readonly ILogger m_logger;
    public CustomTraceListener(ILogger logger)
    {
      m_logger = logger;
    }
    public override void WriteLine(string message)
    {
      m_logger.WriteLine(message);
    }

    public override void Write(string message)
    {
     m_logger.Write(message);
    }
  }
}
