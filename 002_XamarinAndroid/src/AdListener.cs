/*
 * Relays the Google Mobile Ads opened, loaded and closed callbacks to .NET events that callers can
 * subscribe to.
 */
using System;
using Android.Gms.Ads;

namespace XamarinAndroid
{
	public class AdListener : Android.Gms.Ads.AdListener
	{
		public event EventHandler AdOpened;
		public event EventHandler AdLoaded;
		public event EventHandler AdClosed;

		public AdListener()
		{
		}

		public override void OnAdOpened()
		{
			base.OnAdOpened();
			// The null-conditional invoke does nothing when no handler is attached.
			AdOpened?.Invoke(this, new EventArgs());
		}

		public override void OnAdLoaded()
		{
			base.OnAdLoaded();
			AdLoaded?.Invoke(this, new EventArgs());
		}

		public override void OnAdClosed()
		{
			AdClosed?.Invoke(this, new EventArgs());
		}
	}
}
