/*
 * Sets up the AR scene for the selected book. It reads the book's targets.json and creates one
 * ImageTarget_StreamVideo per entry, each bound to the first image tracker. It also caches scene
 * objects and the AVPro MediaPlayer in statics that the targets, PlaneBehavior and RwARBtnAction
 * use, and hands the detail page URL from the same JSON to RwARBtnAction. Media events toggle a
 * loading panel during stalls and reopen the last video after an error, seeking back to the
 * failure time once it is ready. On destroy, every created target is unbound from the tracker.
 */
using EasyAR;
using RenderHeads.Media.AVProVideo;
using System.Collections.Generic;
using UnityEngine;

public class RwAR : MonoBehaviour
{
	/// <summary>
	/// Path of the video that a target opened last; error recovery reopens it.
	/// </summary>
	public static string _lastVideo = string.Empty;
	/// <summary>
	/// Where the error handler's reopened video is sought to once it is ready; -1 for none.
	/// </summary>
	float _resumeTimeMs = -1;

	List<ImageTarget_StreamVideo> targetList;
	public static MediaPlayer _mediaPlayer;
	public static GameObject _videoPlane;
	public static GameObject _realityPlane;
	public static GameObject _blackPlane;
	public static GameObject _loadingPlane;
	public static Camera _arCamera;
	public static float _width;
	public static float _height;
	public static float _wscale;
	public static CameraDeviceBehaviour _cameraDeviceBehaviour;

    void Start()
    {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
        targetList = new List<ImageTarget_StreamVideo>();

		BookData bookData = ShelfGlobal.current_select_book;
        // With no book chosen, book 1 version 1 is used and stored globally so that the visit
        // request has an id.
        if (bookData == null)
        {
            Debug.Log("Book is NULL. Use Test Data.");
            bookData = new BookData(1, "Test", 1, "Test", "Test");
            ShelfGlobal.current_select_book = bookData;
        }
        string info = FileUtils.readTargetsJson(bookData.id, bookData.version);

        // Without targets.json, none of the scene objects or the media player are looked up, so
        // the other scripts' statics that depend on them stay unset.
        if (info != null)
        {
            TargetSerialization<TargetObj> targetSerialization = JsonUtility.FromJson<TargetSerialization<TargetObj>>(info);
            RwARBtnAction._detailUrl = targetSerialization.webpage;
            List<TargetObj> items = targetSerialization.ToList();

            for (int i = 0; i < items.Count; i++)
            {
                GameObject obj = new GameObject("ImageTarget-TransparentVideo-DynamicLoad");
                ImageTarget_StreamVideo target = obj.AddComponent<ImageTarget_StreamVideo>();
                target.videopath = items[i].videopath;
                target.Bind(ARBuilder.Instance.ImageTrackerBehaviours[0]);
                // Image names in the JSON are relative to the book's assets folder.
                string targetpath = FileUtils.getBookAssetsPath(bookData.id, bookData.version) + items[i].image;
                Debug.Log("Load Image From : " + targetpath);
                // Each target is set up from the absolute image path, with 8.56 by 5.40 as its
                // size.
                target.SetupWithImage(targetpath, StorageType.Absolute, items[i].name, new Vector2(8.560f, 5.40f));
                targetList.Add(target);
            }

            

            _arCamera = Camera.main;
			_cameraDeviceBehaviour = GameObject.Find ("CameraDevice").GetComponent<CameraDeviceBehaviour> ();
            _videoPlane = GameObject.Find("VideoPlane");
            // Each object is found while active and only then hidden, because GameObject.Find
            // finds active objects only.
            _videoPlane.SetActive(false);
            _realityPlane = GameObject.Find("RealityPlane");
            _blackPlane = GameObject.Find("BlackPlane");
            _blackPlane.SetActive(false);
            _loadingPlane = GameObject.Find("LoadingPanel");
            _loadingPlane.SetActive(false);

            GameObject go = GameObject.Find("AvProVideoMediaPlayer");
            _mediaPlayer = go.GetComponent<MediaPlayer>();

			_mediaPlayer.Events.AddListener(OnVideoEvent);

            SetBasicValues();

        }

    }

	public void OnVideoEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
	{
		switch (et)
		{
		case MediaPlayerEvent.EventType.ReadyToPlay:
			Debug.Log("Media Video Ready to Play...");
			// A seek is pending only after an error reopen. It is cleared here so that later ready
			// events do not seek.
			if (_resumeTimeMs >= 0) {
				mp.Control.Seek(_resumeTimeMs);
				_resumeTimeMs = -1;
			}
			break;
		case MediaPlayerEvent.EventType.Started:
			Debug.Log("Media Video Started ...");
			break;
		case MediaPlayerEvent.EventType.FirstFrameReady:
			Debug.Log("Media Video First Frame Ready ...");
			break;
		case MediaPlayerEvent.EventType.FinishedPlaying:
			Debug.Log("Media Video Finished Playing ...");
			break;
		case MediaPlayerEvent.EventType.Stalled:

			_loadingPlane.SetActive(true);
			break;
		case MediaPlayerEvent.EventType.Unstalled:

			_loadingPlane.SetActive(false);
			break;
		case MediaPlayerEvent.EventType.Error:
			// The time is read before the last video is reopened, and sought to once it is ready to
			// play, so playback continues near where it failed.
			float current_time = mp.Control.GetCurrentTimeMs();
			Debug.Log("Current time ms:" + current_time);
			_resumeTimeMs = current_time;
			// Reopens with autoplay from _lastVideo, which each target sets to the video it
			// opened.
			mp.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, _lastVideo, true);
			break;
		}
		Debug.Log ("Event : " + et.ToString ());
	}

	void Update(){
	
		if (Application.platform == RuntimePlatform.Android) {
			if(Input.GetKeyDown(KeyCode.Escape)){
				Application.Quit();
			}
			if(Input.GetKeyDown(KeyCode.Home)){
				Application.Quit();
			}
		}
	}

    void OnDestroy()
    {
        if (targetList != null)
        {
			for (int i = 0; i < targetList.Count; i++) {
                // Unbinding detaches each created target from the tracker.
                targetList[i].Bind(null);
            }
        }
    }

	/// <summary>
	/// _wscale is the long side divided by the short side, so 1920 by 1080 gives 1.78 in either
	/// orientation. A square screen leaves it unchanged.
	/// </summary>
	private void SetBasicValues()
	{
		_width = Screen.width;
		_height = Screen.height;
		if (_width > _height) {
			_wscale = _width / _height;
		} else if (_height > _width) {
			_wscale = _height / _width;
		}
	}
}
