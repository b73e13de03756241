/*
 * Serializable notice holding a title, a link and an expiry time.
 */
using System;

namespace jalvivik.client.Model
{
	[Serializable]
	public class Notice
	{
		public Notice()
		{
		}

		public string Title { get; set; }

		public string Url { get; set; }

		public DateTime Expired { get; set; }
	}
}
