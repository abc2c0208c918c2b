// Stand-in for the Facebook sign-in service: Login signs in the machine's local user at once
// (user id "local-" and the user name) and raises OnUserLogin(true); Logout forgets the user.
using System;

namespace Torrobex.Game
{
	public static class FBHelper
	{
		public class User
		{
			public string userId;
		}

		public static event Action<bool> OnUserLogin;

		public static User CurrentUser { get; private set; }

		public static void Login()
		{
			CurrentUser = new User { userId = "local-" + Environment.UserName };
			if (OnUserLogin != null)
				OnUserLogin(true);
		}

		public static void Logout()
		{
			CurrentUser = null;
		}
	}
}
