// Stand-in for the game server: plain HTTP on 127.0.0.1, one user kept in a JSON file under stateDir.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GameServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

/// <summary>
/// Starts and stops the stand-in in this process. The game reaches it through the http_proxy
/// setting (http://127.0.0.1:PORT), keeping its own host name in the URLs.
/// </summary>
public static class ServerStandIn
{
	static WebApplication _app;

	/// <summary>
	/// Listens on 127.0.0.1:port (0 picks a free port) and returns the address to use as
	/// http_proxy. The user's state is read from and saved to stateDir/user.json.
	/// </summary>
	public static string Start(int port, string stateDir)
	{
		Stop();
		Router router = new Router(new Store(stateDir), new Master(Path.Combine(AppContext.BaseDirectory, "data")));
		WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
		builder.Logging.ClearProviders();
		// The host process keeps its own handling of Ctrl+C and SIGTERM.
		builder.Services.AddSingleton<IHostLifetime, PlainLifetime>();
		builder.WebHost.UseUrls("http://127.0.0.1:" + port);
		_app = builder.Build();
		_app.Run(router.Handle);
		_app.StartAsync().Wait();
		return _app.Services.GetService(typeof(Microsoft.AspNetCore.Hosting.Server.IServer)) is Microsoft.AspNetCore.Hosting.Server.IServer server
			? server.Features.Get<IServerAddressesFeature>().Addresses.First()
			: "http://127.0.0.1:" + port;
	}

	public static void Stop()
	{
		if (_app != null) {
			_app.StopAsync().Wait();
			_app = null;
		}
	}

	/// <summary>
	/// Runs alone: Server [port] [stateDir]; the port may also come from SERVER_PORT.
	/// </summary>
	public static void Main(string[] args)
	{
		string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SERVER_PORT");
		int port = string.IsNullOrEmpty(portText) ? 18080 : int.Parse(portText);
		string stateDir = args.Length > 1 ? args[1] : Path.Combine(Directory.GetCurrentDirectory(), "server-state");
		Console.WriteLine("server stand-in on " + Start(port, stateDir));
		Thread.Sleep(Timeout.Infinite);
	}
}

// Starts and stops with ServerStandIn.Start/Stop only, so the stand-in leaves signals to its host.
class PlainLifetime : IHostLifetime
{
	public Task WaitForStartAsync(CancellationToken cancellationToken) { return Task.CompletedTask; }
	public Task StopAsync(CancellationToken cancellationToken) { return Task.CompletedTask; }
}
