// Stand-in for the vendor's update/publication service (see README, "Starting the stand-ins"). Routes are the ones the
// resource classes of the data part name; state is in memory (Store); licence look-ups always answer 403.
using System.Text.RegularExpressions;
using Azure.Storage.Sas;
using Newtonsoft.Json;
using Zentato.Publisher.Model.ApplicationVersionsReleases.DTOs;
using Zentato.Publisher.Model.CompatibleComponents.DTOs.Requests;
using Zentato.Publisher.Model.CompatibleComponents.DTOs.Responses;
using Zentato.Publisher.Model.Components.DTOs.Responses;
using Zentato.Publisher.Model.Date.DTOs;
using Zentato.Publisher.Model.Logs.DTOs.Requests;
using Zentato.Publisher.Model.PublicationLogs.DTOs.Responses;
using Zentato.Publisher.Model.Publications.DTOs.Requests;
using Zentato.Publisher.Model.Publications.DTOs.Responses;
using Zentato.Publisher.Model.PublicationServers.DTOs.Requests;
using Zentato.Publisher.Model.PublicationServers.DTOs.Responses;
using Zentato.Publisher.Model.Products.DTOs;
using Zentato.Publisher.Model.SharedAccessSignature.DTOs;
using Zentato.Publisher.StubService;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Services.AddSingleton<Store>();
builder.Services.AddSingleton<Storage>();
builder.Services.AddSingleton<DeltaWorker>();
builder.Services.AddHostedService(s => s.GetRequiredService<DeltaWorker>());
var app = builder.Build();

var store = app.Services.GetRequiredService<Store>();
var storage = app.Services.GetRequiredService<Storage>();
var worker = app.Services.GetRequiredService<DeltaWorker>();

// Bodies are read and answers written with the same serializer as the data part's JsonSerializer.
static IResult Json(object? value) => Results.Content(JsonConvert.SerializeObject(value), "application/json");
static async Task<T?> Body<T>(HttpRequest request) => JsonConvert.DeserializeObject<T>(await new StreamReader(request.Body).ReadToEndAsync());

ComponentTypeGetResponse? TypeOf(int componentTypeId) =>
    store.ComponentType(componentTypeId) is { } t ? new ComponentTypeGetResponse(null, t.ComponentTypeId, t.MaxPublications, t.Name) : null;

ComponentGetResponse ComponentOf(SeedComponent c) => new()
{
    ComponentId = c.ComponentId, Name = c.Name, FriendlyName = c.FriendlyName, ComponentTypeId = c.ComponentTypeId,
    ComponentTypeGetResponse = TypeOf(c.ComponentTypeId)
};

PublicationGetResponse PublicationOf(StoredPublication p) => new()
{
    PublicationId = p.PublicationId, ComponentId = p.ComponentId, IsActive = p.IsActive, PublicationFinished = p.PublicationFinished,
    ActualVersion = p.ActualVersion, Length = p.Length, LZipDir = p.LZipDir, BasePath = p.BasePath, Version = p.Version, Observations = p.Observations
};

ProductGetResponse ProductOf(SeedProduct p) => new()
{
    Id = p.Id, Active = p.Active, Library = p.Library, ErpCode = p.ErpCode, DeveloperCustomerId = p.DeveloperCustomerId,
    PublicationLinkedToLibrary = p.PublicationLinkedToLibrary, ProductGroupId = p.ProductGroupId
};

// ---- licence look-ups: always refused ----
app.MapGet("v1/Licenses/{serialNumber}", (string serialNumber) => Results.StatusCode(403));
app.MapPost("v1/Publishers/Authenticate", () => Results.StatusCode(403));

// ---- components ----
var service = app.MapGroup("PublicationsService");

