using System.Runtime.InteropServices;
using System.Text;
using System;
using UnityEngine;
using Galaxy;

namespace Galaxy
{
	/// <summary>
	/// Static wrapper over the plugin's lobby calls. Lobby ids travel as long, but member ids come
	/// back as UInt64, so callers cast between the two when passing a member id to the long-typed
	/// calls.
	/// </summary>
	public class Matchmaking
	{
		#region External

		/// <summary>
		/// Each Bind call hands managed delegates to native code as function pointers. The caller
		/// must keep those delegate instances referenced for as long as the plugin may invoke them,
		/// or the garbage collector can reclaim them.
		/// </summary>
		[DllImport("GalaxyPlugin")]
		public static extern void BindLobbyListListener(GalaxyLobbyListCallback onSucces, GalaxyCallback onNone, GalaxyCallback onFailure);

		[DllImport("GalaxyPlugin")]
		public static extern void BindLobbyMemberStateListener(GalaxyMemberCallback onJoin, GalaxyMemberCallback onLeft);

		[DllImport("GalaxyPlugin")]
		public static extern void BindLobbyEnteredListener(GalaxyLobbyCallback onSucces, GalaxyLobbyCallback onLobbyIsFull, GalaxyLobbyCallback onFailure);

		[DllImport("GalaxyPlugin")]
		public static extern void BindLobbyLeftListener(GalaxyLobbyCallback onLeft);

		[DllImport("GalaxyPlugin")]
		public static extern void BindLobbyCreatedListener(GalaxyLobbyCallback onSucces, GalaxyLobbyCallback onFailure);

		[DllImport("GalaxyPlugin")]
		public static extern void BindLobbyMessageListener(GalaxyMessageCallback onLobbyMessageReceived);

		[DllImport("GalaxyPlugin")]
		public static extern void BindLobbyDataListener(GalaxyMemberCallback onLobbyMemberDataChanged, GalaxyLobbyCallback onLobbDataChanged);

		[DllImport("GalaxyPlugin")]
		public static extern void BindLobbyOwnerChangeListener(GalaxyMemberCallback onLobbyOwnerChanged, GalaxyLobbyCallback onBecomeLobbyOwner);

		/// <summary>
		/// Key and value are passed as ANSI C strings, so text outside the system code page does
		/// not arrive unchanged.
		/// </summary>
		[DllImport("GalaxyPlugin")]
		private static extern void MatchmakingAddRequestLobbyListStringFilter(IntPtr keyToMatch, IntPtr valueToMatch);

		[DllImport("GalaxyPlugin")]
		private static extern void MatchmakingRequestLobbyList();

		[DllImport("GalaxyPlugin")]
		private static extern long MatchmakingGetLobbyByIndex(int index);

		[DllImport("GalaxyPlugin")]
		private static extern void MatchmakingJoinLobby(long lobbyId);

		[DllImport("GalaxyPlugin")]
		private static extern void MatchmakingCreateLobby(int maxMembers);
		
		[DllImport("GalaxyPlugin")]
		private static extern void MatchmakingLeaveLobby(long lobbyId);

		[DllImport("GalaxyPlugin")]
		private static extern int MatchmakingGetMaxNumLobbyMembers(long lobbyId);

		[DllImport("GalaxyPlugin")]
		private static extern int MatchmakingGetNumLobbyMembers(long lobbyId);

		[DllImport("GalaxyPlugin")]
		private static extern UInt64 MatchmakingGetLobbyMemberByIndex(long lobbyId, int index);

		[DllImport("GalaxyPlugin")]
		private static extern bool MatchmakingRequestLobbyData(long lobbyId);

		[DllImport("GalaxyPlugin")]
		private static extern IntPtr MatchmakingGetLobbyData(long lobbyId, IntPtr key);

		[DllImport("GalaxyPlugin")]
		private static extern bool MatchmakingSetLobbyData(long lobbyId, IntPtr key, IntPtr value);

		[DllImport("GalaxyPlugin")]
		private static extern int MatchmakingGetLobbyDataCount(long lobbyId);

		[DllImport("GalaxyPlugin")]
		private static extern bool MatchmakingGetLobbyDataByIndex(long lobbyId, int index, StringBuilder key, int keyLength, StringBuilder value, int valueLength);

		[DllImport("GalaxyPlugin")]
		private static extern bool MatchmakingDeleteLobbyData(long lobbyId, IntPtr key);

