// Part of a small replacement for Lidgren.Network (the real library is not served by the package registries here).

namespace Lidgren.Network
{
    /// <summary>The kinds of message a peer hands to the application.</summary>
    public enum NetIncomingMessageType
    {
        /// <summary>A connection changed status; payload is the status byte and a reason string.</summary>
        StatusChanged,
        /// <summary>Application data from a connection.</summary>
        Data,
        /// <summary>Another peer is looking for hosts; answer with SendDiscoveryResponse.</summary>
        DiscoveryRequest,
        /// <summary>A host answered our discovery request.</summary>
        DiscoveryResponse,
    }
}
