// Stand-in for the program's backend server: serves the line's catalogue, blank placeholder images
// and a ping under /fentevia_api/, and keeps the messages posted to it in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace FENROREX.FENTEVIA.Server;

public static class StubServer
{
    /// <summary>A 1x1 white PNG that stands for every image.</summary>
    private static readonly byte[] BlankPng = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg==");

    public static void Main(string[] args) => Build(args).Run();

    /// <summary>Builds the server for the given command line (e.g. --urls http://127.0.0.1:5080).</summary>
    public static WebApplication Build(params string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var catalogue = Path.Combine(AppContext.BaseDirectory, "data", "catalogue.json");
        var messages = new List<JsonObject>();

        var api = app.MapGroup("/fentevia_api");
        api.MapGet("/ping", () => new { });
        api.MapGet("/catalogue", () => Results.File(catalogue, "application/json"));
        api.MapGet("/images/{name}", (string name) => Results.File(BlankPng, "image/png"));
        api.MapPost("/messages", (JsonObject message) =>
        {
            lock (messages)
            {
                message["Id"] = messages.Count + 1;
                messages.Add(message);
            }
            return message;
        });
        return app;
    }
}