		[DllImport("GalaxyPlugin")]
		private static extern IntPtr MatchmakingGetLobbyMemberData(long lobbyId, UInt64 memberId, IntPtr key);

		[DllImport("GalaxyPlugin")]
		private static extern void MatchmakingSetLobbyMemberData(long lobbyId, IntPtr key, IntPtr value);

		[DllImport("GalaxyPlugin")]
		private static extern int MatchmakingGetLobbyMemberDataCount(long lobbyId, long memberId);

		[DllImport("GalaxyPlugin")]
		private static extern bool MatchmakingGetLobbyMemberDataByIndex(long lobbyId, long memberId, int index, StringBuilder key, int keyLength, StringBuilder value, int valueLength);

		[DllImport("GalaxyPlugin")]
		private static extern void MatchmakingDeleteLobbyMemberData(long lobbyId, IntPtr key);

		[DllImport("GalaxyPlugin")]
		private static extern long MatchmakingGetLobbyOwner(long lobbyId);

		[DllImport("GalaxyPlugin")]
		private static extern bool MatchmakingSendLobbyMessage(long lobbyId, IntPtr msg, int msgLength);

		/// <summary>
		/// Returns the number of bytes written into msg. The managed wrapper copies exactly that
		/// many bytes out of a buffer of msgLength bytes.
		/// </summary>
		[DllImport("GalaxyPlugin")]
		private static extern int MatchmakingGetLobbyMessage(long lobbyId, int messageId, ref long senderId, IntPtr msg, int msgLength);




		#endregion

		#region Lobby Management

		/// <summary>
		/// Adds a string filter that the next lobby list request must match.
		/// </summary>
		/// <param name="keyToMatch">Key the lobby data must contain.</param>
		/// <param name="valueToMatch">Value the key must have.</param>
		public static void AddRequestLobbyListStringFilter(string keyToMatch, string valueToMatch)
		{
			// Both strings are converted to unmanaged ANSI copies before the call, because the
			// native side takes raw char pointers.
			IntPtr keyPTR = Marshal.StringToHGlobalAnsi(keyToMatch);
			IntPtr valuePTR = Marshal.StringToHGlobalAnsi(valueToMatch);
			MatchmakingAddRequestLobbyListStringFilter(keyPTR, valuePTR);
		}

		/// <summary>
		/// Searches for a lobby that matches your filters.
		/// </summary>
		public static void RequestLobbyList()
		{
			MatchmakingRequestLobbyList();
		}

		/// <summary>
		/// Returns the LobbyId associated with the specified index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns>LobbyId of specified index.</returns>
		public static long GetLobbyByIndex(int index)
		{
			return MatchmakingGetLobbyByIndex(index);
		}

		/// <summary>
		/// Join a Galaxy Lobby.
		/// </summary>
		/// <param name="lobbyId">Id of the lobby which you want to join.</param>
		public static void JoinLobby(long lobbyId)
		{
			MatchmakingJoinLobby(lobbyId);
		}

		/// <summary>
		/// Create a new lobby with the specified amount of max members.
		/// </summary>
		/// <param name="maxMember"></param>
		public static void CreateLobby(int maxMember)
		{
			MatchmakingCreateLobby(maxMember);
		}

		/// <summary>
		/// Leave a Galaxy Lobby.
		/// </summary>
		/// <param name="lobbyId">Id of the lobby which you want to leave.</param>
		public static void LeaveLobby(long lobbyId)
		{
			// Logged at warning level, so every leave shows up in the player log even when
			// ordinary logging is filtered.
			Debug.LogWarning("Galaxy.Matchmaking.LeaveLobby: " + lobbyId);
			MatchmakingLeaveLobby(lobbyId);
		}


		/// <summary>
		/// Get the maximum number of members allowed in this lobby.
		/// </summary>
		/// <param name="lobbyId">Id of the lobby you want to know.</param>
		public static int GetMaxNumLobbyMembers(long lobbyId)
		{
			return MatchmakingGetMaxNumLobbyMembers(lobbyId);
		}

		/// <summary>
		/// Get the number of members currently in the lobby.
		/// </summary>
		/// <param name="lobbyId">Id of the lobby you want to know.</param>
		public static int GetNumLobbyMembers(long lobbyId)
		{
			return MatchmakingGetNumLobbyMembers(lobbyId);
		}

