/*
 * Serializable holder of a customer's decimal Balance and integer DeferPayCredit.
 */
using System;

namespace jalvivik.client.Model
{
    [Serializable]
    public class CustomerTerm
    {
        public decimal Balance { get; set; }

        public int DeferPayCredit { get; set; }
    }
}
