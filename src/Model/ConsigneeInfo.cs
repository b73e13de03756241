/*
 * Plain serializable record of a consignee's name, address and phone.
 */
using System;

namespace jalvivik.client.Model
{
    /// <summary>
    /// 收货人
    /// </summary>
    [Serializable]
    public class ConsigneeInfo
    {
        public string Consignee { get; set; }

        public string Address { get; set; }

        public string Phone { get; set; }
    }
}