		/// <summary>
		/// Returns the Id associated with the specified index.
		/// </summary>
		/// <param name="lobbyId"></param>
		/// <param name="index"></param>
		/// <returns>Id of the member with the specified index.</returns>
		public static UInt64 GetLobbyMemberByIndex(long lobbyId, int index)
		{
			// The result is UInt64, while GetLobbyMemberDataCount and GetLobbyMemberDataByIndex
			// take a long member id. An unchecked cast of an id above long.MaxValue gives a
			// negative long with the same bits.
			return MatchmakingGetLobbyMemberByIndex(lobbyId, index);
		}

		/// <summary>
		/// Request all key-value pairs associated with the specified lobby to be sent via the LobbyDataChange listener.
		/// </summary>
		/// <param name="lobbyId">Id of the lobby you want the data off.</param>
		public static bool RequestLobbyData(long lobbyId)
		{
			// Returns at once. The data itself arrives later through the lobby data listener bound
			// with BindLobbyDataListener.
			return MatchmakingRequestLobbyData(lobbyId);
		}

		/// <summary>
		/// Get the value associated with the specified key for the specified lobby.
		/// </summary>
		/// <param name="lobbyId">Id of the lobby you want the data off.</param>
		/// <param name="key">Key you want the value of.</param>
		public static string GetLobbyData(long lobbyId, string key)
		{
			IntPtr keyPTR = Marshal.StringToHGlobalAnsi(key);
			IntPtr resultPTR = MatchmakingGetLobbyData(lobbyId, keyPTR);
			Marshal.FreeHGlobal(keyPTR);
			// Marshal.PtrToStringAnsi returns null for a zero pointer, so callers get null rather
			// than an empty string when the plugin returns no pointer.
			return Marshal.PtrToStringAnsi(resultPTR);
		}

		/// <summary>
		/// Set the value of the key-value pair associated with the specified key for the specified lobby.
		/// </summary>
		/// <param name="lobbyId">Id of the lobby you want to alter the data of.</param>
		/// <param name="key">Key you want to set.</param>
		/// <param name="value">Value you want to set the specified key to.</param>
		public static bool SetLobbyData(long lobbyId, string key, string value)
		{
			// Logs the full key and value on every write.
			Util.Debug.Log("Galaxy.Matchmaking.SetLobbyData key: " + key + " value:" + value);
			IntPtr keyPTR = Marshal.StringToHGlobalAnsi(key);
			IntPtr valuePTR = Marshal.StringToHGlobalAnsi(value);
			bool result = MatchmakingSetLobbyData(lobbyId, keyPTR, valuePTR);
			Marshal.FreeHGlobal(keyPTR);
			Marshal.FreeHGlobal(valuePTR);
			return result;
		}

		/// <summary>
		/// Gets the number of metadata keys set on the specified lobby.
		/// </summary>
		/// <param name="lobbyId">Id of the lobby you want to know.</param>
		public static int GetLobbyDataCount(long lobbyId)
		{
			return MatchmakingGetLobbyDataCount(lobbyId);
		}

		/// <summary>
		/// Get a key-value pair with the specified index associated with the specified lobby.
		/// </summary>
		/// <param name="lobbyId">Id of the lobby you want the data off.</param>
		/// <param name="index">Index of the key-value pair.</param>
		/// <param name="key">Receives the key of the pair.</param>
		/// <param name="value">Receives the value of the pair.</param>
		public static bool GetLobbyDataByIndex(long lobbyId, int index, ref string key, ref string value)
		{
			// Buffer capacity and the length passed to native code are the same number, 2048 for
			// both key and value. The plugin is told exactly the room each StringBuilder has.
			int LOBBY_DATA_LENGTH = 2048;
			StringBuilder keyBuilder = new StringBuilder(LOBBY_DATA_LENGTH);
			StringBuilder valueBuilder = new StringBuilder(LOBBY_DATA_LENGTH);
			bool success = MatchmakingGetLobbyDataByIndex(lobbyId, index, keyBuilder, LOBBY_DATA_LENGTH, valueBuilder, LOBBY_DATA_LENGTH);

			// Key and value are assigned even when success is false, so on failure they hold
			// whatever the buffers contain, possibly empty strings.
			key = keyBuilder.ToString();
			value = valueBuilder.ToString();
			return success;
		}

		/// <summary>
		/// Delete a key-value pair from the specified lobbies metadata.
		/// </summary>
		/// <param name="lobbyId"></param>
		/// <param name="key"></param>
		public static bool DeleteLobbyData(long lobbyId, string key)
		{
			IntPtr keyPTR = Marshal.StringToHGlobalAnsi(key);
			return MatchmakingDeleteLobbyData(lobbyId, keyPTR);
		}

