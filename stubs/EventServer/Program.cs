// Stand-in for the event platform's servers that the app talks to (manage.conferencehub.example and
// manage.eventhost.example, the user-state service, the sign-in service, messaging and analytics), which cannot be had
// here: a small ASP.NET Core program on 127.0.0.1 with each route the app calls, working on the data it loads from
// seed.json. The app reaches it through the EVENTAPP_SERVER setting (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EventServer
{
    public static class Program
    {
        // Whether each request is written on the console (when the server runs on its own).
        public static bool LogRequests;

        public static void Main(string[] args)
        {
            var url = "http://127.0.0.1:5080";
            var seedFile = Path.Combine(AppContext.BaseDirectory, "seed.json");
            string stateFile = null;
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--urls")
                    url = args[i + 1];
                if (args[i] == "--seed")
                    seedFile = args[i + 1];
                if (args[i] == "--state")
                    stateFile = args[i + 1];
            }

            LogRequests = true;
            using (var server = Start(url, seedFile, stateFile))
            {
                Console.WriteLine("EventServer listening on " + server.Url + " (Ctrl+C stops it)");
                server.App.WaitForShutdown();
            }
        }

        // Starts the server on the given URL (port 0 picks a free port) with the data of the seed file, or with the
        // state that an earlier run kept in the state file (which then keeps what changes).
        public static RunningServer Start(string url, string seedFile, string stateFile = null)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            var app = builder.Build();

            var store = new Store(seedFile, stateFile);
            var routes = new Routes(app, store);
            AccountRoutes.Map(routes);
            EventRoutes.Map(routes);
            ParticipantRoutes.Map(routes);
            FeedRoutes.Map(routes);

            app.Start();
            var bound = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new RunningServer(app, store, bound);
        }
    }

    public class RunningServer : IDisposable
    {
        public WebApplication App { get; }
        public Store Store { get; }
        public string Url { get; }

        public RunningServer(WebApplication app, Store store, string url)
        {
            App = app;
            Store = store;
            Url = url;
        }

        public void Dispose()
        {
            App.StopAsync().Wait();
            ((IDisposable)App).Dispose();
        }
    }

    // One request as the app sends it: form fields and query (case-insensitive), a JSON body, an uploaded photo.
    public class Req
    {
        public Dictionary<string, List<string>> Fields = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        public JToken Json;
        public byte[] Photo;
        public string PhotoName;
        public string ServerUrl;
        public Session Session;
        public Dictionary<string, string> RouteValues = new Dictionary<string, string>();

        public string this[string name]
        {
            get { return Fields.TryGetValue(name, out var values) ? values.FirstOrDefault() : null; }
        }

        public List<string> All(string name)
        {
            return Fields.TryGetValue(name, out var values) ? values.Where(v => !string.IsNullOrEmpty(v)).ToList() : new List<string>();
        }

        public int Int(string name)
        {
            return int.TryParse(this[name], out var value) ? value : 0;
        }

        // A field of the JSON body, or else of the form.
        public string Value(string name)
        {
            var obj = Json as JObject;
            var token = obj?.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))?.Value;
            return token != null && token.Type != JTokenType.Null ? token.ToString() : this[name];
        }
    }

    // What a handler answers: JSON, or a page, or nothing; with a status code.
    public class Reply
    {
        public int Status = 200;
        public string Body = string.Empty;
        public string ContentType = "application/json";
        public byte[] Bytes;
        public string Location;

        public static Reply Html(string html)
        {
            return new Reply { Body = html, ContentType = "text/html; charset=utf-8" };
        }
    }

    public class Routes
    {
        readonly WebApplication app;
        public readonly Store Store;

        public Routes(WebApplication app, Store store)
        {
            this.app = app;
            Store = store;
        }

        public void Post(string path, Func<Req, object> handler)
        {
            app.MapPost(path, context => Handle(context, handler));
        }

        public void Get(string path, Func<Req, object> handler)
        {
            app.MapGet(path, context => Handle(context, handler));
        }

        async Task Handle(HttpContext context, Func<Req, object> handler)
        {
            var request = context.Request;
            var req = new Req { ServerUrl = request.Scheme + "://" + request.Host };
            foreach (var pair in request.Query)
                Add(req, pair.Key, pair.Value);
            foreach (var pair in request.RouteValues)
                req.RouteValues[pair.Key] = Convert.ToString(pair.Value);
            if (request.HasFormContentType)
            {
                var form = await request.ReadFormAsync();
                foreach (var pair in form)
                    Add(req, pair.Key, pair.Value);
                var photo = form.Files.FirstOrDefault();
                if (photo != null)
                {
                    using (var stream = new MemoryStream())
                    {
                        await photo.CopyToAsync(stream);
                        req.Photo = stream.ToArray();
                        req.PhotoName = Path.GetFileName(photo.FileName);
                    }
                }
            }
            else if (request.ContentLength != 0 && (request.Method == "POST"))
            {
                var text = await new StreamReader(request.Body).ReadToEndAsync();
                if (!string.IsNullOrWhiteSpace(text))
                {
                    try { req.Json = JToken.Parse(text); }
                    catch (JsonReaderException) { }
                }
            }

            object result;
            lock (Store)
            {
                req.Session = Store.SessionOf(req["auth"]);
                result = handler(req);
                Store.Save();
            }
            if (Program.LogRequests)
                Console.WriteLine(request.Method + " " + request.Path + request.QueryString);

            var reply = result as Reply ?? new Reply { Body = result == null ? string.Empty : ((JToken)result).ToString(Formatting.None) };
            context.Response.StatusCode = reply.Status;
            if (reply.Location != null)
                context.Response.Headers["Location"] = reply.Location;
            context.Response.ContentType = reply.ContentType;
            if (reply.Bytes != null)
                await context.Response.Body.WriteAsync(reply.Bytes);
            else
                await context.Response.WriteAsync(reply.Body);
        }

        static void Add(Req req, string key, IEnumerable<string> values)
        {
            if (!req.Fields.TryGetValue(key, out var list))
                req.Fields[key] = list = new List<string>();
            list.AddRange(values);
        }
    }
}