// The resource sends "$filter=ComponentTypeId ne <number>".
service.MapGet("Components", (HttpRequest request) =>
{
    var m = Regex.Match(request.Query["$filter"].ToString(), @"^ComponentTypeId ne (\d+)$");
    if (!m.Success)
        return Results.BadRequest();
    lock (store.Lock)
        return Json(new ComponentsGetResponse
        {
            ComponentGetResponse = store.Data.Components.Where(c => c.ComponentTypeId != int.Parse(m.Groups[1].Value)).Select(ComponentOf).ToList()
        });
});

service.MapGet("Components/{componentId:int}", (int componentId) =>
{
    lock (store.Lock)
        return store.Component(componentId) is { } c ? Json(ComponentOf(c)) : Results.NotFound();
});

service.MapGet("Components/{componentId:int}/ComponentType", (int componentId) =>
{
    lock (store.Lock)
        return store.Component(componentId) is { } c && TypeOf(c.ComponentTypeId) is { } t ? Json(t) : Results.NotFound();
});

app.MapGet("v1/ZentatoUpdate/GetProductRelatedComponent", (int productId) =>
{
    lock (store.Lock)
        return store.Data.Components.FirstOrDefault(c => c.ProductId == productId) is { } c ? Json(ComponentOf(c)) : Results.NotFound();
});

service.MapGet("Components/{componentId:int}/ConfigContent", (int componentId) =>
{
    // Empty when the component names no constraints: the program then uses its own default config.xml.
    lock (store.Lock)
        return store.Component(componentId) is { } c ? Results.Text(c.ConfigContent ?? "", "application/xml") : Results.NotFound();
});

service.MapGet("Components/{componentId:int}/SystemPlugins", (int componentId, int productId) =>
{
    lock (store.Lock)
    {
        if (store.Product(productId) is null)
            return Results.NotFound();
        return Json(store.Data.ProductUseRights.Where(u => u.ProductId == productId)
            .Select(u => new ProductUseRightGetResponse { Id = u.Id, ProductId = u.ProductId, UseRightProductId = u.UseRightProductId }).ToList());
    }
});

// ---- publications ----
service.MapGet("Components/{componentId:int}/ActivePublications", (int componentId) =>
{
    lock (store.Lock)
        return store.Component(componentId) is null ? Results.NotFound()
            : Json(new PublicationsGetResponse { PublicationGetResponse = store.Active(componentId).Select(PublicationOf).ToList() });
});

service.MapGet("Components/{componentId:int}/NotDeletedPublicationsCount", (int componentId) =>
{
    lock (store.Lock)
        return store.Component(componentId) is null ? Results.NotFound() : Json(new PublicationCountGetResponse { Count = store.NotDeleted(componentId).Count() });
});

service.MapGet("Components/{componentId:int}/Publications/{publicationId:int}", (int componentId, int publicationId) =>
{
    lock (store.Lock)
        return store.Publication(publicationId) is { Deleted: false } p ? Json(PublicationOf(p)) : Results.NotFound();
});

service.MapGet("Components/{componentId:int}/Publications/{publicationId:int}/IsActiveForAll", (int componentId, int publicationId) =>
{
    lock (store.Lock)
        return store.Publication(publicationId) is { } p
            ? Json(new PublicationActiveForAllResponse { HasForAll = !p.Deleted && p.IsActive && p.PublicationFinished && p.ActiveForAll })
            : Results.NotFound();
});

service.MapGet("Components/{componentId:int}/Publications/{publicationId:int}/CompatibleComponents/{compatibleComponentId:int}",
    (int componentId, int publicationId, int compatibleComponentId) =>
{
    lock (store.Lock)
    {
        if (store.Publication(publicationId) is not { } p)
            return Results.NotFound();
        return Json(new CompatibleComponentsGetResponse
        {
            CompatibleComponentGetResponse = p.Compatibilities.Where(c => c.CompatibleComponentId == compatibleComponentId)
                .Select(c => new CompatibleComponentGetResponse { PublicationId = p.PublicationId, CompatibleComponentId = c.CompatibleComponentId, CompatibilityVersion = c.CompatibilityVersion })
                .ToList()
        });
    }
});

