/*
 * Describes downloads of remote data and what happens to each once fetched. An abstract base holds
 * the URL, version and size fields and keeps the last processed version in PlayerPrefs; two
 * subclasses handle asset bundles and JSON text. initDownload creates the request, and
 * processDownload takes the finished WWW, records the version, then runs the subclass's
 * processData. Bundles pass through two stages, a temporary file cache and then Unity's versioned
 * cache, linked by the fromCache flag that initDownload sets. JSON text is kept in PlayerPrefs per
 * URL and version, so loadFromCashe can replay it without a download.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base for one download: subclasses supply processData and may override the cache hooks, and the
/// version field is what gets stored under the URL's PlayerPrefs key.
/// </summary>
public abstract class AbstractDownloadConfig {
    protected string   url;
    protected int      version;            //< aktualna wersja
    protected bool     showWarningForCellural;
    protected bool     preloadMode;        //< nie mamy callbacka, zapisujemy cache, ale nie ma callbacka
    protected long     size;               //< rozmiar pliku
    protected long     usize;              //< rozmiar rozpakowany[dla AB]
    protected string   context;            //< tylko do testów

    /// <summary>
    /// Consumes a finished download; DownloadBundle returns false when it only stored the bytes in
    /// its temporary cache, and DownloadJson always returns true.
    /// </summary>
    protected abstract bool processData(WWW download);

    protected AbstractDownloadConfig(string url, int version, bool showWarningForCellural=false) {
        this.url                   = url;
        this.version               = version;
        this.showWarningForCellural = showWarningForCellural;
    }

    public bool isCelluralWarning() {
        return showWarningForCellural;
    }
    public bool isPreloadMode() {
        return preloadMode;
    }
    public long getSize() {
        return size;
    }
    public long getUncompresedSize() {
        return usize;
    }
    /// <summary>
    /// Plain string equality, so a null argument matches a config whose context was never set.
    /// </summary>
    public bool isContext(string context) {
        return context == this.context;
    }

    /// <summary>
    /// Defaults for configs with no local copy: nothing can be loaded and nothing counts as cached.
    /// DownloadJson overrides loadFromCashe and DownloadBundle overrides isCached.
    /// </summary>
    public virtual bool loadFromCashe() {
        return false;
    }
	public virtual bool isCached() {
		return false;
	}
	public virtual WWW initDownload() {
        Debug.Log("INIT DOWNLOAD: " + url + "@" + version);

        // The current game time is appended as a URL fragment, so calls made at different times
        // build different request strings.
        return new WWW(url + "#" + Time.time.ToString() );
	}
    /// <summary>
    /// Yields a single frame; DownloadBundle overrides this to wait for Unity's cache.
    /// </summary>
    public virtual IEnumerator WaitForCaching() {
        yield return null;
    }

    public bool processDownload(WWW download) {
        // The version is written before processData runs, so it is recorded even when processData
        // returns false or throws.
        saveCachedVersion();

        return processData(download);
    }

    /// <summary>
    /// One key per URL: configs that share a URL overwrite each other's stored version.
    /// </summary>
    private string getVersionKey() {
        return "VERSION_" + url;
    }
    /// <summary>
    /// With save false the value is only set in PlayerPrefs and reaches disk on a later
    /// PlayerPrefs.Save.
    /// </summary>
    protected void saveCachedVersion(bool save=true) {
        PlayerPrefs.SetInt(getVersionKey(), version);
        if (save) {
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Checks only that some version was stored for this URL, not that it equals the current
    /// version.
    /// </summary>
    public bool isCachedVersion() {
        return PlayerPrefs.HasKey(getVersionKey());
    }
    /// <summary>
    /// Replaces the configured version with the stored one, or with 1 when nothing was stored.
    /// </summary>
    public void loadCachedVersion() {
        version = PlayerPrefs.GetInt(getVersionKey(), 1);
    }
}

/// <summary>
/// Fetches an asset bundle in two passes: a network fetch whose bytes go to WWWCache, then a load
/// of that file through Unity's versioned cache, which opens the bundle and hands it to the
/// callback.
/// </summary>
public class DownloadBundle : AbstractDownloadConfig {
    public delegate void ProcessDownloadDelegate(AssetBundle bundle);

    private ProcessDownloadDelegate onProcessDownload;
    private bool fromCache;

    private string hash;

    public DownloadBundle(string url, int version, ProcessDownloadDelegate onProcessDownload, bool showWarningForCellural=false, long size=0, long usize=0, string hash=null, string context=null) : base (url, version, showWarningForCellural)
    {
        this.onProcessDownload = onProcessDownload;
        preloadMode = (this.onProcessDownload == null);
        this.size = size;
        // Uncompressed size is never below the download size: size 500 with usize 0 stores 500,
        // and size 500 with usize 800 keeps 800.
        this.usize = (size <= usize)?usize : size;
        this.hash = hash;
        this.context = context;
    }

    /// <summary>
    /// Counts as cached if the temporary file exists or Unity's cache holds the file URL at this
    /// version; MarkAsUsed also refreshes that entry's last-used time.
    /// </summary>
    public override bool isCached()
    {
		string path = WWWCache.UrlToCachePath(url);

       bool mark = Caching.MarkAsUsed("file://" + path, version);

		bool normalCache = WWWCache.HasCachePath(path);
		return mark || normalCache;
	}

	public override WWW initDownload() {
		string path = WWWCache.UrlToCachePath(url);

		bool normalCache = WWWCache.HasCachePath(path);
		bool mark = Caching.MarkAsUsed("file://" + path, version);
		Debug.Log("INIT DOWNLOAD: " + url + "@" + version + " fromCache: " + (normalCache || mark) + " [temp:" + normalCache + "/cache:" + mark + "]");

		// Either cache sends the load through LoadFromCacheOrDownload on the local file path, and
		// fromCache tells processData that this is the second pass.
		if (normalCache || mark) {
			// When both copies exist, the temporary file is dropped and Unity's cached entry for
			// this version is used.
			if (mark && normalCache) {
				WWWCache.DeleteCache(url);
			}
			fromCache = true;
			return WWW.LoadFromCacheOrDownload("file://" + path, version);
		}
		// No local copy: fetch from the network, and processData will then store the bytes instead
		// of opening them.
		return new WWW(url + "#" + Time.time.ToString() );
	}

	protected override bool processData(WWW download) {

        // First pass: the bytes are kept only if no hash was given or Utils.isHashMatch accepts
        // them; a mismatch is only logged, and nothing is cached.
        if (fromCache == false) {
            // add to temporary cache
            byte[] bytes = download.bytes;
            if (hash == null || Utils.isHashMatch(bytes, hash)) {
		        WWWCache.WriteCache(url, bytes);
            } else {
                Debug.LogWarning("Checksum/HASH: " + hash + " does not match for url:" + url + " ver:" + version);
            }

            // The bundle is not opened on this pass; only a download started from initDownload's
            // cache branch reaches the code below.
            return false;
        }
        // delete temporary cache
        WWWCache.DeleteCache(url);
        // Second pass: in preload mode the bundle stays unopened in Unity's cache; otherwise it is
        // opened, passed to the callback, then unloaded with false, which frees the bundle but
        // keeps assets already loaded from it.
        if (preloadMode == false) {
            AssetBundle bundle = download.assetBundle;
            if (bundle != null) {
                if (onProcessDownload != null) {
                    onProcessDownload(bundle);
                }
                bundle.Unload(false);
            } else {
                Debug.LogError("Null AssetBundle for url:" + url + " ver:" + version);
            }
        }

        // True even when the bundle was null, so a failed load shows only in the log.
        return true;
    }

    /// <summary>
    /// Waits frame by frame until Unity's cache system reports ready, since initDownload and
    /// isCached query it.
    /// </summary>
    public override IEnumerator WaitForCaching() {
        while (!Caching.ready) {
            yield return null;
        }
    }
}

/// <summary>
/// Downloads JSON text, keeps a copy in PlayerPrefs and passes the decoded table to an optional
/// callback.
/// </summary>
public class DownloadJson : AbstractDownloadConfig {
    public delegate void ProcessDownloadDelegate(Hashtable json);

    private ProcessDownloadDelegate onProcessDownload;

    public DownloadJson(string url, int version, ProcessDownloadDelegate onProcessDownload, bool showWarningForCellural=false) : base(url, version, showWarningForCellural)
    {
        this.onProcessDownload = onProcessDownload;
        preloadMode = (this.onProcessDownload == null);
    }
    
    protected override bool processData(WWW download) {
        string json = download.text;
        // save local
        PlayerPrefs.SetString(getSerializationKey(), json);
        PlayerPrefs.Save();

        // use it
        if (onProcessDownload != null) {
            // The cast throws InvalidCastException if the decoder returns a value that is not a
            // Hashtable.
            onProcessDownload((Hashtable)JSON.JsonDecode(json));
        }

        return true;
    }

    /// <summary>
    /// Replays the copy stored for this exact URL and version; returns true whenever a copy
    /// existed, even with no callback to receive it.
    /// </summary>
    public override bool loadFromCashe() {
        if (PlayerPrefs.HasKey(getSerializationKey())) {
            if (onProcessDownload != null) {
                onProcessDownload((Hashtable)JSON.JsonDecode(PlayerPrefs.GetString(getSerializationKey())));
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// URL and version are joined with no separator: url cfg at version 3 gives JSON_cfg3, so a new
    /// version never reads an older copy.
    /// </summary>
    private string getSerializationKey() {
        return "JSON_" + url + version;
    }
}
