/*
 * Polled Command that decides turn order and a master peer for an online game by exchanging random
 * vote numbers. OnStart broadcasts this player's vote and enters Voting. OnVote, OnVoteAck,
 * OnDeckReceived, OnFailed and OnCancel only change counters or state. execute is called
 * repeatedly and advances the state machine: it returns this until it yields next, rollAgain,
 * timeout or null. The instance registers itself on RemoteController when built and unregisters on
 * Finish. Time spent in Voting or later states counts toward a timeout that restarts voting a
 * limited number of times.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SyncGameStateCommand : Command
{
    //private_fields_____________________________________			
    private int voteAck;
    /// <summary>
    /// Seconds accumulated while the state is at least Voting; OnFailed resets it.
    /// </summary>
    private float deltaTime;
    /// <summary>
    /// Raised on each timeout; execute gives up only once it exceeds FULL_SYNC_RESTART_MAX, that is
    /// on the fourth timeout.
    /// </summary>
    private int restarted;
    private Command timeout;
    private Command rollAgain;

    private GameSyncState state;

    //public_const_fields________________________________
    public readonly float FULL_SYNC_STATE_TIME_OUT = 300;//sec
    public readonly int FULL_SYNC_RESTART_MAX = 3;

    //public_fields______________________________________
    private string myPlayerId = string.Empty;
    private List<Vote> votes = new List<Vote>(); 
    /// <summary>
    /// Static, so every instance shares it; it starts at -1 and this class never changes it.
    /// </summary>
    public static float myVoteNumber = -1;

    //enums______________________________________________	
    private enum GameSyncState
    {
        Idle, 
        Cancel, 
        Voting, 
        VotingAck,
        RollAgain,
        Failed,
        Finish
    }

    private class Vote
    {
        public float value;
        public string playerId;
        public Vote()
        {
        }
        public Vote(string playerId, float value)
        {
            this.playerId = playerId;
            this.value = value;
        }
    }
	
    //constructor_________________________________________
    public SyncGameStateCommand(Command next, Command timeout, Command rollAgain)
    {
        this.next = next;
        this.timeout = timeout;
        this.rollAgain = rollAgain;
        RemoteController.Get.syncStateComand = this;
    }

    /// <summary>
    /// Adds the local vote to a copy of the remote votes and sorts them highest first, then
    /// rebuilds the online player list in that order. For example, remote A 0.2, self 0.9 and B 0.5
    /// give self, B, A. Ids with no matching player are logged and left out.
    /// </summary>
    private void orderPlayersByVotes()
    {
        List<Vote> votes = new List<Vote>(this.votes);
        votes.Add(new Vote(myPlayerId, myVoteNumber));
        votes.Sort(
            (Vote x, Vote y)=>{
                return -x.value.CompareTo (y.value);
            }
        );
        List<OnlinePlayer> players = new List<OnlinePlayer>();
        foreach (Vote vote in votes) {
            OnlinePlayer player = OnlineGameController.Get == null ? null : OnlineGameController.Get.players.Find ((OnlinePlayer elem) => { return elem.playerId == vote.playerId; });
            if (player != null)
                players.Add (player);
            else
                Debug.LogError (string.Format ("unconsistent voting data, cannot find player with id: {0}", vote.playerId));
        }
        if (OnlineGameController.Get != null)
            OnlineGameController.Get.players = players;
    }

    //public_methods_____________________________________
    public override Command execute()
    {
        switch (state)
        {
            // Nothing happens until OnStart moves the state to Voting.
            case GameSyncState.Idle:
                break;
            case GameSyncState.Cancel:
                return null;
            case GameSyncState.Voting:
                // Proceeds only when remote votes plus the local one equal the player count.
                if (votes.Count + 1 == GameStateController.Get.numberOfPlayers)
                {
                    // Ascending sort, so the last entry is the highest remote vote.
                    votes.Sort (
                        (Vote x, Vote y)=>{
                            return x.value.CompareTo (y.value);
                        }
                    );
                    // A tie with the highest remote vote cannot pick a master, so everyone is told
                    // to roll again. The field is replaced by a notification that wraps the
                    // previous rollAgain.
                    if (votes [votes.Count - 1].value == myVoteNumber) {
                        Debug.Log(" !!!!!!!!! GameSyncState.Failed, number is repeated: " + myVoteNumber);
                        RemoteController.Get.BroadcastMessage(new SyncGameFailedRemoteMessage(true), true);
                        rollAgain = new NotificationCommand(NotificationSystem.MessageFactory.createMsgRollAgain(), rollAgain, null, null);
                        return rollAgain;
                    }
                    orderPlayersByVotes ();
                    state = GameSyncState.VotingAck;
                    RemoteController.Get.BroadcastMessage(new SyncGameAckRemoteMessage(), true);
                    // The local player is master only if its vote beats every remote vote. For
                    // example, a remote max of 0.7 and a local 0.8 make it master.
                    if (votes [votes.Count - 1].value < myVoteNumber) {
                        RemoteController.Get.isMaster = true;
                        Debug.Log("OnVote() MASTER");
                    }else{
                        RemoteController.Get.isMaster = false;
                        Debug.Log("OnVote() SLAVE");
                    }
                }
                break;
            case GameSyncState.VotingAck:
                // Only the master sends the deck, once every remote player has acknowledged; the
                // others wait for OnDeckReceived to reach Finish.
                if (voteAck + 1 == GameStateController.Get.numberOfPlayers && RemoteController.Get.isMaster)
                {
                    RemoteController.Get.BroadcastMessage(new SyncGameSendDeckRemoteMessage(), true);
                    state = GameSyncState.Finish;
                }
                break;
            case GameSyncState.RollAgain:
                return rollAgain;
            case GameSyncState.Failed:
                RemoteController.Get.BroadcastMessage(new SyncGameFailedRemoteMessage(), true);

                // Past the restart limit the command hands off to a timeout notification.
                // Otherwise OnFailed resets the counters and votes again with the same number.
                if (restarted > FULL_SYNC_RESTART_MAX)
                {
                    Debug.LogError(" !!!!!!!!! GameSyncState.Failed, max restarts reached");
                    timeout = new NotificationCommand(NotificationSystem.MessageFactory.createMsgVotingTimeOut(), timeout, null, null);
                    return timeout;
                }else{
                    OnFailed();
                }
                break;
            case GameSyncState.Finish:
                // Unregisters before handing control to next.
                RemoteController.Get.syncStateComand = null;
                return next;
        }

        if (state >= GameSyncState.Voting)
            deltaTime += Time.deltaTime;

        if (deltaTime > FULL_SYNC_STATE_TIME_OUT)
        {
            // Only Voting and VotingAck turn into Failed on timeout.
            if (state == GameSyncState.Voting || state == GameSyncState.VotingAck)
            {
                state = GameSyncState.Failed;
                restarted++;
                Debug.LogError(" !!!!!!!!! GameSyncState.Failed, timeout");
            }
        }

        return this;
    }

    public void OnStart(string myPlayerId)
    {
        this.myPlayerId = myPlayerId;
        RemoteController.Get.BroadcastMessage(new SyncGameVoteRemoteMessage(myPlayerId, myVoteNumber), true);
        state = GameSyncState.Voting;
    }

    /// <summary>
    /// With true, the next execute returns rollAgain. With false, it clears the votes, acks and
    /// timer and rebroadcasts this player's vote.
    /// </summary>
    public void OnFailed(bool rollAgain = false)
    {
        if (rollAgain)
        {
            state = GameSyncState.RollAgain;
        }
        else
        {
            votes = new List<Vote>();
            voteAck = 0;
            deltaTime = 0;
            this.OnStart(myPlayerId);
        }
    }

    public void OnCancel()
    {
        state = GameSyncState.Cancel;
    }

    /// <summary>
    /// Appends without checking for duplicates, so a repeated vote from one player also counts
    /// toward the player total.
    /// </summary>
    public void OnVote(string remotePlayerId, float remoteNumber)
    {
        votes.Add(new Vote(remotePlayerId, remoteNumber));
        Debug.Log("OnVote() votes: " + votes.Count + ", numberOfPlayers: " + GameStateController.Get.numberOfPlayers);
    }

    public void OnDeckReceived()
    {
        state = GameSyncState.Finish;
    }

    public void OnVoteAck( )
    {
        voteAck++;
    }

}
