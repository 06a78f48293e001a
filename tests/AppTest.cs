// Runs the app as the example joins it, against the back-end replacement reached through the proxy setting.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class AppTest : IDisposable
{
	static WebProxy proxy = new WebProxy();
	protected string folder = Directory.CreateTempSubdirectory().FullName;
	protected string data = Directory.CreateTempSubdirectory().FullName;
	protected WebApplication server;

	static AppTest()
	{
		HttpClient.DefaultProxy = proxy;
	}

	//Books 1..count, each with a cover and an assets.zip whose two pages p{id}1, p{id}2 play v{id}1, v{id}2
	protected void Serve(int count)
	{
		string targets = "{\"webpage\":\"http://ar.example/book#\",\"images\":[{\"image\":\"p1.jpg\",\"name\":\"p#1\",\"videopath\":\"v#1\"},{\"image\":\"p2.jpg\",\"name\":\"p#2\",\"videopath\":\"v#2\"}]}";
		string book = "{\"id\":#,\"bookName\":\"B#\",\"version\":1,\"coverImagePath\":\"http://ar.example:8084/cover#.jpg\",\"zipFilePath\":\"http://ar.example:8084/assets#.zip\"}";
		for (int id = 1; id <= count; id++) {
			File.WriteAllText(folder + "/cover" + id + ".jpg", "jpeg");
			using (ZipArchive zip = ZipFile.Open(folder + "/assets" + id + ".zip", ZipArchiveMode.Create)) {
				foreach (string name in new[] { "targets.json", "p1.jpg", "p2.jpg" }) {
					using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open())) {
						writer.Write(targets.Replace("#", id.ToString()));
					}
				}
			}
		}
		File.WriteAllText(folder + "/books.json", "[" + string.Join(",", Enumerable.Range(1, count).Select(id => book.Replace("#", id.ToString()))) + "]");
		server = BookServer.Create(folder, "http://127.0.0.1:0");
		server.Start();
		proxy.Address = new Uri(server.Urls.First());
	}

	//A new start of the app: its statics as a new process has them
	protected string Start(bool android = false)
	{
		ShelfGlobal.current_select_book = null;
		PlaneBehavior._currentstatus = 1;
		PlaneBehavior._targetstatus = 1f;
		RwAR._lastVideo = string.Empty;
		Example.Start(data, android);
		return Example.Show();
	}

	//Opens book 2 of two in the AR scene
	protected string OpenBook(bool android = false)
	{
		Serve(2);
		Start(android);
		Example.Do("click book(Clone) 1");
		return Example.Show();
	}

	protected static string Do(params string[] commands)
	{
		foreach (string command in commands) {
			Example.Do(command);
		}
		return Example.Show();
	}

	protected static int Count(string show, string line)
	{
		return show.Split('\n').Count(l => l == line);
	}

	//The back-end is not reachable
	protected void Stop()
	{
		server.StopAsync().Wait();
	}

	public void Dispose()
	{
		Stop();
	}
}
