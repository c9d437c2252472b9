// Part of a small replacement for Lidgren.Network (the real library is not served by the package registries here).

namespace Lidgren.Network
{
    /// <summary>How a message is delivered.</summary>
    public enum NetDeliveryMethod
    {
        /// <summary>Sent once; may be lost.</summary>
        Unreliable,
        /// <summary>Resent until acknowledged; delivered exactly once and in order.</summary>
        ReliableOrdered,
    }
}