service.MapPost("Components/{componentId:int}/Publications", async (int componentId, HttpRequest request) =>
{
    var body = await Body<PublicationPostRequest>(request);
    lock (store.Lock)
    {
        if (store.Component(componentId) is null)
            return Results.NotFound();
        if (body is null)
            return Results.BadRequest();
        var p = store.Add(new StoredPublication
        {
            ComponentId = componentId, IsActive = body.IsActive, ActualVersion = body.ActualVersion, Length = body.Length,
            LZipDir = body.LZipDir, BasePath = body.BasePath, Version = body.Version, Observations = body.Observations
        });
        return Json(new PublicationPostResponse { PublicationId = p.PublicationId });
    }
});

service.MapPut("Components/{componentId:int}/Publications/{publicationId:int}", async (int componentId, int publicationId, HttpRequest request) =>
{
    var body = await Body<PublicationPutRequest>(request);
    lock (store.Lock)
    {
        if (store.Publication(publicationId) is not { Deleted: false } p || p.ComponentId != componentId)
            return Results.NotFound();
        if (body is null)
            return Results.BadRequest();
        p.IsActive = body.IsActive; p.PublicationFinished = body.PublicationFinished; p.ActualVersion = body.ActualVersion; p.Length = body.Length;
        p.LZipDir = body.LZipDir; p.BasePath = body.BasePath; p.Version = body.Version; p.Observations = body.Observations;
        return Json(new PublicationPutResponse());
    }
});

service.MapDelete("Components/{componentId:int}/Publications/{publicationId:int}", (int componentId, int publicationId) =>
{
    lock (store.Lock)
    {
        if (store.Publication(publicationId) is not { Deleted: false } p || p.ComponentId != componentId)
            return Results.NotFound();
        p.Deleted = true;
        return Json(new PublicationDeleteResponse());
    }
});

service.MapPost("Components/{componentId:int}/PublicationServers", async (int componentId, HttpRequest request) =>
{
    var body = await Body<PublicationServersPostRequest>(request);
    lock (store.Lock)
        return body is null || store.Publication(body.PublicationId) is not { Deleted: false } p || p.ComponentId != componentId
            ? Results.NotFound() : Json(new PublicationsServersPostResponse());
});

service.MapPost("Components/{componentId:int}/PublicationLogs", async (int componentId, HttpRequest request) =>
{
    var body = await Body<PublicationLogsPostRequest>(request);
    lock (store.Lock)
    {
        if (body?.Logs is null)
            return Results.BadRequest();
        var stored = new List<PublicationLogPostResponse>();
        foreach (var log in body.Logs)
        {
            if (store.Publication(log.PublicationId) is not { } p || p.ComponentId != componentId)
                return Results.NotFound();
            p.Logs.Add(log);
            stored.Add(new PublicationLogPostResponse());
        }
        return Json(new PublicationLogsPostResponse { PublicationLogPostResponses = stored });
    }
});

service.MapPost("Components/{componentId:int}/CompatibleComponents", async (int componentId, HttpRequest request) =>
{
    var body = await Body<CompatibleComponentsPostRequest>(request);
    lock (store.Lock)
    {
        if (body is null || store.Publication(body.PublicationId) is not { Deleted: false } p)
            return Results.NotFound();
        p.Compatibilities.Add(new StoredCompatibility { CompatibleComponentId = body.CompatibleComponentId, CompatibilityVersion = body.CompatibilityVersion });
        return Json(new CompatibleComponentsPostResponse());
    }
});

// ---- SAS tokens for Azurite ----
IResult Sas((string ContainerUri, string SasToken) sas) =>
    Json(new SharedAccessSignatureResponse { ContainerUri = sas.ContainerUri, SasToken = sas.SasToken });

bool Known(int componentId) { lock (store.Lock) return store.Component(componentId) is not null; }

