/*
 * Diagnostics sink that receives user data from configuration and settings, and exceptions tagged
 * with a severity string.
 */
using System;
using System.Collections.Generic;

namespace Innovative.MyLibrary.Domain.Interfaces.Logger
{
    public interface IDiagnosticSystem
    {
        void UpdateUserData(string configuration, ISettings settings);

        void SendData(Exception ex, string severity, Dictionary<string, string> extraData = null);
    }
}
