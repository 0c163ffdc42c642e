/*
 * Text sink that ConsoleWindow implements and CustomTraceListener writes Trace output to.
 */
namespace CYNOTEC.TPS.VisualScripting.ElementLibrary
{
  interface ILogger
  {
    void WriteLine(string message);
    void Write(string message);
  }
}