		/// <summary>
		/// Get the metadata associated with the specified key for the specified lobby and member of that lobby.
		/// </summary>
		/// <param name="lobbyId">Id of the lobby you want the data of.</param>
		/// <param name="memberId">Id of the member you want the data of.</param>
		/// <param name="key">Key you want the value off.</param>
		public static string GetLobbyMemberData(long lobbyId, UInt64 memberId, string key)
		{
			IntPtr keyPTR = Marshal.StringToHGlobalAnsi(key);
			IntPtr resultPTR = MatchmakingGetLobbyMemberData(lobbyId, memberId, keyPTR);
			Marshal.FreeHGlobal(keyPTR);
			// As with GetLobbyData, a zero pointer from the plugin becomes null here.
			return Marshal.PtrToStringAnsi(resultPTR);
		}

		/// <summary>
		/// Set the metadata of the key-value pair associated with the specified key for the
		/// current member of the specified Lobby.
		/// </summary>
		/// <param name="lobbyId">Id of the lobby you want to alter the data of.</param>
		/// <param name="key">Key you want to set the value of.</param>
		/// <param name="value">Value you want to set the specified key to.</param>
		public static void SetLobbyMemberData(long lobbyId, string key, string value)
		{
			IntPtr keyPTR = Marshal.StringToHGlobalAnsi(key);
			IntPtr valuePTR = Marshal.StringToHGlobalAnsi(value);

			MatchmakingSetLobbyMemberData(lobbyId, keyPTR, valuePTR);
			Marshal.FreeHGlobal(keyPTR);
			Marshal.FreeHGlobal(valuePTR);
		}

		/// <summary>
		/// Get the number of different lobby member data key-value pairs set for the specified player in the specified lobby.
		/// </summary>
		/// <param name="lobbyId">Id of the lobby you want to know.</param>
		/// <param name="memberId">Id of the member of the lobby you want to know.</param>
		public static int GetLobbyMemberDataCount(long lobbyId, long memberId)
		{
			return MatchmakingGetLobbyMemberDataCount(lobbyId, memberId);
		}

		/// <summary>
		/// Get a key-value pair with the specified index associated with the specified lobby.
		/// </summary>
		/// <param name="lobbyId">Id of the lobby you want the data off.</param>
		/// <param name="memberId">Id of the member you want the data of.</param>
		/// <param name="index">Index of the key-value pair.</param>
		/// <param name="key">Receives the key of the pair.</param>
		/// <param name="value">Receives the value of the pair.</param>
		public static bool GetLobbyMemberDataByIndex(long lobbyId, long memberId, int index, ref string key, ref string value)
		{
			// Same 2048-character limit as lobby data, applied separately to key and value.
			int LOBBY_MEMBER_DATA_LENGTH = 2048;
			StringBuilder keyBuilder = new StringBuilder(LOBBY_MEMBER_DATA_LENGTH);
			StringBuilder valueBuilder = new StringBuilder(LOBBY_MEMBER_DATA_LENGTH);

			bool success = MatchmakingGetLobbyMemberDataByIndex(lobbyId, memberId, index, keyBuilder,
				LOBBY_MEMBER_DATA_LENGTH, valueBuilder, LOBBY_MEMBER_DATA_LENGTH);

			// The out strings are written regardless of success. Check the return value before
			// trusting them.
			key = keyBuilder.ToString();
			value = valueBuilder.ToString();
			return success;
		}

		/// <summary>
		/// Delete a key-value pair from the specified lobby's metadata associated with the local player.
		/// </summary>
		/// <param name="lobbyId"></param>
		/// <param name="key"></param>
		public static void DeleteLobbyMemberData(long lobbyId, string key)
		{
			IntPtr keyPTR = Marshal.StringToHGlobalAnsi(key);
			MatchmakingDeleteLobbyMemberData(lobbyId, keyPTR);
		}

		/// <summary>
		/// Get the owner of the lobby.
		/// </summary>
		/// <param name="lobbyId">Id of the lobby you want to know.</param>
		public static long GetLobbyOwner(long lobbyId)
		{
			return MatchmakingGetLobbyOwner(lobbyId);
		}

		#endregion

		#region Lobby Messaging

