// Stand-in for the game's Android Java plugin (com.dalbetra.game.MainActivity, reached through AndroidJavaClass): it answers Plugin_Miririo by UnitySendMessage-style messages on a later frame; billing answers unpaid, the signature check gets no key it accepts, and ads, share, exit and the redeem-code dialog are only logged.
using UnityEngine;

namespace com.dalbetra.game
{
	public sealed class MainActivity
	{
		// The scene object that holds Plugin_Miririo; the plugin's answers go to it.
		private const string UnityObject = "Plugin_Miririo";

		private static MainActivity s_Instance;

		// Test hook: the next purchase is paid. Nothing else pays.
		public static bool PayNextPurchase;

		public static MainActivity getInstance()
		{
			if (s_Instance == null) s_Instance = new MainActivity();
			return s_Instance;
		}

		// The game names its callbacks for the store channel id, the signing key and the SIM operator key.
		public void FunctionU(string callback)
		{
			// No store channel is built in: the default channel.
			Send(callback, "0");
		}

		public void FunctionS(string callback)
		{
			// No signing certificate here, so no key.
			Send(callback, string.Empty);
		}

		public void FunctionK(string callback)
		{
			// No SIM card, so no operator.
			Send(callback, string.Empty);
		}

		public void purchaseProduct(string productId, string description, float price)
		{
			Debug.Log("MainActivity: purchase of '" + productId + "' (" + description + ", " + price + ")");
			bool paid = PayNextPurchase;
			PayNextPurchase = false;
			Send(paid ? "BuySuccess" : "BuyFail", productId);
		}

		public void ExitGame()
		{
			Debug.Log("MainActivity: ExitGame");
		}

		public void show_cp()
		{
			Debug.Log("MainActivity: show_cp; no ad shown");
		}

		public void show_tt()
		{
			Debug.Log("MainActivity: show_tt; no ad shown");
		}

		public void show_wt()
		{
			Debug.Log("MainActivity: show_wt; no ad shown");
		}

		public void show_ts(bool open)
		{
			Debug.Log("MainActivity: show_ts(" + open + "); no ad shown");
		}

		public void ShowTest()
		{
			Debug.Log("MainActivity: ShowTest");
		}

		public void Share(string filePath, int target, string message)
		{
			Debug.Log("MainActivity: Share " + filePath + " to " + target + ": " + message);
		}

		public void DuiHuanMa()
		{
			Debug.Log("MainActivity: redeem-code dialog");
		}

		public void NoDuiHuanMa()
		{
			Debug.Log("MainActivity: no redeem-code dialog");
		}

		private static void Send(string method, string message)
		{
			VendorLoop.Post(() =>
			{
				GameObject receiver = GameObject.Find(UnityObject);
				if (receiver == null)
				{
					Debug.LogWarning("MainActivity: no object " + UnityObject + " to receive " + method);
					return;
				}
				receiver.SendMessage(method, message);
			});
		}
	}
}
