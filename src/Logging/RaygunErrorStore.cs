/*
 * Forwards each stored exception, with its optional tags and custom data, to the current Raygun
 * client for sending in the background.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppCore.Logging;
using Mindscape.Raygun4Net;

namespace AppCoreUI.Droid.Logging
{
    public class RaygunErrorStore : IErrorStore
    {
        public void Store(Exception ex, IDictionary customData = null, IList<string> tags = null)
        {
            RaygunClient.Current.SendInBackground(ex, tags, customData);
        }
    }
}
