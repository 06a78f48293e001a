// Replacement of the app's back-end at port 8084: answers the book list from FOLDER/books.json, counts the
// visits of each book, and serves the other files of FOLDER (covers, zips).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public class BookServer
{
	public static Dictionary<int, int> visits = new Dictionary<int, int>();

	static void Main(string[] args)
	{
		Create(args[0], "http://127.0.0.1:8084").Run();
	}

	public static WebApplication Create(string folder, string url)
	{
		WebApplication app = WebApplication.Create(new[] { "--Logging:LogLevel:Default=Warning" });
		app.Urls.Add(url);
		app.MapGet("/book/listBook", () => {
			string books = Path.Combine(folder, "books.json");
			return File.Exists(books) ? Results.Text("{\"data\": " + File.ReadAllText(books) + "}", "application/json") : Results.NotFound();
		});
		app.MapGet("/book/visitBook", (int bookId) => {
			lock (visits) {
				visits[bookId] = visits.GetValueOrDefault(bookId) + 1;
				Console.WriteLine("visits of book " + bookId + ": " + visits[bookId]);
			}
			return Results.Ok();
		});
		app.MapGet("/{*name}", (string name) => {
			string file = Path.Combine(folder, name);
			return File.Exists(file) ? Results.File(Path.GetFullPath(file)) : Results.NotFound();
		});
		return app;
	}
}
