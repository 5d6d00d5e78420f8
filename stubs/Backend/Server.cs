// Stand-in for the game's ServerlessBackend server: an in-memory ASP.NET Core SignalR app with the hub
// "commonHub" under <url>/signalr. Run it with `dotnet run --project stubs/Backend -- --urls http://127.0.0.1:5000`;
// tests host it in their own process through Server.Start.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Backend
{
    public sealed class Server : IDisposable
    {
        readonly WebApplication app;

        Server(WebApplication app) { this.app = app; }

        /// <summary>The address the server listens on (the real port when started on port 0).</summary>
        public string Url { get { return app.Urls.First(); } }

        /// <summary>The server's in-memory state.</summary>
        public World World { get { return app.Services.GetRequiredService<World>(); } }

        public static void Main(string[] args)
        {
            Build(args, 5).Run();
        }

        /// <summary>Starts a server on the given url (port 0 picks a free port); Ping goes out every pingSeconds.</summary>
        public static Server Start(string url, double pingSeconds = 5)
        {
            var app = Build(new string[0], pingSeconds);
            app.Urls.Add(url);
            app.Start();
            return new Server(app);
        }

        static WebApplication Build(string[] args, double pingSeconds)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSignalR().AddNewtonsoftJsonProtocol(o =>
            {
                o.PayloadSerializerSettings.ContractResolver = new DefaultContractResolver();
                o.PayloadSerializerSettings.DateParseHandling = DateParseHandling.None;
            });
            builder.Services.AddSingleton<World>();
            builder.Services.AddHostedService(sp => new Pinger(sp.GetRequiredService<IHubContext<CommonHub>>(), TimeSpan.FromSeconds(pingSeconds)));
            var app = builder.Build();
            app.MapHub<CommonHub>("/signalr/commonHub");
            return app;
        }

        public void Stop()
        {
            app.StopAsync().Wait();
            ((IDisposable)app).Dispose();
        }

        public void Dispose() { Stop(); }

        /// <summary>Sends Ping to every client from time to time; clients answer with Pong.</summary>
        sealed class Pinger : BackgroundService
        {
            readonly IHubContext<CommonHub> hub;
            readonly TimeSpan interval;

            public Pinger(IHubContext<CommonHub> hub, TimeSpan interval) { this.hub = hub; this.interval = interval; }

            protected override async Task ExecuteAsync(CancellationToken stop)
            {
                long n = 0;
                while (!stop.IsCancellationRequested)
                {
                    await Task.Delay(interval, stop);
                    await hub.Clients.All.SendAsync("Ping", ++n, stop);
                }
            }
        }
    }
}
