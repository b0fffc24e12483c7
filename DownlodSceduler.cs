/*
 * Holds configs back while the manager is busy and feeds them in one at a time. Queued requests
 * subscribe to the manager's done-all and cancel events; each event moves one config into the
 * manager, and an empty queue unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;

public class DownlodSceduler
{
	List<AbstractDownloadConfig> downloadQueue = new List<AbstractDownloadConfig>();

	public DownlodSceduler ()
	{

	}

	/// <summary>
	/// Guards against adding the same handlers twice, which would make each event move two configs.
	/// </summary>
	private bool isBind = false;
	private void bind()
	{
		if (isBind) {
			return;
		}
		isBind = true;
		DownloadManager.onDoneAllDownloads += onDoneAllDownloads;
		DownloadManager.onDownloadCancel += onDownloadCancel;
	}

	/// <summary>
	/// isBind is cleared here, so bind can subscribe again and isDownloading reflects the manager
	/// afterwards.
	/// </summary>
	private void unbind()
	{
		DownloadManager.onDoneAllDownloads -= onDoneAllDownloads;
		DownloadManager.onDownloadCancel -= onDownloadCancel;
		isBind = false;
	}

	void onDownloadCancel (DownloadTask task)
	{
		updateQueue();
	}

	void onDoneAllDownloads ()
	{
		updateQueue();
	}

	/// <summary>
	/// Moves only one config per event; the next one waits for the manager to empty again.
	/// </summary>
	private void updateQueue()
	{
		if (downloadQueue.Count > 0) {
			AbstractDownloadConfig adc = downloadQueue [0];
			downloadQueue.RemoveAt(0);
			DownloadManager.AddDownload(adc);
			
		} else if (downloadQueue.Count == 0)
		{
			unbind();
		}
	}

	/// <summary>
	/// Starts at once only when the manager has no current task; otherwise the request waits for
	/// the next done-all or cancel event.
	/// </summary>
	public void RequestDownload(AbstractDownloadConfig config)
	{
		if (DownloadManager.Get.CurTask == null) {
			DownloadManager.AddDownload(config);
		}
		else {
			bind();
			downloadQueue.Add(config);
		}
	}

	/// <summary>
	/// The local queue is cleared first, so the cancel event raised by the manager finds nothing to
	/// add and unbinds.
	/// </summary>
	public void CancelAll()
	{
		downloadQueue.Clear();
		DownloadManager.Get.Cancel();
	}

	public bool isDownloading()
	{
		return (isBind || DownloadManager.Get.CurTask != null);
	}
}
