/*
 * Plays the other copy of the game on this machine through NetLib. Host or Join start it; Pump
 * drains the Lidgren queue into public lists of answers, statuses and deserialized messages, and
 * answers discovery once Answer is set. WaitFor repeats Pump until a condition holds, failing the
 * test after 15 seconds, so any check on the lists should run inside it or after it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using Lidgren.Network;
using NetLib;
using Xunit;

namespace TalbeZo.Tests
{
    /// <summary>
    /// The other copy of the game, played by the test through NetLib: it hosts or
    /// joins on this machine, answers discovery, and keeps all that arrives.
    /// </summary>
    public sealed class TestPeer : IDisposable
    {
        public readonly NetworkManager Net = new NetworkManager();
        public readonly List<Message> Messages = new List<Message>();
        public readonly List<NetConnectionStatus> Statuses = new List<NetConnectionStatus>();
        public readonly List<string> Answers = new List<string>();
        /// <summary>
        /// Endpoint of the last discovery answer; Join waits for it to be set.
        /// </summary>
        public IPEndPoint AnswerFrom;
        /// <summary>
        /// The connection from the latest status change, overwritten on each one.
        /// </summary>
        public NetConnection Connection;
        /// <summary>
        /// The remote hail, read only when a status reaches RespondedConnect.
        /// </summary>
        public string Hail;

        /// <summary>What this peer answers to discovery, as "server name_state".</summary>
        public string Answer;

        public long Id
        {
            get { return Net.Network.UniqueIdentifier; }
        }

        public void Host(string answer)
        {
            // Set before hosting, so a discovery request arriving right away is already answered.
            Answer = answer;
            Net.HostGame("LidgrenChat", 54321);
        }

        /// <summary>Finds the host by discovery and connects to it with the name as hail.</summary>
        public void Join(string name)
        {
            Net.LookForGame("LidgrenChat", 54321);
            // Repeats discovery between tries until some host answers, instead of relying on one
            // request.
            WaitFor(() => AnswerFrom != null, () => Net.Network.DiscoverLocalPeers(54321));
            Net.Network.Connect(AnswerFrom.Address.ToString(), AnswerFrom.Port, Net.Network.CreateMessage(name));
        }

        public void Send(Message message)
        {
            Net.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        public T Last<T>() where T : Message
        {
            return Messages.OfType<T>().LastOrDefault();
        }

        /// <summary>Reads all that arrived.</summary>
        public void Pump()
        {
            NetIncomingMessage msg;
            while ((msg = Net.Network.ReadMessage()) != null)
            {
                switch (msg.MessageType)
                {
                    case NetIncomingMessageType.DiscoveryRequest:
                        // Without an Answer, as when joining, discovery requests go unanswered.
                        if (Answer != null)
                            Net.SendDiscoveryResponse(Answer, msg.SenderEndPoint);
                        break;
                    case NetIncomingMessageType.DiscoveryResponse:
                        Answers.Add(msg.ReadString());
                        AnswerFrom = msg.SenderEndPoint;
                        break;
                    case NetIncomingMessageType.StatusChanged:
                        NetConnectionStatus status = (NetConnectionStatus)msg.ReadByte();
                        Statuses.Add(status);
                        Connection = msg.SenderConnection;
                        if (status == NetConnectionStatus.RespondedConnect)
                            Hail = Connection.RemoteHailMessage.ReadString();
                        break;
                    case NetIncomingMessageType.Data:
                        // Each data message carries one string that NetLib's
                        // Message.DeserializeData turns back into a message.
                        Messages.Add(Message.DeserializeData(msg.ReadString()));
                        break;
                }
            }
        }

        public void WaitFor(Func<bool> condition, Action meanwhile = null)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                Pump();
                if (condition())
                    return;
                // Checked after the condition, so a condition already true never fails on time.
                Assert.True(clock.Elapsed.TotalSeconds < 15, "timed out waiting");
                // Runs only while still waiting, between a failed check and the next sleep.
                meanwhile?.Invoke();
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            // Shutting down closes this peer's network, which other tests rely on to end a host or
            // to free port 54321.
            Net.ShutDown();
        }
    }
}
