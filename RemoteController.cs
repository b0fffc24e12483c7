/*
 * Sends and receives game messages between peers: outgoing messages are serialized, compressed and
 * sent to all peers, while incoming packets are queued and decoded on Unity's main thread in
 * LateUpdate before being executed.
 */
using System.Collections.Generic;
using Serialization;
using UnityEngine;

public class RemoteController : MonoBehaviour {

    /// <summary>
    /// Shared across threads; every access locks the queue itself.
    /// </summary>
    public static readonly Queue<System.Action> ExecuteOnMainThread = new Queue<System.Action>();

    private static RemoteController instance;
    public static RemoteController Get {
        get {
            return instance;
        }
    }

    public SyncGameStateCommand syncStateComand;
    public bool isMaster;

    void Awake() {
        if (instance == null) {
            instance = this;
        } else {
            Debug.LogWarning("Duplicated singleton: " + instance + " on: " + this);
            Destroy(this.gameObject);
            return;
        }
    }

    void LateUpdate() {
        while (true) {
            System.Action action;
            // The lock covers only the dequeue, so actions run unlocked and can enqueue more,
            // which run in the same loop.
            lock (RemoteController.ExecuteOnMainThread) {
                if (RemoteController.ExecuteOnMainThread.Count == 0) {
                    break;
                }
                action = RemoteController.ExecuteOnMainThread.Dequeue();
            }
            action.Invoke();
        }
    }

    public void BroadcastMessage(string name, params object[] msqArgs) {
        BroadcastMessage(new NotificationRemoteMessage(name, msqArgs));
    }

    public void BroadcastMessage(BasicRemoteMessage basicMessage, bool force = false) {
        // Without force, sends only in a remote game when the current character exists and is not
        // in remote mode.
        if (force || (GameStateController.Get.remoteGame && GameStateController.Get.currentCharacter != null && !GameStateController.Get.currentCharacter.isRemoteMode())) {
            byte[] checkMessageStream = UnitySerializer.Serialize(basicMessage);
            var packet = CLZF2.Compress(checkMessageStream);
            OnlineGameController.Get.SendRawMessageToAllPeers(packet);
        }
    }

    public void Clear() {
        lock (ExecuteOnMainThread) {
            ExecuteOnMainThread.Clear();
        }
    }

    public void ReceivedMessage(byte[] packet) {
        lock (ExecuteOnMainThread) {
            // Decoding is deferred to the main-thread queue rather than done by the caller.
            ExecuteOnMainThread.Enqueue(delegate {
                this._ReceivedMessage(packet);
            });
        }
    }

    private void _ReceivedMessage(byte[] packet) {
        byte[] stream = CLZF2.Decompress(packet);
        var message = UnitySerializer.Deserialize<BasicRemoteMessage>(stream);

        // A null result logs an error and the message is dropped.
        if (message != null) {
            message.Execute();
        } else {
            Debug.LogError("Deserialize failed, critical error!");
        }
    }
}
