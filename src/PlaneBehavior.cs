/*
 * Holds the shared video-plane status and drives full-screen mode. _currentstatus is 1 when no
 * video is shown, 2 on a tracked target, 3 when pinned to the camera after a loss, 4 in full
 * screen, and 5 briefly during a slider seek. _targetstatus is 2 while a target is tracked and 1
 * after a loss. Each frame in full screen, it moves the slider to the playback progress. A click
 * that hits a collider while the plane is showing switches to full screen.
 */
using EasyAR;
using RenderHeads.Media.AVProVideo;
using System;
using UnityEngine;

public class PlaneBehavior : MonoBehaviour
{

	public static float _targetstatus = 1f;
	public static int _currentstatus = 1;
	public static Transform _lastTransform;

	void Start ()
	{
		// The screen stays on while watching.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	void Update(){


		// Writing the slider value fires onSliderValueChange, whose 0.05 threshold keeps this
		// per-frame update from causing a seek.
		if (_currentstatus == 4)  {

			float time = RwAR._mediaPlayer.Info.GetDurationMs ();
			float current_time = RwAR._mediaPlayer.Control.GetCurrentTimeMs ();
			RwARBtnAction._slider.value = current_time / time;

		}

		//Detect Mouse LeftButton Click 
		if (Input.GetMouseButtonDown(0))
		{
			// Any collider hit counts, not only the plane's.
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition); 
			RaycastHit hit;

			// Cast a ray and collect information of hitted Object
			if (Physics.Raycast(ray, out hit))
			{
				Debug.Log("Plane has been clicked!");

				//When the plane can be clicked.
				if (_currentstatus == 2 || _currentstatus == 3)
				{
					//Go Full Screen !!!
					Debug.Log ("Go to Full Screen!");
					// The camera device stays closed while in full screen; onGoOutFullScreen
					// reopens it.
					RwAR._cameraDeviceBehaviour.Close ();
					_currentstatus = 4;
					RwARBtnAction._detailBtn.SetActive (false);
					RwARBtnAction._helpBtn.SetActive (false);
					RwARBtnAction._backBtn.SetActive (false);
					RwARBtnAction._goShelfBtn.SetActive (false);
					RwAR._blackPlane.SetActive (true);

					RwAR._blackPlane.transform.SetParent(RwAR._arCamera.transform);
					// Both planes sit in front of the reality plane, the black one at z minus 1
					// and the video at z minus 2, with sizes derived from the reality plane's
					// scale. For example, a reality plane scaled x 90, z 160 gives a black plane
					// of (17.8, 1, 10) and a video plane of (14.5, 1, 7.2).
					RwAR._blackPlane.transform.localPosition = new Vector3(RwAR._realityPlane.transform.localPosition.x,RwAR._realityPlane.transform.localPosition.y,RwAR._realityPlane.transform.localPosition.z-1);
					RwAR._blackPlane.transform.localRotation = Quaternion.Euler(0f, -90f, 90f);
					RwAR._blackPlane.transform.localScale = new Vector3(RwAR._realityPlane.transform.localScale.z/9, 1f,RwAR._realityPlane.transform.localScale.x/9);
					RwAR._videoPlane.transform.SetParent(RwAR._arCamera.transform);
					RwAR._videoPlane.transform.localPosition = new Vector3(RwAR._realityPlane.transform.localPosition.x,RwAR._realityPlane.transform.localPosition.y,RwAR._realityPlane.transform.localPosition.z-2);
					RwAR._videoPlane.transform.localRotation = Quaternion.Euler(0f, -90f, 90f);
					RwAR._videoPlane.transform.localScale = new Vector3(RwAR._realityPlane.transform.localScale.z/11, 1f, RwAR._realityPlane.transform.localScale.x/12.5f);
					RwARBtnAction._goOutFullScreen.SetActive (true);
					RwARBtnAction._videoSlider.SetActive (true);

				}
			}
		}
	}

}
