/*
 * Carries a validated purchase's outcome to the caller's handler: identity, the backend model on
 * success, and reason, message and caught exception on failure.
 */
using System;
using TaltaTix.Backend;
using UnityEngine.Purchasing;

namespace TaltaTix.Purchase
{
    public class PurchaseResult
    {
        public string productID;
        public ResponseData payload;

        public string playerID;
        public string transactionID;

        public bool success;
        public PurchaseFailureReason errorReason;
        public string errorMessage;
        public Exception exception;
    }
}
