using System;
using System.Collections;
using System.Collections.Generic;

namespace AppCore.Logging
{
    /// <summary>
    /// Where error reports go (the platform registers one).
    /// </summary>
    public interface IErrorStore
    {
        void Store(Exception ex, IDictionary customData = null, IList<string> tags = null);
    }
}
