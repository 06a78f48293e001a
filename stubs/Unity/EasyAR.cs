// Stand-in for the EasyAR tracker, a device (camera and image recognition) that can't run here. A target that
// is bound and set up with an image file that exists is loaded; the host says when the camera sees its page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace EasyAR
{
	public enum StorageType { App, Assets, Absolute }

	public class TargetAbstractBehaviour : MonoBehaviour { }

	public class ImageTargetBaseBehaviour : TargetAbstractBehaviour
	{
		public event Action<TargetAbstractBehaviour> TargetFound, TargetLost;
		public event Action<ImageTargetBaseBehaviour, ImageTrackerBaseBehaviour, bool> TargetLoad, TargetUnload;
		public string targetName;
		ImageTrackerBaseBehaviour tracker;

		protected virtual void Awake() { }

		protected virtual void Start() { }

		public bool Bind(ImageTrackerBaseBehaviour tracker)
		{
			if (this.tracker != null) {
				this.tracker.targets.Remove(this);
				TargetUnload?.Invoke(this, this.tracker, true);
			}
			this.tracker = tracker;
			return true;
		}

		public bool SetupWithImage(string path, StorageType storageType, string name, Vector2 size)
		{
			targetName = name;
			bool loaded = File.Exists(path);
			if (loaded) {
				tracker.targets.Add(this);
			}
			TargetLoad?.Invoke(this, tracker, loaded);
			return true;
		}

		internal void Track(bool found)
		{
			(found ? TargetFound : TargetLost)?.Invoke(this);
		}
	}

	public class ImageTargetBehaviour : ImageTargetBaseBehaviour { }

	public class ImageTrackerBaseBehaviour : MonoBehaviour
	{
		internal List<ImageTargetBaseBehaviour> targets = new List<ImageTargetBaseBehaviour>();

		//The host: the camera sees (or loses) the page of the loaded target of that name
		public void Track(string name, bool found)
		{
			foreach (ImageTargetBaseBehaviour target in targets.Where(t => t.targetName == name).ToList()) {
				target.Track(found);
			}
		}
	}

	public class ARBuilder
	{
		public static ARBuilder Instance = new ARBuilder();

		//The trackers of the loaded scene
		public List<ImageTrackerBaseBehaviour> ImageTrackerBehaviours { get { return Engine.Active<ImageTrackerBaseBehaviour>().ToList(); } }
	}

	public class CameraDeviceBehaviour : MonoBehaviour
	{
		public bool opened = true;

		public bool Close()
		{
			opened = false;
			return true;
		}

		public bool OpenAndStart()
		{
			opened = true;
			return true;
		}
	}
}
