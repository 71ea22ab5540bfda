// Stand-in for the vendor's storage account: Azurite with the emulator's public development account.
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Queues;
using Azure.Storage.Sas;

namespace Zentato.Publisher.StubService;

/// <summary>Azurite's clients (shared key) and SAS tokens minted for the program.</summary>
public sealed class Storage
{
    // The emulator's public development account (documented, not a secret).
    public const string AccountName = "devstoreaccount1";
    public const string AccountKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";

    public const string FilesContainer = "files";
    public const string RequestsContainer = "requests";
    public const string DeltasContainer = "deltas";
    public const string DeltaQueue = "delta";

    private static readonly TimeSpan Lifetime = TimeSpan.FromHours(2);
    private readonly StorageSharedKeyCredential _credential = new(AccountName, AccountKey);

    public BlobContainerClient Container(string name) => new(new Uri($"http://127.0.0.1:10000/{AccountName}/{name}"), _credential);

    public QueueClient Queue(string name) =>
        new(new Uri($"http://127.0.0.1:10001/{AccountName}/{name}"), _credential, new QueueClientOptions { MessageEncoding = QueueMessageEncoding.Base64 });

    /// <summary>Creates the container when missing and returns its URI and a token (with its leading '?').</summary>
    public async Task<(string ContainerUri, string SasToken)> ContainerSasAsync(string name, BlobContainerSasPermissions permissions)
    {
        var container = Container(name);
        await container.CreateIfNotExistsAsync();
        var builder = new BlobSasBuilder(permissions, DateTimeOffset.UtcNow.Add(Lifetime)) { BlobContainerName = name, Resource = "c" };
        return (container.Uri.ToString(), "?" + builder.ToSasQueryParameters(_credential));
    }

    /// <summary>Creates the queue when missing and returns its URI and an add-messages token (with its leading '?').</summary>
    public async Task<(string ContainerUri, string SasToken)> QueueSasAsync(string name)
    {
        var queue = Queue(name);
        await queue.CreateIfNotExistsAsync();
        var builder = new QueueSasBuilder(QueueSasPermissions.Add, DateTimeOffset.UtcNow.Add(Lifetime)) { QueueName = name };
        return (queue.Uri.ToString(), "?" + builder.ToSasQueryParameters(_credential));
    }
}
