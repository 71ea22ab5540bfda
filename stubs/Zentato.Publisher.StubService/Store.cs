// State of the stand-in update service: seeded from stubs/stub-data.json, then changed by what is posted.
using Newtonsoft.Json;

namespace Zentato.Publisher.StubService;

public sealed class SeedComponentType { public int ComponentTypeId; public string Name = ""; public int MaxPublications; }
public sealed class SeedComponent { public int ComponentId; public string Name = ""; public string FriendlyName = ""; public int ComponentTypeId; public int? ProductId; public string? ConfigContent; }
public sealed class SeedProduct { public int Id; public bool Active; public string Library = ""; public string ErpCode = ""; public string DeveloperCustomerId = ""; public bool PublicationLinkedToLibrary; public int ProductGroupId; }
public sealed class SeedUseRight { public int Id; public int ProductId; public int UseRightProductId; }
public sealed class SeedAppVersion { public string ApplicationName = ""; public string Version = ""; public string DownloadUrl = ""; }
public sealed class StoredCompatibility { public int? CompatibleComponentId; public string? CompatibilityVersion; }

public sealed class StoredPublication
{
    public int PublicationId; public int ComponentId; public bool IsActive; public bool PublicationFinished; public bool Deleted; public bool ActiveForAll = true;
    public string? ActualVersion; public string? Length; public string? LZipDir; public string? BasePath; public string? Version; public string? Observations;
    public List<StoredCompatibility> Compatibilities = new();
    public List<object> Logs = new();
}

public sealed class SeedData
{
    public List<SeedComponentType> ComponentTypes = new();
    public List<SeedComponent> Components = new();
    public List<SeedProduct> Products = new();
    public List<SeedUseRight> ProductUseRights = new();
    public List<SeedAppVersion> ApplicationVersions = new();
    public List<StoredPublication> Publications = new();
    public List<DateTime> Holidays = new();
}

/// <summary>All state in memory; one lock guards it.</summary>
public sealed class Store
{
    public readonly object Lock = new();
    public SeedData Data { get; }
    private int _nextPublicationId;

    public Store(IConfiguration configuration)
    {
        var path = configuration["DataFile"] ?? Path.Combine(AppContext.BaseDirectory, "stub-data.json");
        Data = JsonConvert.DeserializeObject<SeedData>(File.ReadAllText(path)) ?? new SeedData();
        _nextPublicationId = Data.Publications.Select(p => p.PublicationId).DefaultIfEmpty(0).Max() + 1;
    }

    public SeedComponent? Component(int id) => Data.Components.FirstOrDefault(c => c.ComponentId == id);
    public SeedComponentType? ComponentType(int id) => Data.ComponentTypes.FirstOrDefault(t => t.ComponentTypeId == id);
    public SeedProduct? Product(int id) => Data.Products.FirstOrDefault(p => p.Id == id);
    public StoredPublication? Publication(int id) => Data.Publications.FirstOrDefault(p => p.PublicationId == id);
    public IEnumerable<StoredPublication> NotDeleted(int componentId) => Data.Publications.Where(p => p.ComponentId == componentId && !p.Deleted);

    /// <summary>Active: not deleted, marked active and finished.</summary>
    public IEnumerable<StoredPublication> Active(int componentId) => NotDeleted(componentId).Where(p => p.IsActive && p.PublicationFinished);

    public StoredPublication Add(StoredPublication publication)
    {
        publication.PublicationId = _nextPublicationId++;
        Data.Publications.Add(publication);
        return publication;
    }
}
