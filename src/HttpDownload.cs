using System.Collections;
using UnityEngine;

//Book zip downloader, kept in ShelfGlobal.httpDownloader
public class HttpDownload
{
	/// <summary>
	/// Null or empty when the last download was saved.
	/// </summary>
	public string error;

	//Download url into fileName under the app data folder
	public IEnumerator download(string url, string fileName)
	{
		WWW www = new WWW (url);
		yield return www;

		error = www.error;
		if (string.IsNullOrEmpty (error)) {
			FileUtils.saveFile (fileName, www.bytes, www.bytes.Length);
		}
	}
}
