/*
 * Exposes the native GalaxyPlugin hook for binding an overlay state-change callback.
 */
using System.Runtime.InteropServices;

namespace Galaxy
{
	public class Utils
	{
		[DllImport("GalaxyPlugin")]
		public static extern void BindOverlayStateChangeListener(GalaxyOverlayStateChangedCallback onOverlayStateChanged);

	};
};
