/*
 * Runs downloads one at a time through a single persistent DownloadManager that holds a queue of
 * DownloadTask objects built from AbstractDownloadConfig instances. LateUpdate starts the queue
 * head, waits for its Done flag, adds its size to the completed total and moves to the next task,
 * raising static events for start, completion, cancel, error, network state and an empty queue.
 * Each DownloadTask runs a coroutine on the manager that makes up to three WWW attempts and hands
 * each result to its config. Progress and required disk space are summed over the queue, and
 * FormattedBytes turns byte counts into text.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;

#region Download process classes
public class DownloadManager : MonoBehaviour {
	/// <summary>
	/// Set by the first Awake or by Get; later copies destroy their own GameObject, so static
	/// members always work through this one.
	/// </summary>
	private static DownloadManager instance;

	private DownloadTask curTask;
	/// <summary>
	/// Index 0 is always the running task once LateUpdate has picked it up; tasks leave the list
	/// only when Done.
	/// </summary>
	private List<DownloadTask> taskQueue = new List<DownloadTask>();

	/// <summary>
	/// Sum of DownloadSize of every task added since the last reset, the denominator of overall
	/// progress.
	/// </summary>
	private long totalDownload;
	/// <summary>
	/// Bytes of finished tasks; the running task's partial bytes are added on top in
	/// getDownloadProgress.
	/// </summary>
	private long completedDownload;

	/// <summary>
	/// Static pause switch: while false, LateUpdate neither starts nor advances tasks, though a
	/// running coroutine keeps going.
	/// </summary>
	public static bool Run = true;

	#region Delegates
	public delegate void DownloadStartHandler (DownloadTask task);

	public delegate void DownloadCompleatHandler (DownloadTask task);

	public delegate void DownloadCancelHandler (DownloadTask task);

	public delegate void DownloadErrorHandler (DownloadTask task);

	public delegate void NetworkNotReachableHandler (DownloadTask task);

	public delegate void NetworkReachableHandler (DownloadTask task);

	public delegate void CelluralNetworkHandler (DownloadTask task);

	public delegate void DoneAllDownloadskHandler ();

	#endregion

	#region Events
	private static DownloadStartHandler __onDownloadStart;
	public static event DownloadStartHandler onDownloadStart {
		// Synchronized on a static accessor locks on the type, so concurrent add/remove from
		// different threads cannot lose a handler.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { __onDownloadStart = (DownloadStartHandler) System.Delegate.Combine (__onDownloadStart, value); }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { __onDownloadStart = (DownloadStartHandler) System.Delegate.Remove (__onDownloadStart, value); }
	}

	private static DownloadCompleatHandler __onDownloadCompleat;
	public static event DownloadCompleatHandler onDownloadCompleat {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { __onDownloadCompleat = (DownloadCompleatHandler) System.Delegate.Combine (__onDownloadCompleat, value); }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { __onDownloadCompleat = (DownloadCompleatHandler) System.Delegate.Remove (__onDownloadCompleat, value); }
	}

	private static DownloadCancelHandler __onDownloadCancel;
	public static event DownloadCancelHandler onDownloadCancel {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { __onDownloadCancel = (DownloadCancelHandler) System.Delegate.Combine (__onDownloadCancel, value); }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { __onDownloadCancel = (DownloadCancelHandler) System.Delegate.Remove (__onDownloadCancel, value); }
	}

	private static DownloadErrorHandler __onDownloadError;
	public static event DownloadErrorHandler onDownloadError {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { __onDownloadError = (DownloadErrorHandler) System.Delegate.Combine (__onDownloadError, value); }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { __onDownloadError = (DownloadErrorHandler) System.Delegate.Remove (__onDownloadError, value); }
	}

	private static NetworkNotReachableHandler __onNetworkNotReachable;
	public static event NetworkNotReachableHandler onNetworkNotReachable {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { __onNetworkNotReachable = (NetworkNotReachableHandler) System.Delegate.Combine (__onNetworkNotReachable, value); }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { __onNetworkNotReachable = (NetworkNotReachableHandler) System.Delegate.Remove (__onNetworkNotReachable, value); }
	}

	private static NetworkReachableHandler __onNetworkReachable;
	public static event NetworkReachableHandler onNetworkReachable {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { __onNetworkReachable = (NetworkReachableHandler) System.Delegate.Combine (__onNetworkReachable, value); }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { __onNetworkReachable = (NetworkReachableHandler) System.Delegate.Remove (__onNetworkReachable, value); }
	}

	private static CelluralNetworkHandler __onCelluralNetwork;
	public static event CelluralNetworkHandler onCelluralNetwork {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { __onCelluralNetwork = (CelluralNetworkHandler) System.Delegate.Combine (__onCelluralNetwork, value); }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { __onCelluralNetwork = (CelluralNetworkHandler) System.Delegate.Remove (__onCelluralNetwork, value); }
	}

	private static DoneAllDownloadskHandler __onDoneAllDownloads;
	public static event DoneAllDownloadskHandler onDoneAllDownloads {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { __onDoneAllDownloads = (DoneAllDownloadskHandler) System.Delegate.Combine (__onDoneAllDownloads, value); }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { __onDoneAllDownloads = (DoneAllDownloadskHandler) System.Delegate.Remove (__onDoneAllDownloads, value); }
	}

	#endregion
	

	private void Awake() {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(this);
			// Lowered so background asset loading competes less with gameplay while downloads run.
			UnityEngine.Application.backgroundLoadingPriority = ThreadPriority.Low;
		}
		else {
			Destroy (this.gameObject);
		}
	}

	 void resetDownloadCounters()
	{
		totalDownload = 0;
		completedDownload = 0;
	}
	
	#region Task manipulations
	public int TaskCount { get {return this.taskQueue.Count;} }
	public DownloadTask CurTask { get {return this.curTask;} }

	protected static DownloadTask CreateTaskFromConfig(AbstractDownloadConfig config)
	{
		DownloadTask task = new DownloadTask(config, instance);
		return task;
	}

	/// <summary>
	/// Counters are zeroed before handlers run, so a handler that queues a new download starts from
	/// fresh totals.
	/// </summary>
	public void fireDoneAllDownloads()
	{
		resetDownloadCounters();
		if (__onDoneAllDownloads != null) {
			__onDoneAllDownloads();
		}
	}

	public void fireDownloadStart(DownloadTask task)
	{
		if(__onDownloadStart != null) {
			__onDownloadStart(task);
		}
	}
	
	public void fireDownloadCompleat(DownloadTask task)
	{
		if(__onDownloadCompleat != null) {
			__onDownloadCompleat(task);
		}
	}

	public void fireDownloadCancel(DownloadTask task)
	{
		if(__onDownloadCancel != null) {
			__onDownloadCancel(task);
		}
	}

	/// <summary>
	/// A task whose config can load from cache is completed instead of raising the error event.
	/// </summary>
	public void fireDownloadError(DownloadTask task)
	{
		if(task != null && task.Config.loadFromCashe()) {
			task.MakeDone();
		}
		else {
			if(__onDownloadError != null) {
				__onDownloadError(task);
			}
		}
	}
	
	/// <summary>
	/// Same cache fallback as fireDownloadError: with a cache available the task is completed
	/// rather than reported as unreachable.
	/// </summary>
	public void fireNetworkNotReachable(DownloadTask task)
	{
		if(task != null && task.Config.loadFromCashe()) {
			task.MakeDone();
		}
		else {
			if(__onNetworkNotReachable != null) {
				__onNetworkNotReachable(task);
			}
		}
	}

	public void fireNetworkReachable(DownloadTask task)
	{
		if(__onNetworkReachable != null) {
			__onNetworkReachable(task);
		}
	}

	public void fireCelluralNetwork(DownloadTask task)
	{
		if(__onCelluralNetwork != null) {
			__onCelluralNetwork(task);
		}
	}
	
	/// <summary>
	/// Runs after all Update calls each frame. Example: queue [A,B] with A done adds A's size to
	/// completedDownload, removes A and starts B in the same frame.
	/// </summary>
	private void LateUpdate()
	{
		if(this.taskQueue.Count == 0 || !Run) {
			return;
		}
		
		// Covers the first frame after the queue goes from empty to non-empty.
		if(this.curTask == null) {
			this.curTask = this.taskQueue[0];
			// If Start returns false (no network) the task is not Done, so the queue stays on it
			// until Resume or Cancel.
			this.curTask.Start();
		}

		if(this.curTask.Done) {
			this.completedDownload += this.curTask.DownloadSize;

			this.taskQueue.RemoveAt(0);
			if(this.taskQueue.Count > 0) {
				this.curTask = this.taskQueue[0];
				this.curTask.Start();
			}
			else {
				// Cleared before the event so listeners see CurTask null and can start new work.
				resetCurTask();
				fireDoneAllDownloads();
			}
		}
	}

	/// <summary>
	/// Events are given curTask, not the caller, so a task checking the network before it becomes
	/// current reports under another task or null.
	/// </summary>
	public bool validateNetworkReachability( bool showWarningForCelural = false )
	{
		NetworkReachability net = UnityEngine.Application.internetReachability;

		if(net == NetworkReachability.NotReachable) {
			fireNetworkNotReachable(this.curTask);
			return false;
		}
		else if(net == NetworkReachability.ReachableViaCarrierDataNetwork) {
			// Carrier data is treated as reachable unless the caller asks for the warning, in
			// which case the cellular event fires and the check fails.
			if(showWarningForCelural) {
				fireCelluralNetwork(this.curTask);
				return false;
			}
		}

		fireNetworkReachable(this.curTask);
		return true;
	}

	/// <summary>
	/// Passing false keeps curTask so Cancel can still stop it after the queue is emptied.
	/// </summary>
	public void resetTaskQueue(bool resetCurTask = true)
	{
		this.taskQueue.Clear();
		resetDownloadCounters();
		if(resetCurTask) {
			this.resetCurTask();
		}
	}
	
	private void resetCurTask()
	{
		this.curTask = null;
	}

	#endregion
	#region State control
	/// <summary>
	/// Restarts the current task silently and skips the cellular warning.
	/// </summary>
	public void Resume()
	{
		if(this.CurTask != null) {
			this.CurTask.Resume();
		}
	}
	
	/// <summary>
	/// Queue and counters go first; the task's own Cancel then raises onDownloadCancel, which
	/// listeners may use to queue more work.
	/// </summary>
	public void Cancel()
	{
		this.resetTaskQueue(false);
		if(this.CurTask != null) {
			this.CurTask.Cancel();
		}
		this.resetCurTask();
	}
	#endregion
	#region Progress
	public long getTotalDownloadSize()
	{
		return this.totalDownload;
	}

	public string getTotalDownloadSizeFormated()
	{
		FormattedBytes fb = new FormattedBytes(getTotalDownloadSize());
		return fb.ToStringMB();
	}
	
	private long getDownloadProgress()
	{
		long current = this.completedDownload;
		if(this.curTask != null) {
			current += this.curTask.DownloadProgress;
		}
		return current;
	}
	
	/// <summary>
	/// Ratio of bytes so far to totalDownload, e.g. 30 MB done of 120 MB gives 0.25; totalDownload
	/// is zero after any reset.
	/// </summary>
	public float getTotalDownloadProgress()
	{
		long current =  getDownloadProgress();
		return (float)current / (float)this.totalDownload;
	}

	public string getTotalDownloadProgressFormated()
	{
		FormattedBytes fb = new FormattedBytes(getDownloadProgress());
		return fb.ToStringMB();
	}
	#endregion

	#region Helper functions
	/// <summary>
	/// Lazily creates a GameObject with the component; AddComponent runs Awake, which already
	/// assigns instance and marks it persistent.
	/// </summary>
	public static DownloadManager Get {
		get {
			if(instance == null) {
				GameObject go = new GameObject();
				instance = go.AddComponent<DownloadManager>();
				go.name = "Download Manager";
			}
			return instance;
		}
	}

	/// <summary>
	/// Uses instance directly, so callers must ensure the manager exists first, as the public
	/// overload does.
	/// </summary>
	protected static DownloadTask AddDownload( DownloadTask task )
	{
		instance.totalDownload += task.DownloadSize;
		instance.taskQueue.Add(task);
		return task;
	}
	
	public static DownloadTask AddDownload( AbstractDownloadConfig config )
	{
		if(instance == null) {
			instance = DownloadManager.Get;
		}
		return AddDownload(CreateTaskFromConfig(config));
	}

	/// <summary>
	/// Remaining uncompressed bytes of queued bundle tasks not yet cached. Example: a 100 MB bundle
	/// at 0.25 progress adds 75 MB.
	/// </summary>
	public static long requiredAvaiableSpace()
	{
		long summ = 0;
		foreach(DownloadTask task in instance.taskQueue) {
			if(task.Config is DownloadBundle && !task.Config.isCached())
				summ += task.UncompresedDownloadSize - task.UncompresedDownloadProgress;
		}
		return summ;
	}

	public static string requiredAvaiableSpaceFormated()
	{
		FormattedBytes fb = new FormattedBytes(requiredAvaiableSpace ());
		return fb.ToString();
	}

	/// <summary>
	/// Compares the need against the smaller of device free space and the cache's free space.
	/// </summary>
	public  static bool validateAvaiableSpace()
	{
		long free = DiskSpace.FreeSpece;
		long free1 = Caching.spaceFree;
		if(free1 > free) {
			free1 = free;
		}
		if(requiredAvaiableSpace() > free1) {
			return false;
		}
		return true;
	}
	#endregion
}
#endregion
/// <summary>
/// Byte count with two text formats; both truncate to two decimals rather than rounding.
/// </summary>
public struct FormattedBytes
{
	private long _bytes;
	
	public FormattedBytes(long size)
	{
		_bytes = size;
	}
	
	public long Bytes
	{
		get { return _bytes; }
		set { _bytes = value; }
	}

	
	/// <summary>
	/// Divides by 1024 until below 1024, truncating each step. Example: 1536 gives 150/100 = 1.5 at
	/// order 1, printed as "1.5 KB".
	/// </summary>
	public override string ToString()
	{
		double len = _bytes;
		string[] sizes =  { "{0} B", "{0} KB", "{0} MB", "{0} GB", "{0} TB", "{0} PB", "{0} EB"};
		int order = 0;
		while (order < sizes.Length && len >= 1024) {
			len = (Int64) (100.0 * len/1024) / 100.0;
			order++;
		}
		return string.Format(sizes[order], len);
	}

	/// <summary>
	/// Always megabytes with two decimals, e.g. 1572864 bytes gives "1.50" and 2096000 gives
	/// "1.99", not "2.00".
	/// </summary>
	public string ToStringMB()
	{
		double len = _bytes;
		len = (Int64) (100.0 * len/1048576) / 100.0;
		return string.Format("{0:0.00}", len);
	}
}

/// <summary>
/// One download driven by its config; it runs as a coroutine on its owner and signals the owner
/// through the fire methods.
/// </summary>
public class DownloadTask
{
	protected readonly AbstractDownloadConfig downloadConfig;
	protected DownloadManager owner;
	protected bool done;
	protected string error;
	protected bool started;
	protected WWW download;
	/// <summary>
	/// Kept so Cancel can stop this exact coroutine instance.
	/// </summary>
	private IEnumerator loading;

	public DownloadTask(AbstractDownloadConfig downloadConfig, DownloadManager owner)
	{
		this.downloadConfig = downloadConfig;
		this.owner = owner;

		Reset();
	}

	public AbstractDownloadConfig Config
	{
		get { return downloadConfig; }
	}

	private void Reset()
	{
		started = false;
		error = null;
		done = false;
	}

	private void Cleanup()
	{
		if (download != null) {
			download.Dispose();
			download = null;
		}
	}

	/// <summary>
	/// The only place done becomes true; LateUpdate polls it to advance the queue.
	/// </summary>
	public void MakeDone()
	{
		done = true;
		owner.fireDownloadCompleat(this);
	}

	/// <summary>
	/// Highest progress seen so far, so the reported value never moves backwards.
	/// </summary>
	private float lastProgress = 0;
	public float NormlizedDownloadProgress
	{
		get {
			// Cleanup nulls the WWW after every attempt, so once loading ends this reports 1 if
			// done and 0 otherwise.
			if (download == null) {
				return done ? 1 : 0;
			}

			// A finished request with an error does not raise the value to 1.
			if(download.error != null && download.progress == 1) {
				return lastProgress;
			}
			if(lastProgress < download.progress) {
				lastProgress = download.progress;
			}
			return lastProgress;
		}
	}

	public long DownloadProgress
	{
		get { return (long) (NormlizedDownloadProgress * DownloadSize); }
	}

	public long UncompresedDownloadProgress
	{
		get { return (long) (NormlizedDownloadProgress * UncompresedDownloadSize); }
		
	}
	
	public long DownloadSize
	{
		get { return Config.getSize(); }
	}

	public long UncompresedDownloadSize
	{
		get { return Config.getUncompresedSize(); }
	}
	
	/// <summary>
	/// started is set before the checks, so a failed start still blocks another Start until Cancel
	/// resets it, which is how Resume retries.
	/// </summary>
	public bool Start(bool skipCelluralWarning = false)
	{
		if (started) {
			UnityEngine.Debug.Log("Already to Started");
			return false;
		}

		started = true;

		// A cached config skips the network check entirely.
		if (downloadConfig.isCached()
		    || owner.validateNetworkReachability(!skipCelluralWarning && downloadConfig.isCelluralWarning()) )
		{
			// Cached and preload: completed at once without a coroutine; cached but not preload
			// still goes through Loading.
			if (downloadConfig.isCached() && downloadConfig.isPreloadMode())
			{
				MakeDone();
			}
			else
			{
				loading = Loading();
				owner.StartCoroutine(loading);
			}
		}
		else
		{
			UnityEngine.Debug.Log("Failed to Start");
			return false;
		}

		return true;
	}

	public bool Done
	{
		get { return done; }
	}

	public bool isContext(string context)
	{
		return Config.isContext(context);
	}

	/// <summary>
	/// Only a task that was started can resume; it is cancelled without an event, then started
	/// again ignoring the cellular warning.
	/// </summary>
	public bool Resume()
	{
		if (!started)
			return false;

		Cancel(true);
		Start(true);
		return true;
	}

	public void Cancel( bool silent = false )
	{
		// Stopping by name and by the stored enumerator covers coroutines started either way.
		owner.StopCoroutine("Loading");
		if (loading != null) {
			owner.StopCoroutine(loading);
			loading = null;
		}
		Reset();
		Cleanup();

		if (!silent)
			owner.fireDownloadCancel(this);
	}

	/// <summary>
	/// Waits for the config's caching first, then makes up to three attempts; each builds a new WWW
	/// and raises onDownloadStart again.
	/// </summary>
	IEnumerator Loading()
	{
		yield return downloadConfig.WaitForCaching();

		int attempts = 3;
		Exception someex = null;
		while (attempts > 0)
		{
			download = downloadConfig.initDownload();
			owner.fireDownloadStart(this);

			yield return download;

			try
			{
				if (download != null)
				{
					if (download.error != null)
					{
						// Thrown so the catch below counts the attempt and records the message in
						// error.
						throw new Exception(String.Format("WWW [{0}] download had an error: {1}", download.url, download.error));
					}

					// A successful process ends the loop and clears any error from an earlier
					// attempt.
					if(downloadConfig.processDownload(download)) {
						attempts = 0;
						error = null;
					}
					else {
						--attempts;
						// continue still passes through finally, so the WWW is disposed before the
						// next attempt; error keeps its last value, so if every attempt only
						// returns false without throwing, error stays null and the task completes.
						continue;
					}
				}
			}
			catch (Exception e)
			{
				someex = e;
				--attempts;
				error = someex.ToString();
				UnityEngine.Debug.LogWarning(error);
			}
			finally
			{
				Cleanup();
			}
		}

		// error is cleared when an attempt succeeds, so only a task whose attempts all failed ends
		// here.
		if (error != null)
		{
			UnityEngine.Debug.LogError(error);
			// Error is only reported while the network is reachable; otherwise the check raises
			// the unreachable event, which may complete a cache-loadable task.
			if(owner.validateNetworkReachability()) {
				owner.fireDownloadError(this);
			}
		}
		else
		{
			MakeDone();
		}
	}
}
