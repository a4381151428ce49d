// Stand-in for VoxelBusters Native Plugins (VoxelBusters.NativePlugins): connectivity follows Engine.NetworkOn
// (`net on|off`), raised on the frame after Initialise and on every change; sharing prints what would be shared
// ("[Share] ...") and reports it closed; notifications keep nothing.
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public enum eShareResult { CLOSED }

	public interface IShareView { }

	public class ShareComposerBase : IShareView
	{
		public string Text;
		public string URL;
		public void AttachScreenShot() { }
	}

	public class SocialShareSheet : ShareComposerBase { }
	public class TwitterShareComposer : ShareComposerBase { }
	public class FBShareComposer : ShareComposerBase { }
	public class WhatsAppShareComposer : ShareComposerBase { }

	public class NetworkConnectivity
	{
		public delegate void NetworkConnectivityChanged(bool isConnected);
		public static event NetworkConnectivityChanged NetworkConnectivityChangedEvent;

		bool pending, last;

		public void Initialise()
		{
			pending = true;
			Engine.OnFrame -= Poll; // Engine.Reset clears OnFrame between starts in one process
			Engine.OnFrame += Poll;
		}

		void Poll()
		{
			if (!pending && Engine.NetworkOn == last) return;
			pending = false;
			last = Engine.NetworkOn;
			if (NetworkConnectivityChangedEvent != null)
				NetworkConnectivityChangedEvent(last);
		}
	}

	public class Sharing
	{
		public delegate void SharingCompletion(eShareResult result);

		public bool IsTwitterShareServiceAvailable() => true;
		public bool IsFBShareServiceAvailable() => true;
		public bool IsWhatsAppServiceAvailable() => true;

		public void ShowView(IShareView view, SharingCompletion onCompletion)
		{
			var c = view as ShareComposerBase;
			Console.WriteLine("[Share] " + (c == null ? "" : c.Text + (string.IsNullOrEmpty(c.URL) ? "" : " " + c.URL)));
			if (onCompletion != null) onCompletion(eShareResult.CLOSED);
		}
	}

	public class NotificationService
	{
		public void CancelAllLocalNotification() { }
	}
}

// As in the plug-in, NPBinding lives in the global namespace.
public static class NPBinding
{
	public static readonly VoxelBusters.NativePlugins.NetworkConnectivity NetworkConnectivity = new VoxelBusters.NativePlugins.NetworkConnectivity();
	public static readonly VoxelBusters.NativePlugins.Sharing Sharing = new VoxelBusters.NativePlugins.Sharing();
	public static readonly VoxelBusters.NativePlugins.NotificationService NotificationService = new VoxelBusters.NativePlugins.NotificationService();
}
