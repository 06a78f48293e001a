/*
 * An EasyAR image target that plays its own video on a shared video plane. When the target is
 * found, it reports a visit to the back end, then resumes or opens its video in the shared AVPro
 * MediaPlayer and pins the plane onto itself. When the target is lost, a plane that was playing on
 * it moves to a fixed spot in front of the AR camera. State shared with PlaneBehavior and
 * RwARBtnAction tells the full-screen and back-button code where the plane now belongs.
 */
using System.Collections;
using System.Collections.Generic;
using EasyAR;
using RenderHeads.Media.AVProVideo;
using UnityEngine;

public class ImageTarget_StreamVideo : ImageTargetBehaviour
{
    /// <summary>
    /// Absolute path or URL of this target's video, set by RwAR from targets.json.
    /// </summary>
    public string videopath;
	public string bookVisit = "http://ar.example:8084/book/visitBook?bookId=";

    protected override void Awake()
    {
		base.Awake();
		TargetFound += OnTargetFound;
		TargetLost += OnTargetLost;
		TargetLoad +=OnTargetLoad;
		TargetUnload +=OnTargetUnload;
    }

	protected override void Start()
	{
		base.Start();
	}

    void OnTargetFound(TargetAbstractBehaviour behaviour)
    {
		//Visit Book Url
		StartCoroutine(requestBookVisit());

		PlaneBehavior._lastTransform = transform;
		PlaneBehavior._targetstatus = 2f;

		// Status 4 and 5 are left alone. Finding a target while in full screen therefore changes
		// only _lastTransform and _targetstatus, which onGoOutFullScreen reads later.
		if(PlaneBehavior._currentstatus==1 || PlaneBehavior._currentstatus==2 || PlaneBehavior._currentstatus ==3 ){
			RwAR._videoPlane.SetActive (true);
			RwARBtnAction._backBtn.SetActive (false);
			PlaneBehavior._currentstatus = 2;
			Debug.Log ("videopath = " + videopath);
			// The same video as last time is resumed if the player can play it, and reopened
			// otherwise; a different video replaces the current one.
			if(RwAR._lastVideo == videopath){
				if(RwAR._mediaPlayer.Control.CanPlay()){
					RwAR._mediaPlayer.m_Volume = 100;
					RwAR._mediaPlayer.Control.Play();
				} else {
					RwAR._mediaPlayer.CloseVideo();
					RwAR._mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, videopath,true);
					if(RwAR._mediaPlayer.Control.CanPlay()){
						RwAR._mediaPlayer.Control.Play();
					}
				}
			} else{
				RwAR._lastVideo = videopath;
				RwAR._mediaPlayer.CloseVideo ();
				RwAR._mediaPlayer.OpenVideoFromFile (MediaPlayer.FileLocation.AbsolutePathOrURL, videopath, true);
				if(RwAR._mediaPlayer.Control.CanPlay()){
					RwAR._mediaPlayer.Control.Play();
				}
			}
			// The plane is parented to this target so that it follows tracking.
			RwAR._videoPlane.transform.parent = transform;
			RwAR._videoPlane.transform.localPosition = new Vector3(0f, 0f, 0f);
			RwAR._videoPlane.transform.localRotation = Quaternion.Euler(180f, 0f, 180f);
			RwAR._videoPlane.transform.localScale = new Vector3(0.10666666f, 0.06f, 0.06f);
		}
        
    }

	//Request book visit data.
	private IEnumerator requestBookVisit()
	{
		// current_select_book is non-null here because RwAR.Start fills it with test data when it
		// is empty. The response is not read.
		Debug.Log ("Visit Book : " + bookVisit + ShelfGlobal.current_select_book.id);
		WWW www = new WWW (bookVisit + ShelfGlobal.current_select_book.id);
		yield return www;
	}

    void OnTargetLost(TargetAbstractBehaviour behaviour)
    {
        Debug.Log("Target Lost !");
		// The camera becomes the last transform, so leaving full screen after a loss re-parents
		// the plane to the camera.
		PlaneBehavior._lastTransform = RwAR._arCamera.transform;
		PlaneBehavior._targetstatus = 1f;
		// Only a plane shown on a target (status 2) detaches. It then sits 20 units ahead of the
		// camera, and the back button appears.
		if (PlaneBehavior._currentstatus == 2) {
			PlaneBehavior._currentstatus = 3;
			RwARBtnAction._backBtn.SetActive (true);
			RwAR._videoPlane.transform.parent = RwAR._arCamera.transform;
			RwAR._videoPlane.transform.localPosition = new Vector3(0f, 0f, 20f);
			RwAR._videoPlane.transform.localRotation = Quaternion.Euler(90f, 0f, 180f);
			RwAR._videoPlane.transform.localScale = new Vector3(0.8f, 1f, 0.45000002f);
		}

    }
	void OnTargetLoad(ImageTargetBaseBehaviour behaviour, ImageTrackerBaseBehaviour tracker, bool status)
	{
		Debug.Log ("Target Loaded.");
	}

	void OnTargetUnload(ImageTargetBaseBehaviour behaviour,ImageTrackerBaseBehaviour tracker, bool status)
	{
		Debug.Log ("Target UnLoaded.");
	}
}
