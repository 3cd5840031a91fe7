// Stand-in for the maker's server (ServerAddress): sign-in, user and brand info, the event bus hub,
// notifications, avatar assets, object storage (ObjectStorage.cs) and social data, the AI service (AI.cs), with state kept in memory. Billing always answers unpaid.
using Microsoft.AspNetCore.Authentication;
using StandIn.Server;

var app = ServerApp.Create(args);
app.Run();

namespace StandIn.Server
{
    public static class ServerApp
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls(DefaultUrl);
            builder.Services.AddSingleton<Store>();
            builder.Services.AddSingleton<Images>();
            builder.Services.AddAuthentication(TokenAuthHandler.SchemeName)
                .AddScheme<AuthenticationSchemeOptions, TokenAuthHandler>(TokenAuthHandler.SchemeName, null);
            builder.Services.AddAuthorization();
            builder.Services.AddSignalR();
            builder.Services.AddSingleton<ObjectStorage>();
            builder.Services.AddSingleton<OmniStore>();
            builder.AddSocial();
            builder.Services.AddCors(cors => cors.AddPolicy(ObjectStorageEndpoints.CorsPolicy,
                policy => policy.AllowAnyOrigin().AllowAnyMethod().AllowAnyHeader()));

            var app = builder.Build();
            app.UseCors();
            app.UseAuthentication();
            app.UseAuthorization();
            var api = app.MapGroup("/api/v1");
            IdentityEndpoints.Map(api);
            NotificationEndpoints.Map(api);
            AssetEndpoints.Map(api);
            ObjectStorageEndpoints.Map(app, api);
            SocialDataEndpoints.Map(api);
            api.MapAI();
            app.MapFace();
            OmniEndpoints.Map(api);
            app.MapSocial(api);
            api.MapHub<EventBusHub>("/connect").RequireAuthorization();
            return app;
        }
    }
}
