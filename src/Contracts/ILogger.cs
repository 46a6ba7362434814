using System;

namespace QuareFen.Core.Contracts.Interfaces;

/// <summary>
/// The maker's logging contract (QuareFen.Core.Contracts), which no registry serves; the caller hands one in.
/// </summary>
public interface ILogger
{
    void LogInfo(string message);

    /// <summary>
    /// Migration failures arrive here with the same exception that is then rethrown.
    /// </summary>
    void LogError(string message, Exception exception);
}
