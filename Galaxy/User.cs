/*
 * Wraps the user functions of the native GalaxyPlugin library: sign-in variants, signed-in and
 * logged-on checks, the Galaxy ID, keyed user data and encrypted app tickets. Strings go to native
 * code as unmanaged ANSI copies and come back through Marshal.PtrToStringAnsi. Byte arrays are
 * copied into unmanaged blocks sized to the array, passed with an explicit length and released in
 * a finally block. GetEncryptedAppTicket reverses this by copying a native-filled buffer into a
 * managed array. Callbacks for authentication, user data, ticket and operational state events are
 * registered through the Bind externs.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Galaxy
{
	public class User
	{
		/// <summary>
		/// Values are implicit and sequential from 0, so FAILURE_REASON_NO_LICENSE is 4; inserting
		/// a member shifts every later value.
		/// </summary>
		public enum FailureReason
		{
			FAILURE_REASON_UNDEFINED = 0,
			FAILURE_REASON_GALAXY_CLIENT_NOT_AVAILABLE,
			FAILURE_REASON_GALAXY_CLIENT_NOT_SIGNED_IN,
			FAILURE_REASON_CONNECTION_FAILURE,
			FAILURE_REASON_NO_LICENSE,
			FAILURE_REASON_INVALID_CREDENTIALS,
		};

		[DllImport("GalaxyPlugin")]
		public static extern void BindAuthListener(GalaxyCallback onSucces, GalaxyAuthFailureCallback onFailure, GalaxyCallback onLost);
		
		[DllImport("GalaxyPlugin")]
		public static extern void BindUserDataListener(GalaxyCallback onUserDataUpdatedCallback);
		
		[DllImport("GalaxyPlugin")]
		public static extern void BindEncryptedAppTicketListener(GalaxyCallback onSuccess, GalaxEncryptedAppTicketRetrieveFailureCallback onFailure);
		
		[DllImport("GalaxyPlugin")]
		public static extern void BindOperationalStateChangeListener(GalaxyOperationalStateChangedCallback onOperationalStateChanged);
		
		[DllImport("GalaxyPlugin")]
		private static extern void UserSignIn(IntPtr username, IntPtr password);
		
		public static void SignIn(string username, string password)
		{
			IntPtr unmanagedUsername = Marshal.StringToHGlobalAnsi(username);
			IntPtr unmanagedPassowrd = Marshal.StringToHGlobalAnsi(password);
			
			UserSignIn(unmanagedUsername, unmanagedPassowrd);
		}
		
		[DllImport("GalaxyPlugin")]
		private static extern void UserSignInSteam(IntPtr steamAppTicket, int steamAppTicketLength, IntPtr personaName);
		
		/// <summary>
		/// Passes the ticket length separately because the copied block is raw bytes with no
		/// terminator. A null array throws at steamAppTicket.Length before anything is allocated.
		/// </summary>
		public static void SignInSteam(byte[] steamAppTicket, string personaName)
		{
			IntPtr unmanagedTicket = Marshal.AllocHGlobal(steamAppTicket.Length);
			IntPtr unmanagedPersonaName = Marshal.StringToHGlobalAnsi(personaName);
			
			try
			{
				// Copy the array to unmanaged memory.
				Marshal.Copy(steamAppTicket, 0, unmanagedTicket, steamAppTicket.Length);
			
				UserSignInSteam(unmanagedTicket, steamAppTicket.Length, unmanagedPersonaName);
			}
			finally
			{
				// Free the unmanaged memory.
				Marshal.FreeHGlobal(unmanagedTicket);
			}
		}
		
		[DllImport("GalaxyPlugin")]
		private static extern void UserSignInGog();
		
		/// <summary>
		/// Parameterless overload that takes no credentials and only forwards to UserSignInGog.
		/// </summary>
		public static void SignIn()
		{
			UserSignInGog();
		}
		
		[DllImport("GalaxyPlugin")]
		private static extern bool UserSignedIn();

		public static bool SignedIn() { return UserSignedIn(); }
		
		[DllImport("GalaxyPlugin")]
		private static extern ulong UserGetGalaxyID();
		
		public static ulong GetGalaxyID() { return UserGetGalaxyID(); }
		
		[DllImport("GalaxyPlugin")]
		private static extern void UserRequestUserData();
		
		public static void RequestUserData() { UserRequestUserData(); }
		
		[DllImport("GalaxyPlugin")]
		private static extern IntPtr UserGetUserData(IntPtr key);
		
		/// <summary>
		/// Shares its name with the parameterless RequestUserData, but reads a single value for key
		/// through UserGetUserData and returns it directly.
		/// </summary>
		public static string RequestUserData(string key)
		{
			IntPtr unmanagedKey = Marshal.StringToHGlobalAnsi(key);
			return Marshal.PtrToStringAnsi(UserGetUserData(unmanagedKey));
		}
		
		[DllImport("GalaxyPlugin")]
		private static extern void UserSetUserData(IntPtr key, IntPtr value);
		
		/// <summary>
		/// Kept apart from the private extern of the same name because this overload takes strings
		/// and the extern takes IntPtr values.
		/// </summary>
		public static void UserSetUserData(string key, string value)
		{
			IntPtr unmanagedKey = Marshal.StringToHGlobalAnsi(key);
			IntPtr unmanagedValue = Marshal.StringToHGlobalAnsi(value);
			
			UserSetUserData(unmanagedKey, unmanagedValue);
		}
		
		[DllImport("GalaxyPlugin")]
		private static extern int UserGetUserDataCount();
		
		public static int GetUserDataCount() { return UserGetUserDataCount(); }
		
		[DllImport("GalaxyPlugin")]
		private static extern bool UserGetUserDataByIndex(int index, StringBuilder key, int keyLength, StringBuilder value, int valueLength);
		
		/// <summary>
		/// Both buffers have capacity 2048, and that same number is passed as the limit, so native
		/// code may write up to 2048 characters into each. Key and value are overwritten from the
		/// buffers whether or not result is true.
		/// </summary>
		public static bool GetLobbyDataByIndex(int index, ref string key, ref string value)
		{
			const int dataBufferLength = 2048;
			StringBuilder keyBuffer = new StringBuilder(dataBufferLength);
			StringBuilder valueBuffer = new StringBuilder(dataBufferLength);
			bool result = UserGetUserDataByIndex(index, keyBuffer, dataBufferLength, valueBuffer, dataBufferLength);
			
			key = keyBuffer.ToString();
			value = valueBuffer.ToString();
				
			return result;
		}
		
		[DllImport("GalaxyPlugin")]
		private static extern void UserDeleteUserData(IntPtr key);
		
		public static void DeleteUserData(string key)
		{
			IntPtr unmanagedKey = Marshal.StringToHGlobalAnsi(key);
			UserDeleteUserData(unmanagedKey);
		}
		
		[DllImport("GalaxyPlugin")]
		private static extern bool UserIsLoggedOn();
		
		public static bool IsLoggedOn() { return UserIsLoggedOn(); }


		public class IEncryptedAppTicketListener
		{
			public enum FailureReason
			{
				FAILURE_REASON_UNDEFINED = 0,
			};
		};

		[DllImport("GalaxyPlugin")]
		private static extern void UserRequestEncryptedAppTicket(IntPtr data, int dataSize);
		
		/// <summary>
		/// Uses the same copy-then-free pattern as SignInSteam. The block holds exactly data.Length
		/// bytes and is released even if the native call throws.
		/// </summary>
		public static void RequestEncryptedAppTicket(byte[] data)
		{
			IntPtr unmanagedData = Marshal.AllocHGlobal(data.Length);
			
			try
			{
				// Copy the array to unmanaged memory.
				Marshal.Copy(data, 0, unmanagedData, data.Length);
			
				UserRequestEncryptedAppTicket(unmanagedData, data.Length);
			}
			finally
			{
				// Free the unmanaged memory.
				Marshal.FreeHGlobal(unmanagedData);
			}
		}
		
		[DllImport("GalaxyPlugin")]
		private static extern void UserGetEncryptedAppTicket(IntPtr encryptedAppTicket, int maxEncryptedAppTicketLength, ref int currentEncryptedAppTicketLength);
		
		// if there are problems with call not returning a ticket you should try to increase maxEncryptedAppTicketLength
		public static byte[] GetEncryptedAppTicket(int maxEncryptedAppTicketLength)
		{
			// Native code fills an unmanaged buffer of maxEncryptedAppTicketLength bytes and
			// reports the real size through the ref argument. Only that many bytes are copied out:
			// a max of 1024 with 300 reported yields a 300-byte array.
			byte[] encryptedAppTicket;

			// Starting at 0 means that if native code leaves the length untouched, an empty array
			// is returned.
			int currentEncryptedAppTicketLength = 0;
			
			IntPtr unmanagedData = Marshal.AllocHGlobal(maxEncryptedAppTicketLength);
			
			try
			{
				// must alocate buffer for ticket because in C# it's passed my reference anyway
				UserGetEncryptedAppTicket(unmanagedData, maxEncryptedAppTicketLength, ref currentEncryptedAppTicketLength);
				
				// create buffer with exact size
				encryptedAppTicket = new byte[currentEncryptedAppTicketLength];
				
				// Copy unmanaged memory to array with exact size
				Marshal.Copy(unmanagedData, encryptedAppTicket, 0, currentEncryptedAppTicketLength);
			}
			finally
			{
				// Free the unmanaged memory.
				Marshal.FreeHGlobal(unmanagedData);
			}
			
			return encryptedAppTicket;
		}
	};
};
