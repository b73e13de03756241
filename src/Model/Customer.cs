/*
 * Serializable record of one customer account: ids that link it to a develop store and a rank,
 * login and contact details, a deferred-pay credit and a registration date. GlobalsHelper.Customer
 * fills it from the single row of the startup Customer table.
 */
using System;

namespace jalvivik.client.Model
{
	[Serializable]
	public class Customer
	{
		#region Base Field
		public Guid CustomerId { get; set; }

		public Guid DevelopStoreId { get; set; }

		public Guid CustomerRankId { get; set; }

		public string Code { get; set; }

		public string CardNo { get; set; }

		public string LoginName { get; set; }

		public string Name { get; set; }

		public string Password { get; set; }

		public int Gender { get; set; }

		public string Address { get; set; }

		public string Phone { get; set; }

		public string Mobile { get; set; }

		public string Email { get; set; }

		public string QQ { get; set; }

		public string MSN { get; set; }

		public int DeferPayCredit { get; set; }

		public DateTime RegDate { get; set; }

		#endregion

		#region Subsitiary Field
		public string RankName { get; set; }
		#endregion
	}
}
