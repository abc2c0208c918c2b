/*
 * A notification's attachment code and quantity, filled from the server's JSON.
 */
using System;

namespace Torrobex.Lantevia
{
	[Serializable]
	public class Notification
	{
		public string attachment_code;
		public int attachment_quantity;
	}
}
