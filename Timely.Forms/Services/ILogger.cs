/*
 * Records an exception, optionally with extra string key-value data.
 */
using System;
using System.Collections.Generic;

namespace Timely.Forms.Services
{
    public interface ILogger
    {
        void Error(Exception ex, IDictionary<string, string> data = null);
    }
}