		/// <summary>
		/// Send a lobby message to members of the specified lobby.
		/// </summary>
		/// <param name="lobbyId">Id of the lobby you want to send a message too.</param>
		/// <param name="data">Content of the message.</param>
		public static bool SendLobbyMessage(long lobbyId, byte[] data)
		{
			// A null array throws NullReferenceException here, before any unmanaged memory is
			// allocated. An empty array allocates a zero-byte block and sends length 0.
			IntPtr dataPtr = Marshal.AllocHGlobal(data.Length);
			bool sent = false;
			try
			{
				// The managed bytes are copied into unmanaged memory because the native call takes
				// a raw pointer and length. Managed arrays can move during garbage collection.
				Marshal.Copy(data, 0, dataPtr, data.Length);
				// The buffer is freed as soon as this call returns, so the plugin must finish with
				// the pointer before returning.
				sent = MatchmakingSendLobbyMessage(lobbyId, dataPtr, data.Length);
			}
			finally
			{
				// always free DLL memory
				Marshal.FreeHGlobal(dataPtr);
			}

			return sent;
		}

		/// <summary>
		/// Reads one lobby message into a buffer of msgLength bytes and returns a right-sized copy.
		/// Example: msgLength 1024 and a 40-byte message give a 40-element array. The byte count
		/// from native code must not exceed msgLength, because Marshal.Copy reads that many bytes
		/// from the buffer.
		/// </summary>
		public static byte[] GetLobbyMessage(long lobbyId, int messageId, ref long senderId, int msgLength)
		{
			IntPtr msgPtr = Marshal.AllocHGlobal(msgLength);
			byte[] outMsg;

			try
			{
				int msgsize = MatchmakingGetLobbyMessage(lobbyId, messageId, ref senderId, msgPtr, msgLength);
				// The array is sized by the returned count, not by msgLength. A count of 0 yields
				// an empty array.
				outMsg = new byte[msgsize];
				Marshal.Copy(msgPtr, outMsg, 0, msgsize);
			}
			finally
			{
				// Always free DLL memory
				Marshal.FreeHGlobal(msgPtr);
			}

			return outMsg;
		}

		#endregion
	}

	/// <summary>
	/// Static wrapper over the plugin's peer-to-peer packet and ping calls.
	/// </summary>
	public class Networking
	{
		#region External

		[DllImport("GalaxyPlugin")]
		public static extern void BindNetworkingListener(GalaxyP2PPacketCallback onPacketAvailable);

		[DllImport("GalaxyPlugin")]
		public static extern void BindServerNetworkingListener(GalaxyP2PPacketCallback onPacketAvailable);

		/// <summary>
		/// sendType crosses the boundary as the enum's integer value, and channel defaults to 0
		/// when omitted.
		/// </summary>
		[DllImport("GalaxyPlugin")]
		private static extern bool NetworkingSendP2PPacket(ulong galaxyId, IntPtr data, int dataLen, P2PSendType sendType, byte channel = 0);

		[DllImport("GalaxyPlugin")]
		private static extern bool NetworkingPeekP2PPacket(IntPtr dest, int destSize, ref int outMsgSize, ref long senderId, byte channel = 0);

		[DllImport("GalaxyPlugin")]
		private static extern int NetworkingGetPingWith(long galaxyId);
		#endregion

		/// <summary>
		/// Same copy-then-free pattern as SendLobbyMessage. data must be non-null, and the plugin
		/// must not keep the pointer after returning.
		/// </summary>
		public static bool SendP2PPacket(ulong galaxyId, byte[] data, P2PSendType sendType, byte channel = 0)
		{
			IntPtr dataPtr = Marshal.AllocHGlobal(data.Length);
			bool sent = false;
			try
			{
				Marshal.Copy(data, 0, dataPtr, data.Length);
				sent = NetworkingSendP2PPacket(galaxyId, dataPtr, data.Length, sendType, channel);
			}
			finally
			{
				// always free DLL memory
				Marshal.FreeHGlobal(dataPtr);
			}

			return sent;
		}

		/// <summary>
		/// destSize is the largest packet accepted. The result is trimmed to the size the plugin
		/// reports.
		/// </summary>
		public static byte[] PeekP2PPacket(
			int destSize, ref long senderId, byte channel = 0)
		{
			// Starts at 0, so if the plugin leaves the size untouched the method returns an empty
			// array. The boolean result of the peek is not checked.
			int outMsgSize = 0;
			IntPtr msgPtr = Marshal.AllocHGlobal(destSize);
			byte[] outMsg;
			try
			{
				// senderId is filled by reference and is only meaningful when a packet was
				// actually read.
				NetworkingPeekP2PPacket(msgPtr, destSize, ref outMsgSize, ref senderId, channel);
				outMsg = new byte[outMsgSize];
				Marshal.Copy(msgPtr, outMsg, 0, outMsgSize);
			}
			finally
			{
				// Always free DLL memory
				Marshal.FreeHGlobal(msgPtr);
			}

			return outMsg;
		}

