/*
 * Wraps the friend and rich presence functions of the native GalaxyPlugin library behind static
 * methods. Native string results come back as pointers to ANSI text and are turned into managed
 * strings with Marshal.PtrToStringAnsi. String arguments are copied into unmanaged ANSI buffers
 * before each native call. Listeners are set up through Bind methods that hand delegates to native
 * code. The game join binding adds a managed layer that keeps the caller's Action in a static
 * field and converts the connection string pointer for it. Friends are read by index through
 * GetFriendCount and GetFriendByIndex.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Galaxy
{
	public class Friends
	{
		public class IFriendListListener
		{
			public enum FailureReason
			{
				FAILURE_REASON_UNDEFINED = 0,
			};
		};

		/// <summary>
		/// Members take implicit values 0 to 5 in declaration order, so MEDIUM is 2.
		/// FriendsGetFriendAvatarUrl receives that number unchanged, so reordering members changes
		/// which avatar size is requested.
		/// </summary>
		public enum AvatarType
		{
			SMALL = 0,
			SMALL_HIGH_RESOLUTION,
			MEDIUM,
			MEDIUM_HIGH_RESOLUTION,
			LARGE,
			LARGE_HIGH_RESOLUTION
		};

		public class IRichPresenceChangeListener
		{
			public enum FailureReason
			{
				FAILURE_REASON_UNDEFINED = 0,
			};
		}

		/* function declaration */
		[DllImport("GalaxyPlugin")]
		public static extern void BindFriendListListener(GalaxyCallback onSuccess, GalaxyFriendListRetrieveFailureCallback onFailure);

		/// <summary>
		/// Holds only the most recent handler; each call to the public
		/// BindGameJoinRequestedListener replaces it.
		/// </summary>
		private static Action<ulong, string> OnGameJoinRequested;

		[DllImport("GalaxyPlugin")]
		private static extern void BindGameJoinRequestedListener(GalaxyGameJoinRequestedCallback onGameJoinRequested);

		[DllImport("GalaxyPlugin")]
		public static extern void BindPersonaDataChangedListener(GalaxyPersonaDataChangedCallback onPersonaDataChanged);
		
		[DllImport("GalaxyPlugin")]
		public static extern void BindRichPresenceChangeListener(GalaxyCallback onSuccess, GalaxRichPresenceChangeFailureCallback onFailure);


		/* end of function declaration */


		// Simple POD methods that marshal string is done here
		[DllImport("GalaxyPlugin")]
		private static extern IntPtr FriendsGetPersonaName();

		/// <summary>
		/// Overloads the private extern of the same name by parameter type. The extern takes a
		/// callback with a raw IntPtr, while this one takes a managed Action and supplies a lambda
		/// that adapts it.
		/// </summary>
		public static void BindGameJoinRequestedListener(Action<ulong, string> onGameJoinRequested) 
		{
			OnGameJoinRequested = onGameJoinRequested;
			BindGameJoinRequestedListener((ulong id, IntPtr connectionString) => 
			                              {
				// Reads the static field when the callback fires, not when the lambda was created,
				// so the handler invoked is whichever was stored last.
				OnGameJoinRequested(id, Marshal.PtrToStringAnsi(connectionString));
			});
		}
		
		
		/// <summary>
		/// Marshal.PtrToStringAnsi returns null when the native pointer is zero, so this and the
		/// other string getters can yield null.
		/// </summary>
		public static string GetPersonaName()
		{ return Marshal.PtrToStringAnsi(FriendsGetPersonaName()); }
		
		[DllImport("GalaxyPlugin")]
		private static extern IntPtr FriendsRequestUserInformation(ulong userID);
		public static string RequestUserInformation(ulong userID)
		{ return Marshal.PtrToStringAnsi(FriendsRequestUserInformation(userID)); }
		
		[DllImport("GalaxyPlugin")]
		private static extern IntPtr FriendsGetFriendPersonaName(ulong userID);
		public static string GetFriendPersonaName(ulong userID)
		{ return Marshal.PtrToStringAnsi(FriendsGetFriendPersonaName(userID)); }
		
		[DllImport("GalaxyPlugin")]
		private static extern IntPtr FriendsGetFriendAvatarUrl(ulong userID, Friends.AvatarType avatarType);
		
		public static string GetFriendAvatarUrl(ulong userID, Friends.AvatarType avatarType)
		{
			return Marshal.PtrToStringAnsi(FriendsGetFriendAvatarUrl(userID, avatarType));
		}
		
		[DllImport("GalaxyPlugin")]
		private static extern void FriendsRequestFriendList();
		
		public static void RequestFriendList() { FriendsRequestFriendList(); }
		
		[DllImport("GalaxyPlugin")]
		private static extern int FriendsGetFriendCount();
		public static int GetFriendCount() { return FriendsGetFriendCount(); }
		
		[DllImport("GalaxyPlugin")]
		private static extern ulong FriendsGetFriendByIndex(int friendIndex);
		public static ulong GetFriendByIndex(int friendIndex) { return FriendsGetFriendByIndex(friendIndex); }
		
		[DllImport("GalaxyPlugin")]
		private static extern void FriendsSetRichPresence(IntPtr key, IntPtr value);
		
		/// <summary>
		/// Logs through UnityEngine.Debug, because this file imports UnityEngine rather than Util.
		/// It then passes key and value as separate unmanaged ANSI copies.
		/// </summary>
		public static void SetRichPresence(string key, string value)
		{
			Debug.Log(string.Format("SetRichPresence key: {0} value: {1}", key, value));
			IntPtr unmanagedKey = Marshal.StringToHGlobalAnsi(key);
			IntPtr unmanagedValue = Marshal.StringToHGlobalAnsi(value);
			FriendsSetRichPresence(unmanagedKey, unmanagedValue);
		}
		
		[DllImport("GalaxyPlugin")]
		private static extern void FriendsDeleteRichPresence(IntPtr key);
		public static void DeleteRichPresence(string key)
		{
			Debug.Log(string.Format("DeleteRichPresence key: {0}", key));
            IntPtr unmanagedKey = Marshal.StringToHGlobalAnsi(key);
			FriendsDeleteRichPresence(unmanagedKey);
		}
		
		[DllImport("GalaxyPlugin")]
		private static extern void FriendsClearRichPresence();
		public static void ClearRichPresence() 
		{
			Debug.Log(string.Format("ClearRichPresence"));
            FriendsClearRichPresence();
		}

		[DllImport("GalaxyPlugin")]
		private static extern void FriendsShowOverlayInviteDialog(IntPtr connectionString);
		
		public static void ShowOverlayInviteDialog(string connectionString)
		{
			IntPtr unmanagedConnectionString = Marshal.StringToHGlobalAnsi(connectionString);
			FriendsShowOverlayInviteDialog(unmanagedConnectionString);
		}


	};
};
