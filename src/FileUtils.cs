/*
 * Builds and checks paths in a per-book cache under Application.persistentDataPath/RWAR/. Each
 * book has a folder named book_{id}_{version} that holds cover.jpg, assets.zip and an assets
 * folder containing targets.json. For id 7 and version 2, the cover path is
 * <persistentDataPath>/RWAR/book_7_2/cover.jpg. The check methods and writers take paths relative
 * to that base, while the get...Path methods return absolute paths.
 */
using System;
using System.IO;
using UnityEngine;

public class FileUtils
{

	/// <summary>
	/// The trailing slash lets callers append relative names directly.
	/// </summary>
	public static string buildBasePath()
	{
		return Application.persistentDataPath + "/RWAR/";
	}

	//Check Root Folder , Index Page
	public static bool checkDirectoryExist(string path)
	{
		return Directory.Exists(buildBasePath () + path);
	}

	public static bool checkFileExist(string fileName)
	{
		return File.Exists(buildBasePath() + fileName);
	}

	public static bool checkBookRootExist(int bookId, int version)
	{
		return checkDirectoryExist ("book_" + bookId + "_" + version);
	}

	public static bool checkBookCoverExist(int bookId, int version)
	{
		return checkFileExist ("book_" + bookId + "_" + version + "/cover.jpg");
	}

	public static bool checkBookAssetFileExist(int bookId, int version)
	{
		return checkFileExist ("book_" + bookId + "_" + version + "/assets.zip");
	}

	public static bool checkBookAssetFolderExist(int bookId, int version)
	{
		return checkDirectoryExist ("book_" + bookId + "_" + version + "/assets/");
	}

	public static bool checkBookTargetJsonExist(int bookId, int version)
	{
		return checkFileExist ("book_" + bookId + "_" + version + "/assets/targets.json");
	}

	public static void createFolder(string bookName)
	{
		Directory.CreateDirectory (buildBasePath() + bookName);
	}

	public static void createBookRootFolder(int bookId, int version)
	{
		createFolder("book_" + bookId + "_" + version);
	}

	/// <summary>
	/// Writes the first length bytes only when the file is absent; an existing file is left
	/// untouched. The parent folder must already exist, because FileInfo.Create does not create
	/// folders.
	/// </summary>
	public static void saveFile(string fileName, byte[] info, int length)
	{
		Stream sw;
		FileInfo destionationFile = new FileInfo(buildBasePath() + fileName);
		if (!destionationFile.Exists)
		{
			sw = destionationFile.Create();
		}
		else{
			return;
		}
		sw.Write(info, 0, length);
		sw.Close();
		sw.Dispose();
	}

	public static void saveCoverFile(int bookId, int version, byte[] info, int length)
	{
		saveFile ("book_" + bookId + "_" + version + "/cover.jpg",info,length);
	}

	public static string getBookCoverPath(int bookId, int version)
	{
		return buildBasePath () + "book_" + bookId + "_" + version + "/cover.jpg";
	}

	public static string getBookAssetsZipPath(int bookId, int version)
	{
		return buildBasePath () + "book_" + bookId + "_" + version + "/assets.zip";
	}

	public static string getBookAssetsPath(int bookId, int version)
	{
		return buildBasePath () + "book_" + bookId + "_" + version + "/assets/";
	}

	public static string getBookRootPath(int bookId, int version)
	{
		return buildBasePath () + "book_" + bookId + "_" + version;
	}

	/// <summary>
	/// Returns the whole text of targets.json, or null when the file is missing. RwAR skips all
	/// target setup on null.
	/// </summary>
	public static string readTargetsJson(int bookId, int version)
	{
		string filePath = buildBasePath () + "book_" + bookId + "_" + version + "/assets/targets.json";

		if (!File.Exists(filePath))
		{
			return null;
		}
		StreamReader sr = new StreamReader (filePath);
		String line = sr.ReadToEnd ();
		sr.Close ();
		return line;
	}
}
