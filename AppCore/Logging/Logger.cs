/*
 * Error first traces the exception with its data appended, then hands it to the error store. A
 * null exception is ignored, and a failure inside the store is turned into a warning, so it never
 * propagates to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AppCore.Configuration;
using MvvmCross.Platform;

namespace AppCore.Logging
{
    /// <summary>
    /// Writes log entries to the MvvmCross trace; errors also go to the registered IErrorStore with their data and the brand's error tags.
    /// </summary>
    public class Logger : ILogger
    {
        public void Error(Exception ex, IDictionary<string, string> data = null)
        {
            if (ex == null)
            {
                return;
            }

            Mvx.Error("{0}{1}", ex, Describe(data));
            Store(ex, data);
        }

        public void Warning(string message)
        {
            Mvx.Warning("{0}", message);
        }

        /// <summary>
        /// Data a = 1 and b = 2 gives " (a: 1, b: 2)"; null or empty data adds nothing.
        /// </summary>
        private static string Describe(IDictionary<string, string> data) => data == null || data.Count == 0 ? string.Empty : " (" + string.Join(", ", data.Select(kv => kv.Key + ": " + kv.Value)) + ")";

        private static void Store(Exception ex, IDictionary<string, string> data)
        {
            if (!Mvx.TryResolve<IErrorStore>(out var store) || store == null)
            {
                return;
            }

            try
            {
                // The tags are null when no configuration is registered.
                var tags = Mvx.TryResolve<IAppConfiguration>(out var configuration) ? configuration?.ErrorTags : null;
                // The string pairs are copied into a Hashtable because the store takes a
                // non-generic IDictionary.
                store.Store(ex, data == null ? null : new Hashtable(data.ToDictionary(kv => (object)kv.Key, kv => (object)kv.Value)), tags);
            }
            catch (Exception storeError)
            {
                Mvx.Warning("Error store failed: {0}", storeError.Message);
            }
        }
    }
}
