namespace MMT {

    /// <summary>
    /// AssetStreaming utility.
    /// </summary>
    public class AssetStream {
	/// <param name="zipFilePath">Wholepath of zip file</param>
	/// <param name="fileName">Filename</param>
	/// <param name="offset">Offset.</param>
	/// <param name="length">Length.</param>
	public static bool GetZipFileOffsetLength(string zipFilePath, string fileName, out long offset, out long length) {
	    // Always reports success with zero offset and length, whatever the arguments.
	    offset = 0;
	    length = 0;
	    return true;
	}

    }
}