		public static int GetPingWith(long galaxyId)
		{
			return NetworkingGetPingWith(galaxyId);
		}

		/// <summary>
		/// The plugin receives these by integer value: UNRELIABLE is 0 and RELIABLE is 1.
		/// Reordering or inserting members changes what is sent.
		/// </summary>
		public enum P2PSendType
		{
			/** Send a message unreliably. No guarantees. */
			UNRELIABLE,

			/** Send a message reliably - messsages are guaranteed to arrive */
			RELIABLE,
		}
	}

	/// <summary>
	/// Wrapper over stats, achievements and leaderboards. All members are static, so the public
	/// constructor has no effect on them.
	/// </summary>
	public class Stats
	{
		public Stats(){}
		#region External

		[DllImport("GalaxyPlugin")]
		public static extern void BindUserStatsAndAchievementsRetrieveListener(GalaxyUserCallback onSuccess,
			GalaxyUserStatsAndAchievementsRetrieveFailureCallback onFailure);

		[DllImport("GalaxyPlugin")]
		public static extern void BindStatsAndAchievementsStoreListener(GalaxyCallback onSuccess,
			GalaxyUserStatsAndAchievementsStoreFailureCallback onFailure);

		[DllImport("GalaxyPlugin")]
		public static extern void BindAchievementChangeListener(GalaxyAchievementUnlockedCallback onAchievementUnlocked);

		[DllImport("GalaxyPlugin")]
		public static extern void BindLeaderboardsRetrieveListener(GalaxyCallback onSuccess, GalaxyLeaderboardsRetrieveFailureCallback onFailure);

		[DllImport("GalaxyPlugin")]
		public static extern void BindLeaderboardEntriesRetrieveListener(GalaxyLeaderboardEntriesRetrieveSuccessCallback onSuccess, GalaxyLeaderboardEntriesRetrieveFailureCallback onFailure);

		[DllImport("GalaxyPlugin")]
		public static extern void BindLeaderboardScoreUpdateListener(GalaxyLeaderboardScoreUpdateSuccessCallback onSuccess, GalaxyLeaderboardScoreUpdateFailureCallback onFailure);

		[DllImport("GalaxyPlugin")]
		private static extern void StatsRequestUserStatsAndAchievements(ulong userID);

		[DllImport("GalaxyPlugin")]
		private static extern int StatsGetStatInt(IntPtr name, ulong userID);

		[DllImport("GalaxyPlugin")]
		private static extern float StatsGetStatFloat(IntPtr name, ulong userID);

		[DllImport("GalaxyPlugin")]
		private static extern void StatsSetStatInt(IntPtr name, int value);

		[DllImport("GalaxyPlugin")]
		private static extern void StatsSetStatFloat(IntPtr name, float value);

		[DllImport("GalaxyPlugin")]
		private static extern void StatsUpdateAvgRateStat(IntPtr name, float countThisSession, double sessionLength);

		/// <summary>
		/// unlocked and unlockTime are written through by reference, so callers pass initialised
		/// variables whose values are replaced.
		/// </summary>
		[DllImport("GalaxyPlugin")]
		private static extern void StatsGetAchievement(IntPtr name, ref bool unlocked, ref uint unlockTime, ulong userID);

		[DllImport("GalaxyPlugin")]
		private static extern void StatsSetAchievement(IntPtr name);

		[DllImport("GalaxyPlugin")]
		private static extern void StatsClearAchievement(IntPtr name);

		[DllImport("GalaxyPlugin")]
		private static extern void StatsStoreStatsAndAchievements();

		[DllImport("GalaxyPlugin")]
		private static extern void StatsResetStatsAndAchievements();

		[DllImport("GalaxyPlugin")]
		private static extern IntPtr StatsGetAchievementDisplayName(IntPtr name);

		[DllImport("GalaxyPlugin")]
		private static extern IntPtr StatsGetAchievementDescription(IntPtr name);

		[DllImport("GalaxyPlugin")]
		private static extern bool StatsIsAchievementVisible(IntPtr name);

		[DllImport("GalaxyPlugin")]
		private static extern void StatsRequestLeaderboards();

		[DllImport("GalaxyPlugin")]
		private static extern IntPtr StatsGetLeaderboardDisplayName(IntPtr name);

