// Stand-in for Microsoft.Practices.TransientFaultHandling (Enterprise Library's transient fault handling),
// which no package registry here serves. Only what the agent and Galtarix.Reporting.Integration call:
// RetryPolicy.DefaultFixed, a fixed-interval retry that treats every exception as transient, handed on to Polly.
using System;
using Polly;

namespace Microsoft.Practices.TransientFaultHandling
{
    /// <summary>
    /// Retries an action a fixed number of times, waiting the same interval between tries.
    /// </summary>
    public class RetryPolicy
    {
        /// <summary>Ten retries, one second apart; every exception counts as transient.</summary>
        public static readonly RetryPolicy DefaultFixed = new RetryPolicy(10, TimeSpan.FromSeconds(1));

        private readonly Policy _policy;

        public RetryPolicy(int retryCount, TimeSpan retryInterval)
        {
            _policy = Policy.Handle<Exception>().WaitAndRetry(retryCount, attempt => retryInterval);
        }

        /// <summary>Runs the function, retrying it on failure; the last failure is thrown.</summary>
        public TResult ExecuteAction<TResult>(Func<TResult> func)
        {
            return _policy.Execute(func);
        }
    }
}
