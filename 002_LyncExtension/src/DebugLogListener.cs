/*
 * Passes each log entry it receives to the inherited LogListener Filter method.
 */
namespace LyncExtension
{
    using Microsoft.Lync.Utilities.Logging;

    public class DebugLogListener : LogListener
    {
        public override void Write(LogEntry logEntry)
        {
            this.Filter(logEntry);
        }
    }
}
