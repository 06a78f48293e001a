/*
 * These tests drive the bookshelf scene. Each one calls Serve before Start, then checks the scene
 * text that Start or Do returns, the files written under data, and the static ShelfGlobal state.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ShelfTests : AppTest
{
	[Fact]
	public void BooksGoThreeAPanelWithTheirDownloadedCovers()
	{
		Serve(5);
		string show = Start();

		// Five books split three and two across the panels, so a panel holds at most three.
		Assert.Equal(3, Count(show, "ShelfCanvas/Panel1/book(Clone) size 220x260 scale 1 sprite set"));
		Assert.Equal(2, Count(show, "ShelfCanvas/Panel2/book(Clone) size 220x260 scale 1 sprite set"));
		Assert.Equal("jpeg", File.ReadAllText(data + "/RWAR/book_5_1/cover.jpg"));
	}

	[Fact]
	public void CachedCoverIsShownWithoutRequest()
	{
		Serve(1);
		// With the served cover deleted, the sprite can only come from the cached file under
		// book_1_1.
		File.Delete(folder + "/cover1.jpg");
		Directory.CreateDirectory(data + "/RWAR/book_1_1");
		File.WriteAllText(data + "/RWAR/book_1_1/cover.jpg", "cached");

		Assert.Equal(1, Count(Start(), "ShelfCanvas/Panel1/book(Clone) size 220x260 scale 1 sprite set"));
	}

	[Fact]
	public void FailuresShowToastForThreeSecondsOrLeaveBookOff()
	{
		Serve(2);
		File.Delete(folder + "/cover2.jpg");
		string show = Start();
		Assert.Equal(1, Count(show, "ShelfCanvas/Panel1/book(Clone) size 220x260 scale 1 sprite set"));
		// The book whose cover failed stays off the panels as a 0x0 entry.
		Assert.Equal(1, Count(show, "book(Clone) size 0x0 scale 1"));

		File.WriteAllText(folder + "/books.json", "[]");
		Assert.Contains("TipText text \"没有书籍信息.\"", Start());

		Stop();
		// With serving stopped, the tip shows and the state is TIP until three seconds pass, then
		// BLANK with the panel gone.
		Assert.Contains("TipText text \"获取图书数据失败,请检查网络.\"", Start());
		Assert.Equal(STATE.TIP, ShelfGlobal.state);
		Assert.DoesNotContain("TipsPanel", Do("wait 3"));
		Assert.Equal(STATE.BLANK, ShelfGlobal.state);
	}

	[Fact]
	public void PrivacyPanelShowsUntilUseLicExists()
	{
		Serve(1);
		Assert.Contains("ShelfCanvas/PrivacyPanel\n", Start());
		File.WriteAllText(data + "/RWAR/use.lic", "");
		Assert.DoesNotContain("PrivacyPanel", Start());
	}

	[Fact]
	public void CoverOpensBookOnceDownloadedAndToastBlocksClicks()
	{
		Serve(2);
		File.Delete(folder + "/assets1.zip");
		Start();
		// Book 0's zip is gone, so its click shows a tip, and the next click, made while the toast
		// is up, leaves the shelf in place.
		Assert.Contains("TipText text", Do("click book(Clone) 0"));
		Assert.Contains("BookShelf\n", Do("click book(Clone) 1"));

		Assert.Contains("RwAR\n", Do("wait 3", "click book(Clone) 1"));
		Assert.Equal(2, ShelfGlobal.current_select_book.id);
		Assert.True(File.Exists(data + "/RWAR/book_2_1/assets/p2.jpg"));

		File.Delete(folder + "/assets2.zip");
		// The zip is deleted before the reopen, so book 2 must open from the files already
		// extracted.
		Assert.Contains("RwAR\n", Do("click GoShelfBtn", "click book(Clone) 1"));
	}

	[Fact]
	public void BackQuitsOnAndroidOnly()
	{
		Serve(1);
		Start();
		Do("key Escape");
		Assert.False(Engine.quit);
		// Escape quits only after Start(true).
		Start(true);
		Do("key Escape");
		Assert.True(Engine.quit);
	}
}
