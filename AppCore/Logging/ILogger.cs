/*
 * Logging contract: errors with optional key-value data, and plain warnings.
 */
using System;
using System.Collections.Generic;

namespace AppCore.Logging
{
    public interface ILogger
    {
        void Error(Exception ex, IDictionary<string, string> data = null);
        void Warning(string message);
    }
}
