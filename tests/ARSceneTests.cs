using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ARSceneTests : AppTest
{
	/// <summary>
	/// What Show prints once page p21 is found: the VideoPlane line comes right under the image
	/// target named p21, which means it has become that target's child.
	/// </summary>
	const string Page1 = "ImageTarget-TransparentVideo-DynamicLoad target p21\nImageTarget-TransparentVideo-DynamicLoad/VideoPlane\n";

	[Fact]
	public void SelectedBookMakesOneTargetAPage()
	{
		string show = OpenBook();
		Assert.Contains("ImageTarget-TransparentVideo-DynamicLoad target p21\nImageTarget-TransparentVideo-DynamicLoad target p22\n", show);
		Assert.Equal("http://ar.example/book2", RwARBtnAction._detailUrl);
		Assert.Contains(Page1, Do("see p21"));

		// Book 2's assets are moved into book 1's folder, and the statics are reset by Start.
		// Loading RwAR straight away must still leave a selected book of version 1 with its page
		// p22.
		Directory.Move(data + "/RWAR/book_2_1/assets", data + "/RWAR/book_1_1/assets");
		Start();
		SceneManager.LoadScene("RwAR");
		Engine.Frame();
		Assert.Equal(1, ShelfGlobal.current_select_book.version);
		Assert.Contains("target p22", Example.Show());

		// With targets.json gone, the reloaded scene shows no image target at all.
		File.Delete(data + "/RWAR/book_1_1/assets/targets.json");
		Do("click GoShelfBtn");
		SceneManager.LoadScene("RwAR");
		Engine.Frame();
		Assert.DoesNotContain("target", Example.Show());
	}

	[Fact]
	public void FoundPagePlaysItsVideoAndReportsVisit()
	{
		OpenBook();
		int visits = BookServer.visits.GetValueOrDefault(2);
		string show = Do("see p21");
		Assert.Equal(visits + 1, BookServer.visits[2]);
		Assert.Contains(Page1, show);
		Assert.Contains("AvProVideoMediaPlayer video v21 playing at 0 ms", show);

		// The video keeps playing while its page is lost. After wait 10, the stub's position is 0
		// + 10 × 1000 = 10000 ms when the page is found again.
		Assert.Contains("video v21 playing at 10000 ms", Do("lose p21", "wait 10", "see p21"));
		show = Do("see p22");
		Assert.Contains("video v22 playing at 0 ms", show);
		Assert.Contains("target p22\nImageTarget-TransparentVideo-DynamicLoad/VideoPlane\n", show);
	}

	[Fact]
	public void LostVideoFloatsUntilBack()
	{
		OpenBook();
		string show = Do("see p21", "lose p21");
		Assert.Contains("Main Camera/VideoPlane\n", show);
		Assert.Contains("BtnCanvas/BackBtn\n", show);

		show = Do("click BackBtn");
		Assert.Contains("video v21 paused", show);
		Assert.DoesNotContain("VideoPlane", show);
		Assert.DoesNotContain("BackBtn", show);
	}

	[Fact]
	public void TapGoesFullScreenWithSeekingSlider()
	{
		OpenBook();
		string show = Do("see p21", "wait 30", "tap VideoPlane", "show");
		Assert.Contains("CameraDevice closed", show);
		Assert.Contains("Main Camera/BlackPlane\nMain Camera/VideoPlane\n", show);
		Assert.Contains("BtnCanvas\nBtnCanvas/FullScreenGoBack\nBtnCanvas/VideoSlider value 0.5\nRwAR", show);
		// The tap came after wait 30, so the slider shows 30000 / 60000 = 0.5. Moving it to 0.52
		// leaves the position at 30000, while 0.6 seeks to 0.6 × 60000 = 36000 ms.
		Assert.Contains("playing at 30000 ms", Do("slide 0.52"));
		Assert.Contains("playing at 36000 ms", Do("slide 0.6"));

		show = Do("click FullScreenGoBack");
		Assert.Contains("CameraDevice open", show);
		Assert.Contains("BtnCanvas\nBtnCanvas/HelpBtn\nBtnCanvas/DetailBtn\nBtnCanvas/GoShelfBtn\nRwAR", show);
		Assert.Contains(Page1, show);

		show = Do("lose p21", "tap VideoPlane", "click FullScreenGoBack");
		Assert.Contains("Main Camera/VideoPlane\n", show);
		Assert.Contains("BtnCanvas/BackBtn\n", show);
	}

	[Fact]
	public void NoticeHelpDetailAndShelfButtons()
	{
		Assert.Contains("BtnCanvas/NoticePanel\n", OpenBook());
		Assert.DoesNotContain("NoticePanel", Do("wait 5"));
		Assert.Contains("NoticePanel", Do("click HelpBtn"));
		Assert.DoesNotContain("NoticePanel", Do("wait 5"));
		Assert.DoesNotContain("NoticePanel", Do("click HelpBtn", "click CloseBtn"));

		// OpenURL only prints, so capturing the console output is how the opened link is seen.
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		Do("click DetailBtn");
		Assert.Contains("OpenURL http://ar.example/book2", output.ToString());
		Assert.Contains("ShelfCanvas", Do("click GoShelfBtn"));
	}

	[Fact]
	public void StallShowsLoadingAndErrorReopensWhereItWas()
	{
		OpenBook();
		Assert.Contains("LoadingPanel", Do("see p21", "video Stalled"));
		Assert.DoesNotContain("LoadingPanel", Do("video Unstalled"));
		// Do pauses the player before it raises Error. Playing again at 20000 ms shows that the
		// video reopens at the position it had reached.
		Assert.Contains("video v21 playing at 20000 ms", Do("wait 20", "video Error"));
	}

	[Fact]
	public void ScreenStaysAwakeAndBackQuitsOnAndroid()
	{
		// Reset first so that the assertion below proves the app itself set NeverSleep.
		Screen.sleepTimeout = 0;
		OpenBook(true);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		Do("key Escape");
		Assert.True(Engine.quit);
	}
}