service.MapGet("Components/{componentId:int}/SasTokens/Containers/{containerName}/Write", async (int componentId, string containerName) =>
    Known(componentId)
        ? Sas(await storage.ContainerSasAsync(containerName, BlobContainerSasPermissions.Read | BlobContainerSasPermissions.Add | BlobContainerSasPermissions.Create | BlobContainerSasPermissions.Write | BlobContainerSasPermissions.List))
        : Results.NotFound());

service.MapGet("Components/{componentId:int}/SasTokens/Containers/{containerName}/Read", async (int componentId, string containerName) =>
    Known(componentId) ? Sas(await storage.ContainerSasAsync(containerName, BlobContainerSasPermissions.Read | BlobContainerSasPermissions.List)) : Results.NotFound());

service.MapGet("Components/{componentId:int}/SasTokens/Queues/{queue}/Add", async (int componentId, string queue) =>
    Known(componentId) ? Sas(await storage.QueueSasAsync(queue)) : Results.NotFound());

// ---- application updates: the newest known version above the one asked about, else 404 ----
service.MapGet("Applications/{applicationName}/Updates", (string applicationName, string version) =>
{
    if (!Version.TryParse(version, out var current))
        return Results.BadRequest();
    lock (store.Lock)
    {
        var newer = store.Data.ApplicationVersions
            .Where(v => v.ApplicationName.Equals(applicationName, StringComparison.OrdinalIgnoreCase) && Version.TryParse(v.Version, out var x) && x > current)
            .OrderByDescending(v => Version.Parse(v.Version)).FirstOrDefault();
        return newer is null ? Results.NotFound() : Json(new ApplicationVersionGetResponse { DownloadUrl = newer.DownloadUrl });
    }
});

// ---- products ----
app.MapGet("v1/Products/{productId:int}", (int productId) =>
{
    lock (store.Lock)
        return store.Product(productId) is { } p ? Json(ProductOf(p)) : Results.NotFound();
});

app.MapGet("v1/Products", (string? libraryId, string? productIds) =>
{
    lock (store.Lock)
    {
        if (productIds is not null)
        {
            var ids = productIds.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToHashSet();
            return Json(new ProductsGetResponse { Products = store.Data.Products.Where(p => ids.Contains(p.Id)).Select(ProductOf).ToList() });
        }
        var found = store.Data.Products.Where(p => !string.IsNullOrEmpty(libraryId) && p.Library.Equals(libraryId, StringComparison.OrdinalIgnoreCase)).ToList();
        return found.Count == 0 ? Results.NotFound() : Json(new ProductsGetResponse { Products = found.Select(ProductOf).ToList() });
    }
});

// ---- calendar: weekends and the data file's holidays are not business days ----
app.MapGet("v1/Calendar/{date}", (DateTime date) =>
{
    bool Holiday(DateTime d) { lock (store.Lock) return store.Data.Holidays.Any(h => h.Date == d.Date); }
    string DayType(DateTime d) => d.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday ? "FimDeSemana" : Holiday(d) ? "Feriado" : "Útil";
    var next = date.Date.AddDays(1);
    while (DayType(next) != "Útil")
        next = next.AddDays(1);
    return Json(new DateGetResponse { BaseDate = date.Date, DayType = DayType(date.Date), NextBusinessDay = next });
});

// ---- for tests and for looking in: not part of the vendor's service ----
app.MapGet("stub/health", () => Results.Text("ok"));
app.MapGet("stub/requests/{requestId}", (string requestId) =>
    worker.Requests.TryGetValue(requestId, out var state) ? Json(new { RequestId = requestId, State = state }) : Results.NotFound());
app.MapGet("stub/publications/{publicationId:int}", (int publicationId) =>
{
    lock (store.Lock)
        return store.Publication(publicationId) is { } p ? Json(p) : Results.NotFound();
});

app.Run();
