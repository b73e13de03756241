using system = System;

namespace jalvivik.client.Model
{
    /// <summary>
    /// Plain serializable data; neither value is checked.
    /// </summary>
    [system::Serializable]
    public class CustomerTerm
    {
        public decimal Balance { get; set; }

        public int DeferPayCredit { get; set; }
    }
}
