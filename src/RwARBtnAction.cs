/*
 * Wires up the AR scene's buttons and keeps them in statics that PlaneBehavior and the image
 * targets also show and hide. The help notice closes itself five seconds after start and after
 * each help click. The detail button opens the page URL that RwAR read from targets.json, and the
 * shelf button loads the BookShelf scene. Leaving full screen reopens the camera and puts the
 * video plane back where _targetstatus says it belongs, and the back button hides a camera-pinned
 * video.
 */
using EasyAR;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class RwARBtnAction : MonoBehaviour {

	public static GameObject _noticePanel;
	public static GameObject _helpBtn;
	public static GameObject _detailBtn;
	public static GameObject _backBtn;
	public static GameObject _closeBtn;
	public static GameObject _goShelfBtn;
	public static GameObject _goOutFullScreen;
	public static GameObject _btnCanvas;
	public static GameObject _videoSlider;
	public static Slider _slider;
	public static string _detailUrl;

	void Start()
	{
		_btnCanvas = GameObject.Find("BtnCanvas");
		_noticePanel = GameObject.Find("NoticePanel");
		_helpBtn = GameObject.Find("HelpBtn");
		_detailBtn = GameObject.Find("DetailBtn");
		_backBtn = GameObject.Find("BackBtn");
		_closeBtn = GameObject.Find("CloseBtn");
		_goShelfBtn = GameObject.Find("GoShelfBtn");
		// Transform.Find reaches inactive children, which GameObject.Find does not.
		_goOutFullScreen = _btnCanvas.transform.Find("FullScreenGoBack").gameObject;
		_videoSlider = _btnCanvas.transform.Find("VideoSlider").gameObject;
		_slider = _videoSlider.GetComponent<Slider>();
		_backBtn.SetActive(false);
		StartCoroutine(yieldCloseNotice());
		_helpBtn.GetComponent<Button>().onClick.AddListener(()=>{onHelpBtnClick();});
		_detailBtn.GetComponent<Button>().onClick.AddListener(()=>{onDetailBtnClick();});
		_backBtn.GetComponent<Button>().onClick.AddListener(()=>{onBackBtnClick();});
		_closeBtn.GetComponent<Button>().onClick.AddListener(()=>{onCloseNoticeBtnClick();});
		_goShelfBtn.GetComponent<Button>().onClick.AddListener(()=>{onGoShelfBtnClick();});
		_goOutFullScreen.GetComponent<Button>().onClick.AddListener(()=>{onGoOutFullScreen();});

		_slider.onValueChanged.AddListener(onSliderValueChange);
	}

	/// <summary>
	/// Seeks only when the new value is more than 0.05 away from the current progress, so
	/// PlaneBehavior's own slider writes do nothing. For example, with a 100000 ms video at 30000
	/// ms, dragging to 0.5 gives p = 0.2 and a seek to 50000 ms.
	/// </summary>
	public void onSliderValueChange(float value)
	{
		float time = RwAR._mediaPlayer.Info.GetDurationMs ();
		float current_time = RwAR._mediaPlayer.Control.GetCurrentTimeMs ();
		float p = value - current_time / time;
		if (p > 0.05 || p < -0.05) {
			
			// Status goes back to 4 before the method returns, so Update only ever sees 4.
			PlaneBehavior._currentstatus = 5;
			RwAR._mediaPlayer.Control.Seek(value * RwAR._mediaPlayer.Info.GetDurationMs());
			PlaneBehavior._currentstatus = 4;

		}
	}

	//Go out full screen && Video plane back to normal
	public void onGoOutFullScreen()
	{
		Debug.Log ("Go to Normal");
		_detailBtn.SetActive (true);
		_helpBtn.SetActive (true);
		_goShelfBtn.SetActive (true);
		RwAR._cameraDeviceBehaviour.OpenAndStart ();
		RwAR._blackPlane.SetActive (false);
		// After a loss, the plane returns to the front of the camera (status 3, back button
		// shown); while a target is tracked, it returns onto the target (status 2).
		if (PlaneBehavior._targetstatus == 1f) {
			PlaneBehavior._currentstatus = 3;
			_backBtn.SetActive (true);
			// _lastTransform is the camera after a loss, and otherwise the target found last.
			RwAR._videoPlane.transform.parent = PlaneBehavior._lastTransform;
			RwAR._videoPlane.transform.localPosition = new Vector3(0f, 0f, 20f);
			RwAR._videoPlane.transform.localRotation = Quaternion.Euler(90f, 0f, 180f);
			RwAR._videoPlane.transform.localScale = new Vector3(0.8f, 1f, 0.45000002f);
		} else if(PlaneBehavior._targetstatus == 2f)
		{
			PlaneBehavior._currentstatus = 2;
			_backBtn.SetActive (false);
			RwAR._videoPlane.transform.parent = PlaneBehavior._lastTransform;
			RwAR._videoPlane.transform.localPosition = new Vector3(0f, 0f, 0f);
			RwAR._videoPlane.transform.localRotation = Quaternion.Euler(180f, 0f, 180f);
			RwAR._videoPlane.transform.localScale = new Vector3(0.10666666f, 0.06f, 0.06f);
		}
		_goOutFullScreen.SetActive (false);
		_videoSlider.SetActive (false);
	}

	//On Help Button Click
	public void onHelpBtnClick()
	{
		// An earlier pending close is stopped, so the panel shows for the full five seconds.
		StopAllCoroutines ();
		openNotice ();
		StartCoroutine (yieldCloseNotice());
	}

	//On Detail Button Click
	public void onDetailBtnClick()
	{
		Application.OpenURL (_detailUrl);
	}

	//On Close Button Click
	public void onCloseNoticeBtnClick()
	{
		closeNotice ();
	}

	private IEnumerator yieldCloseNotice()
	{
		yield return new WaitForSeconds (5);
		closeNotice ();
	}

	//Close the Notice Panel
	public void closeNotice()
	{
		if (_noticePanel != null) {
			_noticePanel.SetActive (false);
		}
	}

	//Open the Notice Panel
	public void openNotice()
	{
		if (_noticePanel != null) {
			_noticePanel.SetActive (true);
		}
	}

	//Click BackButton , back to idle page.
	public void onBackBtnClick()
	{
		// Only a camera-pinned video can be dismissed. Setting status 1 lets the next target found
		// show the plane again.
		if (PlaneBehavior._currentstatus == 3) {
			PlaneBehavior._currentstatus = 1;
			_backBtn.SetActive (false);
			RwAR._mediaPlayer.Pause ();
			RwAR._videoPlane.SetActive (false);
		}
	}

	public void onGoShelfBtnClick()
	{
		SceneManager.LoadScene ("BookShelf");
	}

}
