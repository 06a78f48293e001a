/*
 * Fetches the book list as JSON from the back end, builds one cover object per book from the
 * "book" prefab, and places the covers on four shelf panels. Each cover image is cached on disk in
 * FileUtils' per-book folders, so later runs load it locally instead of downloading it. Start
 * finds the canvas and panels before the request coroutine runs, because placing covers and
 * showing toasts both use them. A toast marks ShelfGlobal.state as TIP until its timer hides it.
 * The serializable classes here are the JsonUtility shapes for the book list and for a book's
 * targets.json.
 */
using EasyAR;
using RenderHeads.Media.AVProVideo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//Book Data
[Serializable]
public class BookData
{

	/// <summary>
	/// One book as the list endpoint describes it. Together, id and version name its cache folder,
	/// so a new version of a book gets a fresh folder and cover.
	/// </summary>
	[SerializeField]
	public int id;
	[SerializeField]
	public string bookName;
	[SerializeField]
	public int version;
	[SerializeField]
	public string coverImagePath;
	[SerializeField]
	public string zipFilePath;

	public BookData(int id, string bookName, int version, string coverImagePath, string zipFilePath)
	{
		this.id = id;
		this.bookName = bookName;
		this.version = version;
		this.coverImagePath = coverImagePath;
		this.zipFilePath = zipFilePath;
	}
}

//Book Serialization Data
[Serializable]
public class BookSerialization<T>
{
	/// <summary>
	/// JsonUtility cannot parse a bare top-level array, so the list is read from an object whose
	/// "data" field holds it, as in {"data":[{"id":1,...}]}. The private field is still filled
	/// because it is marked SerializeField.
	/// </summary>
	[SerializeField]
	List<T> data;

	public BookSerialization(List<T> data)
	{
		this.data = data;
	}

	public List<T> ToList()
	{
		return data;
	}
}

//Target Data
[Serializable]
public class TargetObj
{
	[SerializeField]
	public string image;
	[SerializeField]
	public string name;
	[SerializeField]
	public string videopath;
	public TargetObj(string image, string name, string videopath)
	{
		this.image = image;
		this.name = name;
		this.videopath = videopath;
	}
}

//Target Serialization Data
[Serializable]
public class TargetSerialization<T>
{
	/// <summary>
	/// Shape of a book's targets.json: a "webpage" string plus an "images" array of TargetObj
	/// entries.
	/// </summary>
	[SerializeField]
	public string webpage;
	[SerializeField]
	List<T> images;

	public TargetSerialization(List<T> images)
	{
		this.images = images;
	}

	public List<T> ToList()
	{
		return images;
	}
}

//Shelf static Object, global variables in Package
public class ShelfGlobal
{
	/// <summary>
	/// Static state shared across scenes: RwAR and the image targets read current_select_book, and
	/// the toast code in BookShelf switches state between TIP and BLANK.
	/// </summary>
	public static STATE state;
	public static HttpDownload httpDownloader = new HttpDownload ();

	//Cover Panel Click
	public static BookData current_select_book = null;
}

public class BookShelf : MonoBehaviour
{

	List<BookData> books;
	GameObject shelfCanvas;
	GameObject m_toast ;
	GameObject priPanel;

	/// <summary>
	/// Endpoint that answers with the BookSerialization JSON.
	/// </summary>
	string listBookUrl = "http://ar.example:8084/book/listBook";

	/// <summary>
	/// Filled by name in initCompment; loadBookOnShelf depends on all four entries being present.
	/// </summary>
	GameObject[] shelfPanels = new GameObject[4];

	void Start()
	{
		initCompment ();
		initBookShelf ();
	}

	void Update()
	{
		// Back and Home keys quit the app, on Android only.
		if (Application.platform == RuntimePlatform.Android) {
			if(Input.GetKeyDown(KeyCode.Escape)){
				Application.Quit();
			}
			if(Input.GetKeyDown(KeyCode.Home)){
				Application.Quit();
			}
		}
	}

	//Initial objects & components
	private void initCompment()
	{
		ShelfGlobal.state = STATE.BLANK;
		shelfCanvas = GameObject.Find("ShelfCanvas");
		shelfPanels[0] = GameObject.Find("Panel1");
		shelfPanels[1] = GameObject.Find("Panel2");
		shelfPanels[2] = GameObject.Find("Panel3");
		shelfPanels[3] = GameObject.Find("Panel4");

		m_toast = shelfCanvas.transform.Find("TipsPanel").gameObject;
		// The privacy panel is shown only while no "use.lic" file exists in the RWAR data folder.
		if(!FileUtils.checkFileExist("use.lic")){
			priPanel = shelfCanvas.transform.Find ("PrivacyPanel").gameObject;
			priPanel.SetActive (true);
		} else{
			priPanel = shelfCanvas.transform.Find ("PrivacyPanel").gameObject;
			priPanel.SetActive (false);
		}
	}

