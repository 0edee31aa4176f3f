// Stand-in for the game's database server (ad settings), not the server itself: on 127.0.0.1, at the port
// given, it prints the posted device_id and country_code and answers with the JSON ad list of the file given
// (500 when the file is missing).
// dotnet run --project stubs/DatabaseServer -- PORT FILE
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public static class DatabaseServer
{
	public static void Main(string[] args)
	{
		Start(int.Parse(args[0]), args[1]);
		Console.WriteLine("database server stand-in: http://127.0.0.1:" + args[0] + "/ answers " + args[1]);
		Thread.Sleep(Timeout.Infinite);
	}

	public static HttpListener Start(int port, string file)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Task.Run(() =>
		{
			while (listener.IsListening)
			{
				Answer(listener.GetContext(), file);
			}
		});
		return listener;
	}

	static void Answer(HttpListenerContext context, string file)
	{
		NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
		Console.WriteLine("server: device_id=" + form["device_id"] + " country_code=" + form["country_code"]);
		byte[] body;
		if (File.Exists(file))
		{
			body = File.ReadAllBytes(file);
		}
		else
		{
			context.Response.StatusCode = 500;
			body = Encoding.UTF8.GetBytes("no file " + file);
		}
		context.Response.ContentType = "application/json";
		context.Response.OutputStream.Write(body);
		context.Response.Close();
	}
}
