/*
 * Wraps a matchmaking and networking API in a Unity singleton component. Authenticate initializes
 * the API and signs in. QuickMatch or PrivateMatch then go through SetupMatch, which binds static
 * lobby callbacks and either requests a filtered lobby list or joins the lobby named by an invite
 * connection string. The static callbacks reach the component through Get: they join listed
 * lobbies one at a time, create a lobby when none are left, publish game parameters as lobby data,
 * and poll VerifyMatchmakingStatus until members vote or the lobby fills. LateUpdate pumps API
 * callbacks each frame under the same lock SetupMatch takes, and peer bytes arrive through
 * receivedMessage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;
using Debug = Util.Debug;

namespace Galaxy {
	public class RemoteController: MonoBehaviour {
		public event System.Action authenticationSucessful;
		public event System.Action authenticationFailed;
		/// <summary>
		/// Raised from VerifyLobbyState once the lobby data reads IN_GAME, carrying the list built
		/// by GetLobbyMembers.
		/// </summary>
		public event System.Action<List<Member>> matchmakingSucessful;

		/// <summary>
		/// Raised with true when two or more members are present, the lobby is not full, votes are
		/// short of the threshold and the local player has not voted yet; raised with false when
		/// alone or when the game is about to start.
		/// </summary>
		public event System.Action<bool> onMatchmakingReadyChange;

		public event System.Action matchmakingJoin;

		public event System.Action matchmakingCreate;

		public event System.Action matchmakingStart;

		public event System.Action matchmakingFailed;

		/// <summary>
		/// Raised for a friend's join request with the raw connection string; joiningLobbyId is
		/// already set, and passing the string to PrivateMatch joins that lobby directly.
		/// </summary>
		public event System.Action<string> inviteReceived;

		public event System.Action<ulong> playerDisconnected;

		/// <summary>
		/// Raised from OnLobbyMemberDataChange for any member data change in the current lobby, not
		/// from the member join callback.
		/// </summary>
		public event System.Action<ulong> playerConnected;

		public event System.Action disconnected;

		public event System.Action joiningFailed;

		/// <summary>
		/// Carries the sender id as a decimal string and the payload, from both lobby messages and
		/// P2P packets.
		/// </summary>
		public event System.Action<string,byte[]> receivedMessage;

		public const uint appID = 0;
		/// <summary>
		/// Lobby capacity passed to CreateLobby; reaching it starts the game without waiting for
		/// votes.
		/// </summary>
		const int maxMembers = 4;

		const string userName = "nick";
		const	string gameNameKey = "token";
		/// <summary>
		/// Member data key; any non-empty value under it counts as one start vote in
		/// GetLobbyMemberStartVotes.
		/// </summary>
		const string userStartVote = "startVote";
		const string userStartVoteValue = "GO";
		const string protocoleVersionKey = "PV";
		/// <summary>
		/// Published in lobby data and used as a list filter, so only clients reporting the same
		/// version string find each other.
		/// </summary>
		string protocoleVersionValue => UtilsSingleton.Get.PROTOCOLE_VERSION;

		/// <summary>
		/// A connection string is this prefix followed by the decimal lobby id, e.g. lobby 42 gives
		/// "connect-lobby-42".
		/// </summary>
		public const string ConnectionStringPrefix = "connect-lobby-";

		static RemoteController instance;

		public static RemoteController Get => instance;

		/// <summary>
		/// Shared by LateUpdate and SetupMatch so listener binding and lobby requests do not run
		/// while ProcessData is dispatching callbacks.
		/// </summary>
		static object _lock = new object();

		/// <summary>
		/// Starts true; SetupMatch clears it and Disconnect sets it. Lobby callbacks that arrive
		/// while it is true either leave the lobby or do nothing.
		/// </summary>
		bool disconected = true;

		/// <summary>
		/// Zero means no lobby; IsConnected and the lobby callbacks test against it.
		/// </summary>
		long currentLobbyId = 0;

		const string numberOfPlayersKey = "NP";
		const string questGoalKey = "QG";
		const string timeLimitKey = "TL";

		[System.Serializable]
		public class Member {
			public ulong   id;
			public string name;

			public override string ToString() {
				return string.Format( "<Member> Id: {0}, Name: {1}", id, name );
			}
		}

		/// <summary>
		/// Written to lobby data by name under the key "LobbyState" and read back with Enum.Parse.
		/// IN_GAME is 18, that is CLOSED | GAME, so it lacks the OPEN bit; OPEN_PUBLIC is 5 and
		/// OPEN_PRIVATE is 9.
		/// </summary>
		enum LobbyState {
			OPEN = 1,
			CLOSED = 2,
			PUBLIC = 4,
			PRIVATE = 8,
			GAME = 16,
			IN_GAME = 18,
			OPEN_PUBLIC = OPEN | PUBLIC,
			OPEN_PRIVATE = OPEN | PRIVATE,
		}

		/// <summary>
		/// Keeps the first instance as the singleton; later copies destroy their GameObject, so the
		/// static callbacks always act on the first.
		/// </summary>
		void Awake() {
			if( instance == null ) {
				instance = this;
			} else {
				UnityEngine.Debug.LogWarning(string.Format("Duplicated singleton: {0} on: {1}", instance, this));
				Destroy( gameObject );
			}
		}

		LobbyState lobbyState = LobbyState.OPEN;

		string gameName;

		bool isLobbyOwner;

		[Serializable]
		public struct GameParams {
			public int   numberOfPlayers;
			public int   questGoal;
			public float timeLimit;
		}

		public GameParams gameParams;

		/// <summary>
		/// Seconds between status polls while the local player is alone in the lobby.
		/// </summary>
		public float matchmakingWaitTime = 5;

		/// <summary>
		/// Lobby ids from the latest list request; JoinLobby dequeues one per attempt, so a failed
		/// or full lobby moves on to the next, and an empty queue creates a lobby.
		/// </summary>
		Queue<long> requestedLobbyList = new Queue<long>();

		/// <summary>
		/// Set when a matchmaking join lands in a lobby already IN_GAME; OnLobbyLeft then restarts
		/// the same kind of match, and Reset keeps gameName while it is set.
		/// </summary>
		bool reconnect;

		/// <summary>
		/// Nonzero only while joining through a connection string, which lets failures raise
		/// joiningFailed instead of retrying other lobbies.
		/// </summary>
		long joiningLobbyId;

		bool galaxyInitiated;

		bool initiated { get { return galaxyInitiated; } }

		/// <summary>
		/// Returns 0 in debug builds and appID otherwise.
		/// </summary>
		public static uint GetSteamAppID() {
			if (UnityEngine.Debug.isDebugBuild) {
				return 0;
			}
			return Galaxy.RemoteController.appID;
		}

		string GetDllPath() {
			return ".";
		}

		void HandleInitError() {
			OnSingInFailure();
		}

		float lastTime;

		bool isVote;

		/// <summary>
		/// A gap over one second between pumps is only logged. Any debug message or exception
		/// disables the component, which runs OnDisable and shuts the API down.
		/// </summary>
		void LateUpdate() {
			if( galaxyInitiated == false ) {
				return;
			}
			try {
				lock( _lock ) {
					Api.ProcessData();
					float delta = Time.time - lastTime;
					if( delta > 1 ) {
						Debug.LogWarning( $"Previous ProcessData was called {delta} second ago." );
					}
					lastTime = Time.time;
					var msg = Api.GetDebugMsg();
					if( !string.IsNullOrEmpty( msg ) ) {
						Debug.LogError( msg );
						enabled = false;
					}
				}
			} catch( Exception e ) {
				Debug.LogError( e.ToString() );
				enabled = false;
			}
		}

		/// <summary>
		/// Clears the status and connect presence while still signed in so friends do not see a
		/// stale join option; shutdown errors are only logged, and clearing galaxyInitiated makes
		/// the next Authenticate initialize again.
		/// </summary>
		void OnDisable() {
			if( initiated == false ) {
				return;
			}
			Debug.Log( "About to Shutdown" );
			if( galaxyInitiated ) {
				if( IsAuthenticated() ) {
					RemovePresencesStatus();
					SetPresenseDisableJoinToCurrentMatch();
				}
				try {
					UnityEngine.Debug.Log( "Galaxy.Api.Shutdown CALL" );
					Api.Shutdown();
					UnityEngine.Debug.Log( "Galaxy.Api.Shutdown DONE" );
				} catch( Exception e ) {
					Debug.LogWarning( "Galaxy.Api.Shutdown ERROR:" + e.ToString() );
				}
			}
			Debug.Log( "Shutdown DONE" );
			galaxyInitiated = false;
		}

		void Reset() {
			UnityEngine.Debug.Log( "Galaxy.RemoteController.Reset" );
			// Cancels every pending Invoke on this component, including status polls and lobby
			// state retries.
			CancelInvoke();
			currentLobbyId = 0;
			// gameName survives while reconnecting so OnLobbyLeft can rejoin the same private
			// match.
			if( reconnect == false ) {
				gameName = null;
			}
			isLobbyOwner = false;
			lobbyState = LobbyState.OPEN;
			isVote = false;
		}

		void RegisterLobbyUserName() {
			Galaxy.Matchmaking.SetLobbyMemberData( currentLobbyId, userName, playerName() );
		}

		void RegisterLobbyUserStartVote() {
			// isVote stops VerifyMatchmakingStatus from offering the ready prompt again to a
			// player who has already voted.
			isVote = true;
			Galaxy.Matchmaking.SetLobbyMemberData( currentLobbyId, userStartVote, userStartVoteValue );
		}

		/// <summary>
		/// Only the owner runs this; the keys and string forms must match the filters in
		/// QuickMatch, since the list filters compare these values as strings.
		/// </summary>
		void RegisterPublicLobby() {
			Debug.Log( "Galaxy.RemoteController.RegisterPublicLobby" );
			Galaxy.Matchmaking.SetLobbyData( currentLobbyId, protocoleVersionKey, protocoleVersionValue );
			Galaxy.Matchmaking.SetLobbyData( currentLobbyId, nameof( LobbyState ), LobbyState.OPEN_PUBLIC.ToString() );
			Galaxy.Matchmaking.SetLobbyData( currentLobbyId, numberOfPlayersKey , gameParams.numberOfPlayers.ToString() );
			Galaxy.Matchmaking.SetLobbyData( currentLobbyId, questGoalKey       , gameParams.questGoal.ToString() );
			Galaxy.Matchmaking.SetLobbyData( currentLobbyId, timeLimitKey       , gameParams.timeLimit.ToString() );
		}

		/// <summary>
		/// Same data as a public lobby plus gameNameKey, matching the filters PrivateMatch adds.
		/// </summary>
		void RegisterPrivateLobby( string gameName ) {
			Debug.Log( "Galaxy.RemoteController.RegisterPrivateLobby: " + gameName );
			Galaxy.Matchmaking.SetLobbyData( currentLobbyId, protocoleVersionKey, protocoleVersionValue );
			Galaxy.Matchmaking.SetLobbyData( currentLobbyId, gameNameKey   , gameName );
			Galaxy.Matchmaking.SetLobbyData( currentLobbyId, nameof( LobbyState ), LobbyState.OPEN_PRIVATE.ToString() );
			Galaxy.Matchmaking.SetLobbyData( currentLobbyId, numberOfPlayersKey     , gameParams.numberOfPlayers.ToString() );
			Galaxy.Matchmaking.SetLobbyData( currentLobbyId, questGoalKey           , gameParams.questGoal.ToString() );
			Galaxy.Matchmaking.SetLobbyData( currentLobbyId, timeLimitKey           , gameParams.timeLimit.ToString() );
		}

		/// <summary>
		/// Schedules a fallback check and runs one at once; the immediate check cancels the
		/// fallback whenever it gets past its guard.
		/// </summary>
		void StartMatchmaking() {
			Invoke( "VerifyMatchmakingStatus", matchmakingWaitTime );
			VerifyMatchmakingStatus();
		}

		/// <summary>
		/// Example: two members with maxMembers 4 and one vote gives 0.5, which is ready, so the
		/// owner writes IN_GAME and everyone is told false; with one member it reports false and
		/// polls again after matchmakingWaitTime.
		/// </summary>
		void VerifyMatchmakingStatus() {
			if( currentLobbyId == 0 || (lobbyState & LobbyState.OPEN) == 0 ) {
				return;
			}
			CancelInvoke( "VerifyMatchmakingStatus" );
			var memberCnt = GetNumberOfPlayers();
			Debug.LogWarning( "Galaxy.RemoteController.VerifyMatchmakingStatus - memberCnt:" + memberCnt );
			if( memberCnt > 1 ) {
				if( memberCnt == maxMembers || isReadyToStartGame() ) {
					if( isLobbyOwner ) {
						Galaxy.Matchmaking.SetLobbyData( currentLobbyId, nameof( LobbyState ), LobbyState.IN_GAME.ToString() );
					}
					onMatchmakingReadyChange?.Invoke( false );
				} else {
					if( isVote == false ) {
						onMatchmakingReadyChange?.Invoke( true );
					}
				}
			} else {
				onMatchmakingReadyChange?.Invoke( false );
				Invoke( "VerifyMatchmakingStatus", matchmakingWaitTime );
			}
		}

		/// <summary>
		/// Ready when at least 49% of members have voted: 2 of 4 gives 0.5 and is ready, 1 of 3
		/// gives 0.33 and is not. Only called with more than one member, so cnt is never zero here.
		/// </summary>
		bool isReadyToStartGame() {
			var   cnt    = ( float )GetNumberOfPlayers();
			var   votes  = ( float )GetLobbyMemberStartVotes();
			float diff   = ( votes / cnt );
			var   isSpan = ( ( diff >= .49f ) );
			Debug.Log( "Galaxy.RemoteController.isReadyToStartGame", votes, cnt, diff, isSpan );
			return isSpan;
		}

		/// <summary>
		/// Also refreshes the cached lobbyState; Enum.Parse throws on an unknown name, and
		/// VerifyLobbyState catches that and retries.
		/// </summary>
		bool IsLobbyInGame() {
			if( currentLobbyId == 0 ) {
				return false;
			}
			string state = string.Empty;
			state = Galaxy.Matchmaking.GetLobbyData( currentLobbyId, nameof( LobbyState ) );
			if( string.IsNullOrEmpty( state ) ) {
				return false;
			}
			Debug.Log( "Galaxy.RemoteController.VerifyLobbyState", state );
			lobbyState = ( LobbyState )Enum.Parse( typeof( LobbyState ), state );
			return lobbyState == LobbyState.IN_GAME;
		}

		/// <summary>
		/// On IN_GAME, stops all polls, hides the join presence and hands the members over; on an
		/// exception it tries again after half a second.
		/// </summary>
		void VerifyLobbyState() {
			try {
				if( IsLobbyInGame() ) {
					CancelInvoke();
					SetPresenseDisableJoinToCurrentMatch();
					matchmakingSucessful?.Invoke( GetLobbyMembers() );
				}
			} catch( Exception e ) {
				Debug.LogWarning( "VerifyLobbyState ERROR:" + e.ToString() );
				Invoke( "VerifyLobbyState", .5f );
			}
		}

		/// <summary>
		/// Members are listed in lobby index order, each named from its own member data; the list
		/// is empty when not in a lobby.
		/// </summary>
		public List<Member> GetLobbyMembers() {
			List<Member> res = new List<Member>();
			if( IsConnected() ) {
				int cnt = GetNumberOfPlayers();
				for( int i = 0; i < cnt; i++ ) {
					Member member = new Member();
					member.id   = Galaxy.Matchmaking.GetLobbyMemberByIndex( currentLobbyId, i );
					member.name = Galaxy.Matchmaking.GetLobbyMemberData( currentLobbyId, member.id, userName );
					res.Add( member );
				}
			}
			return res;
		}

		int GetLobbyMemberStartVotes() {
			int res = 0;
			if( IsConnected() ) {
				int cnt = GetNumberOfPlayers();
				for( int i = 0; i < cnt; i++ ) {
					var memberId = Galaxy.Matchmaking.GetLobbyMemberByIndex( currentLobbyId, i );
					var vote     = Galaxy.Matchmaking.GetLobbyMemberData( currentLobbyId, memberId, userStartVote );
					if( string.IsNullOrEmpty( vote ) == false ) {
						res++;
					}
				}
			}
			return res;
		}

		static string BuildConnectionString( long lobbyId ) {
			return string.Format( "{0}{1}", ConnectionStringPrefix, lobbyId );
		}

		/// <summary>
		/// Does not check the prefix; it drops as many leading characters as the prefix has and
		/// parses the rest, so text that is not a number throws.
		/// </summary>
		static long ParseConnectionString( string connectionString ) {
			return long.Parse( connectionString.Substring( ConnectionStringPrefix.Length ) );
		}

		/// <summary>
		/// Static because it is bound as an API callback; the join-request listener records the
		/// lobby id before raising inviteReceived.
		/// </summary>
		static void OnSingInSucces() {
			Friends.BindGameJoinRequestedListener( ( ulong userId, string connectionString ) => {
				UnityEngine.Debug.Log( string.Format( "Recived request from user [{0}] to join game: {1}", userId, connectionString ) );
				Get.joiningLobbyId = ParseConnectionString( connectionString );
				Get.inviteReceived?.Invoke( connectionString );
			} );
			Friends.BindRichPresenceChangeListener( () => {
				UnityEngine.Debug.Log( "GalaxRichPresenceChangeSucces" );
			}, ( Friends.IRichPresenceChangeListener.FailureReason reason ) => {
				UnityEngine.Debug.Log( "GalaxRichPresenceChangeFailure :" + reason.ToString() );
			} );
			Debug.Log( "SignIn : onSucces" );
			Get.authenticationSucessful?.Invoke();
		}

		/// <summary>
		/// The default reason lets HandleInitError report an init failure through the same path.
		/// </summary>
		static void OnSingInFailure( User.FailureReason reason = User.FailureReason.FAILURE_REASON_UNDEFINED ) {
			Debug.Log( "SignIn : onFailure " + reason );
			Get.authenticationFailed?.Invoke();
		}

		/// <summary>
		/// Raises disconnected before Reset clears the lobby fields.
		/// </summary>
		static void OnSingInLost() {
			Debug.Log( "SignIn : onLost" );
			Get.disconnected?.Invoke();
			Get.Reset();
		}

		/// <summary>
		/// Advertises the lobby for joining first, then leaves if Disconnect ran meanwhile, or if
		/// the lobby is already IN_GAME. Only a matchmaking join sets reconnect; an invite join
		/// simply leaves.
		/// </summary>
		static void OnLobbyEnteredSucces( long lobbyId ) {
			Debug.Log( "LobbyEntered : onSucces", lobbyId );
			Get.currentLobbyId = lobbyId;
			Get.SetPresenseEnableJoinToCurrentMatch();
			if( Get.disconected ) {
				Debug.Log( "LobbyEntered : but disconnecting", lobbyId );
				Get.Disconnect();
				return;
			}
			if( Get.IsLobbyInGame() ) {
				Debug.Log( "LobbyEntered : alredy in game so quit", lobbyId );
				if( Get.joiningLobbyId == 0 ) {
					Get.reconnect = true;
				}
				Get.Disconnect();
				return;
			}
			Get.joiningLobbyId = 0;
			// Non-owners copy the owner's published parameters; missing keys keep the local
			// values.
			if( Get.isLobbyOwner == false ) {
				var res = Galaxy.Matchmaking.GetLobbyData( lobbyId, numberOfPlayersKey );
				if( string.IsNullOrEmpty( res ) == false ) {
					Get.gameParams.numberOfPlayers = Convert.ToInt32( res );
				}
				res = Galaxy.Matchmaking.GetLobbyData( lobbyId, questGoalKey );
				if( string.IsNullOrEmpty( res ) == false ) {
					Get.gameParams.questGoal = Convert.ToInt32( res );
				}
				res = Galaxy.Matchmaking.GetLobbyData( lobbyId, timeLimitKey );
				if( string.IsNullOrEmpty( res ) == false ) {
					Get.gameParams.timeLimit = ( float )Convert.ToDouble( res );
				}
			}
			Get.RegisterLobbyUserName();
			Get.StartMatchmaking();
			Get.matchmakingStart?.Invoke();
			Debug.LogWarning( "Waiting for others ..." );
		}

		/// <summary>
		/// An invite join gives up and raises joiningFailed; a matchmaking join tries the next
		/// queued lobby or creates one.
		/// </summary>
		static void OnLobbyEnteredFailure( long lobbyId ) {
			Debug.Log( "LobbyEntered : onFailure" );
			if( Get.joiningLobbyId != 0 ) {
				Get.joiningLobbyId = 0;
				Get.joiningFailed?.Invoke();
				return;
			}
			Get.JoinLobby();
		}

		static void OnLobbyEnteredIsFull( long lobbyId ) {
			Debug.Log( "LobbyEntered : onLobbyIsFull" );
			if( Get.joiningLobbyId != 0 ) {
				Get.joiningLobbyId = 0;
				Get.joiningFailed?.Invoke();
				return;
			}
			Get.JoinLobby();
		}

		/// <summary>
		/// Ignored after Disconnect; otherwise the previous queue is replaced by this result before
		/// the first join attempt.
		/// </summary>
		static void OnRequestLobbyListSucces( int lobbyCount ) {
			if( Get.disconected ) {
				Debug.Log( "RequestLobbyList : onSucces - but disconected" );
				return;
			}
			Debug.Log( "RequestLobbyList : onSucces - cnt:" + lobbyCount );
			Get.requestedLobbyList.Clear();
			for( int i = 0; i < lobbyCount; i++ ) {
				Get.requestedLobbyList.Enqueue( Galaxy.Matchmaking.GetLobbyByIndex( i ) );
			}
			Get.JoinLobby();
		}

		/// <summary>
		/// Both JoinLobby and CreateLobby do nothing once disconected is set, so a pending retry
		/// chain stops after Disconnect.
		/// </summary>
		void JoinLobby() {
			if( disconected ) {
				return;
			}
			if( requestedLobbyList.Count > 0 ) {
				Galaxy.Matchmaking.JoinLobby( requestedLobbyList.Dequeue() );
				matchmakingJoin?.Invoke();
				return;
			}
			CreateLobby();
		}

		void CreateLobby() {
			if( disconected ) {
				return;
			}
			Galaxy.Matchmaking.CreateLobby( maxMembers );
			matchmakingCreate?.Invoke();
		}

		static void OnRequestLobbyListNone() {
			Debug.Log( "RequestLobbyList : onNone" );
			Get.CreateLobby();
		}

		static void OnRequestLobbyListFailure() {
			Debug.Log( "RequestLobbyList : onFailure" );
			Get.matchmakingFailed?.Invoke();
		}

		/// <summary>
		/// The creator becomes owner and publishes private data when gameName is set, public data
		/// otherwise.
		/// </summary>
		static void OnLobbyCreatedSucces( long lobbyId ) {
			Debug.Log( "LobbyCreated : onSucces" );
			Get.currentLobbyId = lobbyId;
			Get.isLobbyOwner   = true;
			if( Get.disconected ) {
				Debug.Log( "LobbyCreated : but disconnecting", lobbyId );
				Get.Disconnect();
				return;
			}
			if( string.IsNullOrEmpty( Get.gameName ) ) {
				Get.RegisterPublicLobby();
			} else {
				Get.RegisterPrivateLobby( Get.gameName );
			}
		}

		static void OnLobbyCreatedFailure( long lobbyId ) {
			Debug.Log( "LobbyCreated : onFailure" );
			Get.matchmakingFailed?.Invoke();
		}

		/// <summary>
		/// Deferred by 0.1 seconds through Invoke, and ignored for lobbies other than the current
		/// one.
		/// </summary>
		static void OnLobbyDataChange( long lobbyId ) {
			Debug.LogWarning( "OnLobbyDataChange" );
			if( Get.currentLobbyId == lobbyId ) {
				Get.Invoke( "VerifyLobbyState", .1f );
			}
		}

		/// <summary>
		/// The status check runs even for another lobby's change, but it acts only on the current
		/// lobby.
		/// </summary>
		static void OnLobbyMemberDataChange( long lobbyId, ulong memberId ) {
			Debug.Log( "OnLobbyMemberDataChange" );
			if( Get.currentLobbyId == lobbyId ) {
				Get.playerConnected?.Invoke( memberId );
			}
			Get.VerifyMatchmakingStatus();
		}

		static void OnLobbyMemberJoin( long lobbyId, ulong memberId ) {
			Debug.Log( "OnLobbyMemberJoin: " + memberId );
		}

		/// <summary>
		/// The local player leaving is handled as leaving the lobby; another member leaving
		/// triggers a status check after 0.1 seconds.
		/// </summary>
		static void OnLobbyMemberLeft( long lobbyId, ulong memberId ) {
			Debug.LogWarning( "OnLobbyMemberLeft: " + memberId );
			if( Get.currentLobbyId == lobbyId ) {
				if( memberId == User.GetGalaxyID()) {
					OnLobbyLeft( lobbyId );
				} else {
					Get.Invoke( "VerifyMatchmakingStatus", .1f );
					Get.playerDisconnected?.Invoke( memberId );
				}
			}
		}

		/// <summary>
		/// With reconnect set, matchmaking restarts before Reset runs. Otherwise, after a
		/// matchmaking session it raises disconnected; after a failed invite into this lobby it
		/// raises joiningFailed and clears the join id.
		/// </summary>
		static void OnLobbyLeft( long lobbyId ) {
			Debug.LogWarning( "OnLobbyLeft: " + lobbyId );
			Get.SetPresenseDisableJoinToCurrentMatch();
			if( Get.reconnect ) {
				Debug.LogWarning( "reconnecting ..." );
				Get.reconnect = false;
				if( string.IsNullOrEmpty( Get.gameName ) ) {
					Get.QuickMatch();
				} else {
					Get.PrivateMatch( Get.gameName );
				}
				return;
			}
			if( Get.disconnected != null && Get.joiningLobbyId == 0 ) {
				Get.disconnected();
			} else if( Get.joiningFailed != null && Get.joiningLobbyId != 0 && Get.joiningLobbyId == lobbyId ) {
				Get.joiningFailed();
				Get.joiningLobbyId = 0;
			}
			Get.Reset();
		}

		/// <summary>
		/// Ownership passing to another member clears the local owner flag.
		/// </summary>
		static void OnLobbyOwnerChanged( long lobbyId, ulong memberId ) {
			Debug.LogWarning( "OnLobbyOwnerChanged" );
			if( Get.currentLobbyId == lobbyId && memberId != User.GetGalaxyID() ) {
				Get.isLobbyOwner = false;
				Debug.Log( "I lost owner lobby" );
			}
		}

		/// <summary>
		/// A new owner re-checks status at once, so it can write IN_GAME if the lobby is already
		/// ready.
		/// </summary>
		static void OnBecomeLobbyOwner( long lobbyId ) {
			Debug.LogWarning( "OnLobbyOwnerChanged" );
			if( Get.currentLobbyId == lobbyId ) {
				Get.isLobbyOwner = true;
				Get.VerifyMatchmakingStatus();
			}
		}

		static void OnLobbyMessageReceived( long lobbyId, long senderId, int messageId, int messageLength ) {
			UnityEngine.Debug.Log( "OnLobbyMessageReceived" );
			// senderId is passed by ref and filled in by the message read.
			byte[] receivedBytes = Galaxy.Matchmaking.GetLobbyMessage( lobbyId, messageId, ref senderId, messageLength );
			Get.receivedMessage?.Invoke( senderId.ToString(), receivedBytes );
		}

		static void OnP2PPackageAvaiable( int msgSize, byte channel ) {
			long senderId = 0;
			// senderId starts at 0 and is filled in through the ref argument.
			byte[] data = Networking.PeekP2PPacket( msgSize, ref senderId, channel );
			Get.receivedMessage?.Invoke( senderId.ToString(), data );
		}

		/// <summary>
		/// Every call runs Reset; the API is initialized only once, and the component stays enabled
		/// only when initialization succeeded so LateUpdate keeps pumping callbacks.
		/// </summary>
		public void Authenticate() {
			try {
				Debug.Log( "About to init Galaxy" );
				Reset();
				if( galaxyInitiated == false ) {
					galaxyInitiated = Galaxy.Api.Init();
				}
				if( galaxyInitiated ) {
					User.BindAuthListener( OnSingInSucces, OnSingInFailure, OnSingInLost );
					User.SignIn();
				} else {
					Debug.LogError( "Init Galaxy failed" );
					HandleInitError();
					Debug.Log( "Init Galaxy Debug: " + Api.GetDebugMsg() );
				}
			} catch( Exception ex ) {
				Debug.LogError( ex.ToString() );
				HandleInitError();
			}
			lastTime = Time.time;
			enabled  = initiated;
		}

		/// <summary>
		/// When already signed in, it skips sign-in and runs the success handler directly, which
		/// binds the friend listeners again.
		/// </summary>
		public void Authenticate( string username, string password ) {
			UnityEngine.Debug.Log( "Galaxy.RemoteController.Authenticate" );
			if( IsAuthenticated() == false ) {
				User.BindAuthListener( OnSingInSucces, OnSingInFailure, OnSingInLost );
				User.SignIn( username, password );
			} else {
				OnSingInSucces();
			}
		}

		public bool IsAuthenticated() {
			return galaxyInitiated && User.SignedIn();
		}

		/// <summary>
		/// gameName is stored inside the filter action, so it changes only on the lobby-list path
		/// and not when a connection string is given. Zero parameters add no filter, so they match
		/// lobbies with any value.
		/// </summary>
		public						  void PrivateMatch( string gameName, string connectionString = null ) {
			UnityEngine.Debug.Log( "Galaxy.RemoteController.PrivateMatch: " + gameName );
			SetupMatch( () => {
				this.gameName = gameName;
				Galaxy.Matchmaking.AddRequestLobbyListStringFilter( nameof( LobbyState ), LobbyState.OPEN_PRIVATE.ToString() );
				Galaxy.Matchmaking.AddRequestLobbyListStringFilter( gameNameKey   , this.gameName );
				Galaxy.Matchmaking.AddRequestLobbyListStringFilter( protocoleVersionKey, protocoleVersionValue );
				if( gameParams.numberOfPlayers != 0 ) {
					Galaxy.Matchmaking.AddRequestLobbyListStringFilter( numberOfPlayersKey     , gameParams.numberOfPlayers.ToString() );
				}
				if( gameParams.questGoal != 0 ) {
					Galaxy.Matchmaking.AddRequestLobbyListStringFilter( questGoalKey           , gameParams.questGoal.ToString() );
				}
				if( gameParams.timeLimit != 0 ) {
					Galaxy.Matchmaking.AddRequestLobbyListStringFilter( timeLimitKey           , gameParams.timeLimit.ToString() );
				}
			}, connectionString );
		}

		/// <summary>
		/// The invite carries the current lobby id; before a lobby exists that id is 0.
		/// </summary>
		public void InviteToCurrentMatch() {
			Friends.ShowOverlayInviteDialog( BuildConnectionString( currentLobbyId ) );
		}

		public void SetPresencesStatus(string gameStatus){
			try {
				Friends.SetRichPresence ("status" , gameStatus);
			} catch( Exception ex ) {
				Debug.LogWarning( "SetRichPresence [connect] ERROR:" + ex.ToString() );
			}
		}

		public void RemovePresencesStatus(){
			try {
				Friends.DeleteRichPresence ("status");
			} catch( Exception ex ) {
				Debug.LogWarning( "SetRichPresence [connect] ERROR:" + ex.ToString() );
			}
		}
		public void SetPresenseEnableJoinToCurrentMatch() {
			try {
				Friends.SetRichPresence( "connect", BuildConnectionString( currentLobbyId ) );
			} catch( Exception ex ) {
				Debug.LogWarning( "SetRichPresence [connect] ERROR:" + ex.ToString() );
			}
		}

		public void SetPresenseDisableJoinToCurrentMatch() {
			try {
				Friends.DeleteRichPresence( "connect" );
			} catch( Exception ex ) {
				Debug.LogWarning( "DeleteRichPresence [connect] ERROR:" + ex.ToString() );
			}
		}

		public						  void QuickMatch() {
			UnityEngine.Debug.Log( "Galaxy.RemoteController.QuickMatch" );
			SetupMatch( () => {
				Galaxy.Matchmaking.AddRequestLobbyListStringFilter( nameof( LobbyState ), LobbyState.OPEN_PUBLIC.ToString() );
				Galaxy.Matchmaking.AddRequestLobbyListStringFilter( protocoleVersionKey, protocoleVersionValue );
				if( gameParams.numberOfPlayers != 0 ) {
					Galaxy.Matchmaking.AddRequestLobbyListStringFilter( numberOfPlayersKey     , gameParams.numberOfPlayers.ToString() );
				}
				if( gameParams.questGoal != 0 ) {
					Galaxy.Matchmaking.AddRequestLobbyListStringFilter( questGoalKey           , gameParams.questGoal.ToString() );
				}
				if( gameParams.timeLimit != 0 ) {
					Galaxy.Matchmaking.AddRequestLobbyListStringFilter( timeLimitKey           , gameParams.timeLimit.ToString() );
				}
			} );
		}

		/// <summary>
		/// Fails fast when not signed in. Listeners are rebound on every call and the filter action
		/// runs just before the list request. A debug message after the request is reported as
		/// matchmaking failure.
		/// </summary>
		public void SetupMatch( System.Action setupFilter, string connectionString = null ) {
			UnityEngine.Debug.Log( "Galaxy.RemoteController.QuickMatch" );
			try {
				lock( _lock ) {
					if( IsAuthenticated() == false ) {
						matchmakingFailed?.Invoke();
						return;
					}
					disconected = false;
					Galaxy.Matchmaking.BindLobbyCreatedListener( OnLobbyCreatedSucces, OnLobbyCreatedFailure );
					Galaxy.Matchmaking.BindLobbyEnteredListener( OnLobbyEnteredSucces, OnLobbyEnteredIsFull, OnLobbyEnteredFailure );
					Galaxy.Matchmaking.BindLobbyLeftListener( OnLobbyLeft );
					Galaxy.Matchmaking.BindLobbyListListener( OnRequestLobbyListSucces, OnRequestLobbyListNone, OnRequestLobbyListFailure );
					Galaxy.Matchmaking.BindLobbyDataListener( OnLobbyMemberDataChange, OnLobbyDataChange );
					Galaxy.Matchmaking.BindLobbyMemberStateListener( OnLobbyMemberJoin, OnLobbyMemberLeft );
					Galaxy.Matchmaking.BindLobbyMessageListener( OnLobbyMessageReceived );
					Galaxy.Matchmaking.BindLobbyOwnerChangeListener( OnLobbyOwnerChanged, OnBecomeLobbyOwner );
					Networking.BindNetworkingListener( OnP2PPackageAvaiable );
					if( string.IsNullOrEmpty( connectionString ) ) {
						joiningLobbyId = 0;
						setupFilter();
						Galaxy.Matchmaking.RequestLobbyList();
					} else {
						joiningLobbyId = ParseConnectionString( connectionString );
						Galaxy.Matchmaking.JoinLobby( joiningLobbyId );
						matchmakingJoin?.Invoke();
					}
					if( Api.IsDebugMessage() ) {
						matchmakingFailed?.Invoke();
					}
				}
			} catch( Exception e ) {
				Debug.LogError( e.ToString() );
				enabled = false;
				matchmakingFailed?.Invoke();
			}
		}

		public int GetNumberOfPlayers() {
			return Galaxy.Matchmaking.GetNumLobbyMembers( currentLobbyId );
		}
		public void Matchmaking() {
			UnityEngine.Debug.Log( "Galaxy.RemoteController.Matchmaking" );
		}
		/// <summary>
		/// Records the local vote, then checks at once whether enough members have voted to start.
		/// </summary>
		public void CompletMatchmaking() {
			UnityEngine.Debug.Log( "Galaxy.RemoteController.CompletMatchmaking" );
			RegisterLobbyUserStartVote();
			VerifyMatchmakingStatus();
		}

		/// <summary>
		/// Sends reliably on channel 0 to every member by index, skipping the local id when
		/// ignoreSelf is set; it returns true whatever the sends do.
		/// </summary>
		bool BrodcastP2PPacket( bool ignoreSelf, byte[] data ) {
			var     myId = User.GetGalaxyID();
			int cnt  = GetNumberOfPlayers();
			for( int i = 0; i < cnt; i++ ) {
				var toId = Galaxy.Matchmaking.GetLobbyMemberByIndex( currentLobbyId, i );
				if( ignoreSelf == false || toId != myId ) {
					Networking.SendP2PPacket( toId, data, Galaxy.Networking.P2PSendType.RELIABLE, 0 );
				}
			}
			return true;
		}

		public void SendRawMessageToAllPeers( byte[] bytes ) {
			if( IsConnected() ) {
				BrodcastP2PPacket( true, bytes );
			}
		}

		public string playerIdentifier() {
			return User.GetGalaxyID().ToString();
		}

		public string playerName() {
			return Friends.GetPersonaName();
		}

		/// <summary>
		/// Inside a lobby it asks to leave, and OnLobbyLeft follows; outside one it clears the
		/// pending invite id. Reset then clears the lobby fields right away.
		/// </summary>
		public void Disconnect() {
			disconected = true;
			CancelInvoke();
			if( IsConnected() ) {
				UnityEngine.Debug.LogWarning( "Galaxy.RemoteController.Disconnect: " + currentLobbyId );
				Galaxy.Matchmaking.LeaveLobby( currentLobbyId );
			} else {
				joiningLobbyId = 0;
			}
			Reset();
		}

		/// <summary>
		/// Lobby ids above zero count as connected, so it turns true only after a lobby has been
		/// entered or created.
		/// </summary>
		public bool IsConnected() {
			return currentLobbyId > 0;
		}

		public string gameParamsToString() {
			return $"GameParams: numberOfPlayers: {gameParams.numberOfPlayers}, questGoal: {gameParams.questGoal}, timeLimit: {gameParams.timeLimit}";
		}
	}
}
