/*
 * Provides one shared log4net logger, named after the Launch type.
 */
namespace TELRERIX.Diagnostics
{
    class Logger
    {
        public static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(Launch));
    }
}
