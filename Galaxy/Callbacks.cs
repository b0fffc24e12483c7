// Callback delegates of the native online plug-in wrapper (declared nowhere else): the C ABI the plug-in calls back with.
using System;
using System.Runtime.InteropServices;

namespace Galaxy
{
	/// <summary>
	/// A delegate handed to the plug-in must stay referenced from managed code for as long as the
	/// plug-in may call it, because the marshalled function pointer does not keep the delegate
	/// alive. Cdecl has to match the convention the native side calls with.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyCallback();
	/// <summary>
	/// The reason arrives as the enum's underlying integer, so the managed enum must match the
	/// native values and size. The same holds for every FailureReason parameter below.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyAuthFailureCallback(User.FailureReason reason);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxEncryptedAppTicketRetrieveFailureCallback(User.IEncryptedAppTicketListener.FailureReason reason);
	/// <summary>
	/// The state arrives as a raw number and is not converted to an enum here.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyOperationalStateChangedCallback(uint state);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyOverlayStateChangedCallback(int state);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyFriendListRetrieveFailureCallback(Friends.IFriendListListener.FailureReason reason);
	/// <summary>
	/// connectionString is a raw native pointer and has to be read through Marshal before use. The
	/// same applies to every IntPtr name parameter below.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyGameJoinRequestedCallback(ulong userId, IntPtr connectionString);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyPersonaDataChangedCallback(ulong userId, uint change);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxRichPresenceChangeFailureCallback(Friends.IRichPresenceChangeListener.FailureReason reason);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyLobbyListCallback(int lobbyCount);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyLobbyCallback(long lobbyId);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyMemberCallback(long lobbyId, ulong memberId);
	/// <summary>
	/// Only ids and the message length are passed, not the message bytes, so the receiver has to
	/// fetch the content with a separate call.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyMessageCallback(long lobbyId, long senderId, int messageId, int messageLength);
	/// <summary>
	/// Gives only the packet size and channel. The packet data itself is not part of this callback.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyP2PPacketCallback(int msgSize, byte channel);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyUserCallback(ulong userId);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyUserStatsAndAchievementsRetrieveFailureCallback(ulong userId, Stats.FailureReason failureReason);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyUserStatsAndAchievementsStoreFailureCallback(Stats.FailureReason failureReason);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyAchievementUnlockedCallback(IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyLeaderboardsRetrieveFailureCallback(Stats.FailureReason failureReason);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyLeaderboardEntriesRetrieveSuccessCallback(IntPtr name, uint entryCount);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyLeaderboardEntriesRetrieveFailureCallback(IntPtr name, Stats.FailureReason failureReason);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyLeaderboardScoreUpdateSuccessCallback(IntPtr name, int score, uint oldRank, uint newRank);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void GalaxyLeaderboardScoreUpdateFailureCallback(IntPtr name, int score, Stats.FailureReason failureReason);
}
