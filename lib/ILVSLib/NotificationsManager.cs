using System;
using System.Collections.Generic;

namespace ILVSLib.Notifications
{
    /// <summary>
    /// The program's notification bus. Registered clients get, synchronously and in the order
    /// they registered, every message of their group whose target class includes theirs.
    /// </summary>
    public static class NotificationsManager
    {
        static readonly List<INotificationClient> m_Clients = new List<INotificationClient>();
        static int m_SendDepth = 0;
        static readonly HashSet<string> m_DoneNtfctns = new HashSet<string>();

        /// <summary>
        /// Registers the client (once) and tells it with ClientAdded.
        /// </summary>
        public static void AddNotificationClient(INotificationClient client)
        {
            if (client == null || m_Clients.Contains(client)) return;
            m_Clients.Add(client);
            client.HandleNotification(new NotificationManagerNotificationMessage(NotificationManagerNotificationCode.ClientAdded, client));
        }

        /// <summary>
        /// Tells a registered client with RemovingClient, then unregisters it.
        /// </summary>
        public static void RemoveNotificationClient(INotificationClient client)
        {
            if (client == null || !m_Clients.Contains(client)) return;
            client.HandleNotification(new NotificationManagerNotificationMessage(NotificationManagerNotificationCode.RemovingClient, client));
            m_Clients.Remove(client);
        }

        /// <summary>
        /// For a client that goes away: it gets RemoveFromListenersAndDispose (to let go of its
        /// own listeners), is unregistered and, when disposable, disposed.
        /// </summary>
        public static void RemoveFromListenersAndDispose(INotificationClient client)
        {
            if (client == null) return;
            client.HandleNotification(new NotificationManagerNotificationMessage(NotificationManagerNotificationCode.RemoveFromListenersAndDispose, client));
            RemoveNotificationClient(client);
            IDisposable d = client as IDisposable;
            if (d != null) d.Dispose();
        }

        /// <summary>
        /// Delivers the message to every registered client of its group (a message or client of
        /// group Guid.Empty matches every group) whose class the message targets. Clients added or
        /// removed while delivering do not change this delivery's list, except that removed ones
        /// are skipped.
        /// </summary>
        public static void SendNotification(INotificationMessage message)
        {
            m_SendDepth++;
            try
            {
                foreach (INotificationClient client in m_Clients.ToArray())
                {
                    if (!m_Clients.Contains(client)) continue;
                    if ((client.NtfctnClass & message.TargetClass) == 0) continue;
                    if (message.GroupId != Guid.Empty && client.NtfctnGroupId != Guid.Empty && client.NtfctnGroupId != message.GroupId) continue;
                    client.HandleNotification(message);
                }
            }
            finally
            {
                if (--m_SendDepth == 0) m_DoneNtfctns.Clear();
            }
        }

        /// <summary>
        /// While a notification is being delivered: true when the work named ntfctnId was already
        /// done for it, otherwise it is marked done and false is returned. Outside a delivery
        /// always false.
        /// </summary>
        public static bool IsNtfctnDone(string ntfctnId)
        {
            if (m_SendDepth == 0) return false;
            return !m_DoneNtfctns.Add(ntfctnId);
        }
    }
}
