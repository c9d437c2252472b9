// Part of a small replacement for Lidgren.Network (the real library is not served by the package registries here).

namespace Lidgren.Network
{
    /// <summary>The status of a connection.</summary>
    public enum NetConnectionStatus
    {
        /// <summary>No connection.</summary>
        None,
        /// <summary>We sent a Connect and wait for an answer.</summary>
        InitiatedConnect,
        /// <summary>We answered a Connect and wait for it to be established.</summary>
        RespondedConnect,
        /// <summary>The connection is up.</summary>
        Connected,
        /// <summary>The connection is closed.</summary>
        Disconnected,
    }
}
