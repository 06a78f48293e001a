// Stand-in for the AVPro Video player: it can't decode, so every video has one length (durationMs) and the
// position moves with the host's clock while playing. The host raises Stalled, Unstalled and Error.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
	public enum ErrorCode { None, LoadFailed, DecodeFailed }

	public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
	{
		public enum EventType { ReadyToPlay, Started, FirstFrameReady, FinishedPlaying, Stalled, Unstalled, Error }
	}

	public class MediaPlayer : MonoBehaviour
	{
		public enum FileLocation { AbsolutePathOrURL }

		public static float durationMs = 60000f;
		public MediaPlayerEvent Events = new MediaPlayerEvent();
		public float m_Volume;
		public string m_VideoPath;
		bool playing;
		float positionMs, since;

		//The control and info interfaces are the player itself
		public MediaPlayer Control { get { return this; } }
		public MediaPlayer Info { get { return this; } }

		public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay)
		{
			CloseVideo();
			m_VideoPath = path;
			Events.Invoke(this, MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None);
			if (autoPlay) {
				Play();
			}
			return true;
		}

		public void CloseVideo()
		{
			m_VideoPath = null;
			playing = false;
			positionMs = 0f;
		}

		public bool CanPlay() { return m_VideoPath != null; }

		public bool IsPlaying() { return playing; }

		public float GetDurationMs() { return durationMs; }

		public float GetCurrentTimeMs()
		{
			return playing ? Math.Min(positionMs + (Engine.time - since) * 1000f, durationMs) : positionMs;
		}

		public void Play()
		{
			if (!playing && CanPlay()) {
				since = Engine.time;
				playing = true;
				Events.Invoke(this, MediaPlayerEvent.EventType.Started, ErrorCode.None);
			}
		}

		public void Pause()
		{
			positionMs = GetCurrentTimeMs();
			playing = false;
		}

		public void Seek(float timeMs)
		{
			positionMs = timeMs;
			since = Engine.time;
		}
	}
}
