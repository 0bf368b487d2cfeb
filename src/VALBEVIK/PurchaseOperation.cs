/*
 * Holds one store product together with the callbacks for a completed or failed purchase of it.
 */
using System;
using UnityEngine.Purchasing;
using UnityEngine;
using ServerObjects;

namespace VALBEVIK
{
    internal class PurchaseOperation
    {
        public Action<Product, ServerObj_Response> onComplete;
        public Action<Product, string, string> onFailure;
        public Product product;
    }
}
