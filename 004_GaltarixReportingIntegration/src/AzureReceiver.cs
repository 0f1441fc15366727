using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Azure;
using Azure.Storage.Queues;
using Azure.Storage.Queues.Models;
using Microsoft.Practices.TransientFaultHandling;

namespace Galtarix.Reporting.Integration
{
    /// <summary>
    /// Receives a tenant's messages, the same XML documents as the WSA's, from the Azure storage queue
    /// named after the tenant (in lower case, as queue names must be); quarantined messages go to the
    /// queue of that name followed by -quarantine. A correlation id is the message id and the pop receipt
    /// of its receive, joined by a space, as the queue needs both to delete or hide the message again.
    /// Every storage call goes through the tenant's retry policy.
    /// </summary>
    internal class AzureReceiver : Receiver
    {
        /// <summary>The most messages the queue hands out in one call.</summary>
        private const int MaxMessagesPerCall = 32;

        /// <summary>How long a received message stays hidden from other receivers until it is confirmed.</summary>
        private static readonly TimeSpan ReceiveVisibilityTimeout = TimeSpan.FromMinutes(5);

        /// <summary>How long a delayed message stays hidden before it can be received again.</summary>
        private static readonly TimeSpan DelayVisibilityTimeout = TimeSpan.FromSeconds(5);

        /// <summary>The text of each received message by message id, for its move to the quarantine queue.</summary>
        private static readonly ConcurrentDictionary<string, string> Texts = new ConcurrentDictionary<string, string>();

        private readonly QueueClient _queue;
        private readonly QueueClient _quarantine;
        private readonly RetryPolicy _retryPolicy;

        public AzureReceiver(string tenantCode, string storageConnectionString, RetryPolicy retryPolicy)
        {
            // The retry policy is the only one that retries.
            var options = new QueueClientOptions { Retry = { MaxRetries = 0 } };
            _queue = new QueueClient(storageConnectionString, tenantCode.ToLowerInvariant(), options);
            _quarantine = new QueueClient(storageConnectionString, tenantCode.ToLowerInvariant() + "-quarantine", options);
            _retryPolicy = retryPolicy;
            _retryPolicy.ExecuteAction(() => _queue.CreateIfNotExists());
        }

        public override void ReceiveBulkData(int batchSize, out List<object> data, out List<string> correlationIds)
        {
            var received = new List<object>();
            correlationIds = new List<string>();
            QueueMessage[] messages = null;
            while (received.Count < batchSize && (messages == null || messages.Length > 0))
            {
                messages = _retryPolicy.ExecuteAction(() => _queue.ReceiveMessages(Math.Min(batchSize - received.Count, MaxMessagesPerCall), ReceiveVisibilityTimeout).Value);
                foreach (QueueMessage message in messages)
                {
                    Texts[message.MessageId] = message.MessageText;
                    correlationIds.Add(message.MessageId + " " + message.PopReceipt);
                    received.Add(ReadMessage(message.MessageText));
                }
            }
            data = received;
        }

        public override bool ConfirmMessages(List<string> correlationIds, ConfirmActions action)
        {
            foreach (string correlationId in correlationIds ?? new List<string>())
            {
                string[] idAndReceipt = correlationId.Split(' ');
                string text;
                if (action == ConfirmActions.Delay)
                {
                    _retryPolicy.ExecuteAction(() => _queue.UpdateMessage(idAndReceipt[0], idAndReceipt[1], visibilityTimeout: DelayVisibilityTimeout));
                    continue;
                }
                if (action == ConfirmActions.Quarantine)
                {
                    if (!Texts.TryGetValue(idAndReceipt[0], out text))
                        throw new InvalidOperationException("Message " + idAndReceipt[0] + " was not received here, so it cannot be quarantined.");
                    _retryPolicy.ExecuteAction(() => _quarantine.CreateIfNotExists());
                    _retryPolicy.ExecuteAction(() => _quarantine.SendMessage(text));
                }
                _retryPolicy.ExecuteAction(() => Delete(idAndReceipt[0], idAndReceipt[1]));
                Texts.TryRemove(idAndReceipt[0], out text);
            }
            return true;
        }

        /// <summary>
        /// A retried delete whose first try went through, though its answer was lost, finds the
        /// message gone: that counts as deleted.
        /// </summary>
        private bool Delete(string messageId, string popReceipt)
        {
            try
            {
                _queue.DeleteMessage(messageId, popReceipt);
            }
            catch (RequestFailedException e) when (e.Status == 404)
            {
            }
            return true;
        }
    }
}
