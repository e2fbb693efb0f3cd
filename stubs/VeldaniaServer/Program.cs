// Replacement backend for the app: its sign-in token endpoint and its GraphQL API over data.json, bound to 127.0.0.1 (--urls, default http://127.0.0.1:5080;
// --data FILE serves another data file).
using System.Text.Json;
using System.Text.Json.Nodes;
using GraphQL;
using GraphQL.SystemTextJson;
using GraphQL.Transport;

namespace VeldaniaServer
{
    public static class Program
    {
        private const string DefaultUrl = "http://127.0.0.1:5080";
        private const string BearerPrefix = "Bearer ";

        public static void Main(string[] args) => Create(args).Run();

        // The server made from its arguments, not yet started.
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var urls = builder.Configuration["urls"] ?? DefaultUrl;
            // Any entry in the semicolon-separated list that is not an absolute loopback URL stops
            // start-up, so this stub never listens beyond the local machine.
            if (urls.Split(';').Any(url => !Uri.TryCreate(url, UriKind.Absolute, out var uri) || !uri.IsLoopback))
            {
                throw new ArgumentException("The server binds loopback addresses only: " + urls);
            }
            builder.WebHost.UseUrls(urls);

            var data = JsonNode.Parse(File.ReadAllText(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
            var veldania = new Veldania(data);
            var tokens = new Tokens(veldania.Auth);
            var schema = Schema.Create(veldania);
            var executer = new DocumentExecuter();
            var serializer = new GraphQLSerializer();
            // This one-slot gate makes GraphQL executions run one at a time over the shared
            // in-memory data.
            var gate = new SemaphoreSlim(1);

            var app = builder.Build();

            //  OAuth-style token endpoint, form-encoded: grant_type=password or grant_type=refresh_token.
            app.MapPost("/connect/token", async (HttpRequest request) =>
            {
                var form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
                JsonObject user;
                switch (form["grant_type"].ToString())
                {
                    case "password":
                        user = veldania.FindUser(form["username"]);
                        // For a password grant the lock is checked before the password, so a
                        // locked account answers AccountLocked even when the password is wrong.
                        if (user != null && IsLocked(user))
                        {
                            return Error("AccountLocked", "The account is locked.");
                        }
                        if (user == null || Veldania.Text(user, "password") != form["password"])
                        {
                            return Error("invalid_grant", "Invalid user name or password.");
                        }
                        break;
                    case "refresh_token":
                        user = veldania.FindUser(await tokens.Validate(form["refresh_token"], Tokens.Refresh));
                        if (user == null)
                        {
                            return Error("invalid_token", "The refresh token is invalid or expired.");
                        }
                        if (IsLocked(user))
                        {
                            return Error("AccountLocked", "The account is locked.");
                        }
                        break;
                    default:
                        return Error("unsupported_grant_type", "grant_type must be password or refresh_token.");
                }
                return Results.Json(tokens.Issue(Veldania.Text(user, "userName"), form["client_id"]));
            });

            //  GraphQL endpoint: always HTTP 200 with {data, errors}; the user comes from the Bearer access token.
            app.MapPost("/graphql", async (HttpContext http) =>
            {
                GraphQLRequest request = null;
                try
                {
                    // A body that is not valid JSON leaves request null, and execution then runs
                    // with no query.
                    request = await serializer.ReadAsync<GraphQLRequest>(http.Request.Body, http.RequestAborted);
                }
                catch (JsonException)
                {
                }
                var header = http.Request.Headers.Authorization.ToString();
                var user = header.StartsWith(BearerPrefix)
                    ? veldania.FindUser(await tokens.Validate(header.Substring(BearerPrefix.Length).Trim(), Tokens.Access))
                    : null;

                ExecutionResult result;
                await gate.WaitAsync();
                try
                {
                    result = await executer.ExecuteAsync(options =>
                    {
                        options.Schema = schema;
                        options.Query = request?.Query;
                        options.OperationName = request?.OperationName;
                        options.Variables = request?.Variables;
                        options.UserContext = new Dictionary<string, object> { ["user"] = user != null && !IsLocked(user) ? user : null };
                        options.CancellationToken = http.RequestAborted;
                    });
                }
                finally
                {
                    gate.Release();
                }
                http.Response.ContentType = "application/json";
                await serializer.WriteAsync(http.Response.Body, result, http.RequestAborted);
            });

            return app;
        }

        private static bool IsLocked(JsonObject user) => user["locked"]?.GetValue<bool>() == true;

        private static IResult Error(string error, string description)
        {
            return Results.Json(new { error, error_description = description }, statusCode: StatusCodes.Status400BadRequest);
        }
    }
}
