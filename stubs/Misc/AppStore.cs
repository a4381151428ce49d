// Stand-in for the app store's real-money purchases (Google Play / App Store billing): nothing is ever paid.
// Purchase prints "[AppStore] purchase <id>: not paid" and answers false on the next frame. Only test code may set
// PaidForTests to make it answer true.
using System;
using UnityEngine;

public static class AppStore
{
	public static bool PaidForTests;

	public static void Purchase(string productId, Action<bool> done)
	{
		bool paid = PaidForTests;
		Action handler = null;
		handler = () =>
		{
			Engine.OnFrame -= handler;
			Console.WriteLine("[AppStore] purchase " + productId + ": " + (paid ? "paid" : "not paid"));
			if (done != null) done(paid);
		};
		Engine.OnFrame += handler;
	}
}