		/// <summary>
		/// The native return value is read directly as this enum, so the enum's integer values must
		/// match the plugin's numbering.
		/// </summary>
		[DllImport("GalaxyPlugin")]
		private static extern LeaderboardSortMethod StatsGetLeaderboardSortMethod(IntPtr name);

		[DllImport("GalaxyPlugin")]
		private static extern LeaderboardDisplayType StatsGetLeaderboardDisplayType(IntPtr name);

		[DllImport("GalaxyPlugin")]
		private static extern void StatsRequestLeaderboardEntriesGlobal(IntPtr name, uint rangeStart, uint rangeEnd);

		[DllImport("GalaxyPlugin")]
		private static extern void StatsRequestLeaderboardEntriesAroundUser(IntPtr name, uint countBefore, uint countAfter, ulong userID);

		/// <summary>
		/// The user array is marshaled as a pointer to its first element, and its length is passed
		/// separately.
		/// </summary>
		[DllImport("GalaxyPlugin")]
		private static extern void StatsRequestLeaderboardEntriesForUsers(IntPtr name, ulong[] userArray, uint userArraySize);

		[DllImport("GalaxyPlugin")]
		private static extern void StatsGetRequestedLeaderboardEntry(uint index, ref uint rank, ref int score, ref ulong userID);

		/// <summary>
		/// forceUpdate defaults to false when omitted.
		/// </summary>
		[DllImport("GalaxyPlugin")]
		private static extern void StatsSetLeaderboardScore(IntPtr name, int score, bool forceUpdate = false);

		#endregion

		#region Stats

		/// <summary>
		/// Returns immediately. Results arrive through the listener bound with
		/// BindUserStatsAndAchievementsRetrieveListener.
		/// </summary>
		public static void RequestUserStatsAndAchievements(ulong userID)
		{
			StatsRequestUserStatsAndAchievements(userID);
		}

		/// <summary>
		/// Will return the current value for the given stat, if it is an "Integer" type stat.
		/// If it is actually a Boolean stat type, then 1 will indicate true
		/// </summary>
		public static int GetStatInt(string name, ulong userID)
		{
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			int result = StatsGetStatInt(namePTR, userID);
			Marshal.FreeHGlobal(namePTR);
			return result;
		}

		public static float GetStatFloat(string name, ulong userID)
		{
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			float result = StatsGetStatFloat(namePTR, userID);
			Marshal.FreeHGlobal(namePTR);
			return result;
		}

		public static void SetStatInt(string name, int value)
		{
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			StatsSetStatInt(namePTR, value);
			Marshal.FreeHGlobal(namePTR);
		}

		public static void SetStatFloat(string name, float value)
		{
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			StatsSetStatFloat(namePTR, value);
			Marshal.FreeHGlobal(namePTR);
		}

		/// <summary>
		/// Utility method to simplify updating automatic rate stats.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="countThisSession"></param>
		/// <param name="sessionLength"></param>
		public static void UpdateAvgRateStat(string name, float countThisSession, double sessionLength)
		{
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			StatsUpdateAvgRateStat(namePTR, countThisSession, sessionLength);
		}

		/// <summary>
		///   <para> Retrieves the given user's state and unlock time for a specific achievement.
		/// </para>
		/// </summary>
		public static void GetAchievement(string name, ref bool unlocked, ref uint unlockTime, ulong userID)
		{
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			StatsGetAchievement(namePTR, ref unlocked, ref unlockTime, userID);
			Marshal.FreeHGlobal(namePTR);
		}

		/// <summary>
		///   <para> Grants the current user an achievement, but does not yet commit the state of the achievement to Galaxy.
		/// 
		/// This method sends out an unlock notification via the "unlock listener" (BindAchievementChangeListener)
		/// </para>
		/// </summary>
		public static void SetAchievement(string name)
		{
			// Changes only local state until StoreStatsAndAchievements is called.
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			StatsSetAchievement(namePTR);
		}

		/// <summary>
		/// Clear the achievement
		/// </summary>
		/// <param name="name"></param>
		public static void ClearAchievement(string name)
		{
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			StatsClearAchievement(namePTR);

		}

		/// <summary>
		/// Store stats and achievements on the server.
		/// 
		/// </summary>
		public static void StoreStatsAndAchievements()
		{
			// Completion or failure is reported through BindStatsAndAchievementsStoreListener.
			StatsStoreStatsAndAchievements();
		}

