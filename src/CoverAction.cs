using System.Collections;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//Book cover on the shelf: a click opens the book in the AR scene
public class CoverAction : MonoBehaviour
{
	public BookData book;

	void Start()
	{
		GetComponent<Button> ().onClick.AddListener (() => { onCoverClick (); });
	}

	//Ignored while a toast shows or a download runs
	public void onCoverClick()
	{
		if (ShelfGlobal.state != STATE.BLANK) {
			return;
		}
		ShelfGlobal.current_select_book = book;
		StartCoroutine (openBook ());
	}

	/// <summary>
	/// The assets are downloaded and extracted once, into book_{id}_{version}/assets/. A failed
	/// download shows a toast and stays on the shelf.
	/// </summary>
	private IEnumerator openBook()
	{
		if (!FileUtils.checkBookTargetJsonExist (book.id, book.version)) {
			if (!FileUtils.checkBookAssetFileExist (book.id, book.version)) {
				ShelfGlobal.state = STATE.DOWNLOADING;
				IEnumerator download = ShelfGlobal.httpDownloader.download (book.zipFilePath, "book_" + book.id + "_" + book.version + "/assets.zip");
				while (download.MoveNext ()) {
					yield return download.Current;
				}
				ShelfGlobal.state = STATE.BLANK;
				if (!string.IsNullOrEmpty (ShelfGlobal.httpDownloader.error)) {
					FindObjectOfType<BookShelf> ().showToastUI ("下载图书失败,请检查网络.", 3);
					yield break;
				}
			}
			ZipFile.ExtractToDirectory (FileUtils.getBookAssetsZipPath (book.id, book.version), FileUtils.getBookAssetsPath (book.id, book.version), true);
		}
		SceneManager.LoadScene ("RwAR");
	}
}
