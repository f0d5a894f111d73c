// Part of the stand-in for the back end: starts one local server holding the REST API and the stand-ins
// for Azure AD B2C sign-in, Microsoft Graph users, Twilio Verify and the maps geocoder.
using System.Text;
using Microsoft.AspNetCore.Http.Features;
using Newtonsoft.Json;

namespace ZalbeRio.Server
{
    public static class ServerApp
    {
        /// <summary>
        /// Starts the server and returns it running; the caller stops it with StopAsync or Dispose. The
        /// store is a service of the app: <c>app.Services.GetRequiredService&lt;Store&gt;()</c>.
        /// </summary>
        public static WebApplication Start(string url = "http://localhost:5080", string seedPath = null)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            var store = Store.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));

            builder.Logging.ClearProviders();
            builder.Logging.AddSimpleConsole().SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            builder.WebHost.ConfigureKestrel(o => o.Limits.MaxRequestBodySize = null);
            builder.Services.Configure<FormOptions>(o => o.ValueLengthLimit = int.MaxValue);
            builder.Services.AddSingleton(store);

            var app = builder.Build();

            // The app asks Graph for "v1.0//users" and may send an empty email in ".../{email}/ApproveJob".
            app.Use((http, next) =>
            {
                var path = http.Request.Path.Value ?? string.Empty;

                if (path.StartsWith("/graph/", StringComparison.OrdinalIgnoreCase))
                {
                    while (path.Contains("//"))
                    {
                        path = path.Replace("//", "/");
                    }
                }

                http.Request.Path = path.Replace("//ApproveJob", "/-/ApproveJob", StringComparison.OrdinalIgnoreCase);
                return next(http);
            });
            app.UseRouting();

            SignInEndpoints.Map(app, store);
            ApiEndpoints.Map(app, store);

            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }
    }

    internal static class Program
    {
        public static void Main(string[] args)
        {
            var url = args.Length > 0 ? args[0] : "http://localhost:5080";
            var app = ServerApp.Start(url);

            Console.WriteLine($"ZalbeRio server stand-in listening on {url} (Ctrl+C stops it)");
            app.WaitForShutdown();
        }
    }

    /// <summary>
    /// Newtonsoft on the wire, as the app: dates go out as naive local times (no offset, no Z).
    /// </summary>
    public static class Json
    {
        public static readonly JsonSerializerSettings Out = new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Unspecified };

        public static readonly JsonSerializerSettings In = new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Local };

        public static IResult Send(object value, int status = 200)
        {
            return Results.Text(JsonConvert.SerializeObject(value, Out), "application/json", Encoding.UTF8, status);
        }

        public static IResult Text(string text, int status)
        {
            return Results.Text(text, "text/plain", Encoding.UTF8, status);
        }

        /// <summary>400 with the model-state dictionary the app reads: {"Field":["message"]}.</summary>
        public static IResult Invalid(string field, string message)
        {
            return Send(new Dictionary<string, string[]> { [field] = new[] { message } }, 400);
        }

        public static IResult NotFound() => Text("Not Found", 404);

        public static IResult Ok() => Send(true);

        public static T Read<T>(string body)
        {
            try
            {
                return string.IsNullOrWhiteSpace(body) ? default : JsonConvert.DeserializeObject<T>(body, In);
            }
            catch (JsonException)
            {
                return default;
            }
        }
    }

    /// <summary>
    /// One request as the handlers see it: the caller, the body (or form), the route and query values.
    /// </summary>
    public sealed class Call
    {
        public HttpContext Http;

        public Store Store;

        public Caller Caller;

        public string Body;

        public IFormCollection Form;

        public static async Task<Call> Create(HttpContext http, Store store)
        {
            var call = new Call { Http = http, Store = store, Caller = Caller.From(http, store) };

            if (http.Request.HasFormContentType)
            {
                call.Form = await http.Request.ReadFormAsync();
            }
            else
            {
                call.Body = await new StreamReader(http.Request.Body).ReadToEndAsync();
            }

            return call;
        }

        public string Route(string name) => this.Http.GetRouteValue(name)?.ToString();

        public Guid Id(string name = "id") => Guid.TryParse(this.Route(name), out var id) ? id : Guid.Empty;

        public string Query(string name) => this.Http.Request.Query[name].FirstOrDefault();

        public string Field(string name) => this.Form?[name].FirstOrDefault();

        public T Read<T>() => Json.Read<T>(this.Body);

        public Guid Me => this.Caller?.Id ?? Guid.Empty;

        public EmployeeRecord Employee => this.Store.Employee(this.Me);

        public CustomerRecord Customer => this.Store.Customer(this.Me);
    }
}