	private void initBookShelf()
	{
		StartCoroutine(requestBookShelfData());	
	}

	//Request book data from back-end
	private IEnumerator requestBookShelfData()
	{
		WWW www = new WWW (listBookUrl);
		yield return www;

		// On a network error a three-second toast is shown and the shelf stays empty.
		if (!string.IsNullOrEmpty (www.error)) {
			showToastUI ("获取图书数据失败,请检查网络.", 3);
		} else {
			Debug.Log (www.text);
			BookSerialization<BookData> bookSerialization = JsonUtility.FromJson<BookSerialization<BookData>> (www.text);

			books = bookSerialization.ToList ();
			if (books.Count > 0) {
				
				//Load Book On Shelf
				loadBookOnShelf();
				
			} else {

				Debug.Log ("Empty Shelf.");
				showToastUI ("没有书籍信息.", 3);
			
			}

		}

	}
	
	private void loadBookOnShelf()
	{
		int count = 0;
		foreach(BookData bookData in books)
		{
			// Three books go on each panel, so the fifth book (count 4) goes to Panel2. Books past
			// the twelfth go on Panel4.
			GameObject shelfLayer = shelfPanels[Math.Min(count/3, shelfPanels.Length - 1)];
			buildBook (bookData, shelfLayer);
			count++;
		}
	}

	//Combine Book Data and UI component
	private GameObject buildBook(BookData bookData, GameObject shelfLayer)
	{
		// Each book is a fresh instance of the Resources prefab "book", created with no parent. It
		// joins a panel only once its cover loads, so covers that must be downloaded are attached
		// in the order their downloads finish, not in list order.
		GameObject mprefab = Resources.Load ("book")as GameObject;
		GameObject mbook = GameObject.Instantiate (mprefab, null, true);
		mbook.AddComponent<CoverAction>();
		CoverAction cover_action = mbook.GetComponent<CoverAction> ();
		cover_action.book = bookData;

		// The root folder must exist before the cover is saved, because saveFile creates only the
		// file itself.
		if (!FileUtils.checkBookRootExist (bookData.id, bookData.version)) {
			FileUtils.createBookRootFolder (bookData.id, bookData.version);
		}
		if (!FileUtils.checkBookCoverExist (bookData.id, bookData.version)) {
			StartCoroutine(loadCoverImage(bookData, mbook, shelfLayer));
		} else {
			loadBookCover (FileUtils.getBookCoverPath (bookData.id, bookData.version), mbook, shelfLayer);
		}
		return mbook;
	}

	//Download cover jpeg image.
	private IEnumerator loadCoverImage(BookData bookData, GameObject m_book, GameObject shelfLayer)
	{
		WWW www = new WWW (bookData.coverImagePath);
		yield return www;

		if (!string.IsNullOrEmpty (www.error)) {
			Debug.Log ("下载封面失败:" + www.error);
		} else {

			byte[] info = www.bytes;
			// saveFile skips any file that already exists, so a cover already on disk is never
			// rewritten.
			FileUtils.saveCoverFile(bookData.id, bookData.version, info, info.Length);
			loadBookCover(FileUtils.getBookCoverPath(bookData.id, bookData.version), m_book, shelfLayer);
		}
	}

	public void showToastUI(string str, float time)
	{
		Text info = m_toast.transform.Find ("InfoPanel/TipText").GetComponent<Text> ();
		info.text = str;
		ShelfGlobal.state = STATE.TIP;
		m_toast.SetActive (true);
		StartCoroutine (closeTipsPanel (time));
	}

	private IEnumerator closeTipsPanel(float time)
	{
		Debug.Log ("close tip panel start.");
		yield return new WaitForSeconds (time);
		Debug.Log ("close tip panel end.");
		m_toast.SetActive (false);
		ShelfGlobal.state = STATE.BLANK;
	}

	//Load Cover From Local File
	private void loadBookCover(string url, GameObject m_object, GameObject shelfLayer)
	{
		
		WWW loader = new WWW ("file://" + url);
		Texture2D m_Texture2D = loader.texture;
		loader.Dispose ();

		// If no texture comes back, only a log line is written and the book object never gets a
		// panel parent.
		if (m_Texture2D) {
			if (m_object) {
				Image m_Image = m_object.GetComponent<Image> ();

				if (m_Image) {
					m_Image.sprite = Sprite.Create (m_Texture2D, new Rect (0, 0, m_Texture2D.width, m_Texture2D.height), Vector2.zero);

					// Assigning a parent keeps the world transform, so local scale is reset to 1
					// and the cover is given a fixed 220 by 260 size on its panel.
					m_object.transform.parent = shelfLayer.transform;
					m_object.GetComponent<RectTransform> ().sizeDelta = new Vector2 (220, 260);
					m_object.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);

				}
			}
		} else {
			Debug.Log ("Can not load texture2D file from url : " + url);
		}
	}	
}