		/// <summary>
		/// Reset stats and achievements.
		/// </summary>
		public static void ResetStatsAndAchievements()
		{
			StatsResetStatsAndAchievements();
		}

		public static string GetAchievementDisplayName(string name)
		{
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			IntPtr resultPTR = StatsGetAchievementDisplayName(namePTR);
			Marshal.FreeHGlobal(namePTR);
			return Marshal.PtrToStringAnsi(resultPTR);
		}

		public static string GetAchievementDescription(string name)
		{
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			IntPtr resultPTR = StatsGetAchievementDescription(namePTR);
			return Marshal.PtrToStringAnsi(resultPTR);
		}

		public static bool IsAchievementVisible(string name)
		{
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			return StatsIsAchievementVisible(namePTR);
		}

		#endregion

		#region Leaderboards

		/// <summary>
		/// Leaderboard definitions arrive through BindLeaderboardsRetrieveListener.
		/// </summary>
		public static void RequestLeaderboards()
		{
			StatsRequestLeaderboards();
		}

		public static string GetLeaderboardDisplayName(string name)
		{
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			IntPtr resultPTR = StatsGetLeaderboardDisplayName(namePTR);
			return Marshal.PtrToStringAnsi(resultPTR);
		}

		public static LeaderboardSortMethod GetLeaderboardSortMethod(string name)
		{
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			return StatsGetLeaderboardSortMethod(namePTR);
		}

		public static LeaderboardDisplayType GetLeaderboardDisplayType(string name)
		{
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			return StatsGetLeaderboardDisplayType(namePTR);
		}


		/// <summary>
		/// rangeStart and rangeEnd are unsigned, so a negative int cast in becomes a very large
		/// value.
		/// </summary>
		public static void RequestLeaderboardEntriesGlobal(string name, uint rangeStart, uint rangeEnd)
		{
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			StatsRequestLeaderboardEntriesGlobal(namePTR, rangeStart, rangeEnd);
		}

		public static void RequestLeaderboardEntriesAroundUser(string name, uint countBefore, uint countAfter, ulong userID)
		{
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			StatsRequestLeaderboardEntriesAroundUser(namePTR, countBefore, countAfter, userID);
		}

		public static void RequestLeaderboardEntriesForUsers(string name, ulong[] userArray)
		{
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			// A null userArray throws NullReferenceException at Length, after the name has already
			// been converted.
			StatsRequestLeaderboardEntriesForUsers(namePTR, userArray, (uint)userArray.Length);
		}

		/// <summary>
		/// Reads from the most recent entries request. index is counted within that result set.
		/// </summary>
		public static void GetRequestedLeaderboardEntry(uint index, ref uint rank, ref int score, ref ulong userID)
		{
			StatsGetRequestedLeaderboardEntry(index, ref rank, ref score, ref userID);
		}

		public static void SetLeaderboardScore(string name, int score, bool forceUpdate = false)
		{
			IntPtr namePTR = Marshal.StringToHGlobalAnsi(name);
			StatsSetLeaderboardScore(namePTR, score, forceUpdate);
		}
		#endregion

		#region Enums

		public enum FailureReason
		{
			FAILURE_REASON_UNDEFINED = 0
		}
		/// <summary>
		/// Matched by integer value to the plugin's numbering: NONE 0, NUMBER 1, TIME_SECONDS 2,
		/// TIME_MILLISECONDS 3. Do not reorder.
		/// </summary>
		public enum LeaderboardDisplayType
		{
			/** No number display for leaderboard entries */
			LEADERBOARD_DISPLAY_TYPE_NONE,

			/** Just the scores are displayed. */
			LEADERBOARD_DISPLAY_TYPE_NUMBER,

			/** Scores are time in seconds. */
			LEADERBOARD_DISPLAY_TYPE_TIME_SECONDS,

			/** Scores are time in milliseconds. */
			LEADERBOARD_DISPLAY_TYPE_TIME_MILLISECONDS,
		}
		/// <summary>
		/// Matched by integer value: NONE 0, ASCENDING 1, DESCENDING 2. Do not reorder.
		/// </summary>
		public enum LeaderboardSortMethod
		{
			/** No sort order for leaderboard entries */
			LEADERBOARD_SORT_METHOD_NONE,

			/** Top-score is lowest number. */
			LEADERBOARD_SORT_METHOD_ASCENDING,

			/** Top-score is highest number. */
			LEADERBOARD_SORT_METHOD_DESCENDING,
		}
		#endregion
	}
}
