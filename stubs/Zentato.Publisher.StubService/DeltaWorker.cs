// Stand-in for the vendor's delta worker behind the delta queue.
using System.Collections.Concurrent;
using System.Xml.Linq;

namespace Zentato.Publisher.StubService;

/// <summary>
/// Polls the delta queue. "&lt;id&gt;": reads blob &lt;id&gt; of the requests container (a control list, XML) and writes blob
/// &lt;id&gt; of the deltas container: the same list holding only the files whose MD5 is not yet a blob of the files
/// container. "&lt;id&gt;;0" cancels the request (both blobs deleted), "&lt;id&gt;;1" finishes it.
/// </summary>
public sealed class DeltaWorker : BackgroundService
{
    private readonly Storage _storage;
    private readonly ILogger<DeltaWorker> _logger;

    /// <summary>State of each request seen: Pending, Delta, Cancelled or Finished.</summary>
    public ConcurrentDictionary<string, string> Requests { get; } = new();

    public DeltaWorker(Storage storage, ILogger<DeltaWorker> logger)
    {
        _storage = storage;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                var queue = _storage.Queue(Storage.DeltaQueue);
                await queue.CreateIfNotExistsAsync(cancellationToken: stoppingToken);
                var messages = (await queue.ReceiveMessagesAsync(16, TimeSpan.FromSeconds(30), stoppingToken)).Value;
                foreach (var message in messages)
                {
                    await HandleAsync(message.MessageText, stoppingToken);
                    await queue.DeleteMessageAsync(message.MessageId, message.PopReceipt, stoppingToken);
                }
                if (messages.Length > 0)
                    continue;
            }
            catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
            {
                return;
            }
            catch (Exception e)
            {
                // Storage not up yet, or a bad message: try again on the next poll.
                _logger.LogWarning("delta worker: {Message}", e.Message);
            }

            try { await Task.Delay(500, stoppingToken); } catch (OperationCanceledException) { return; }
        }
    }

    private async Task HandleAsync(string message, CancellationToken token)
    {
        var parts = message.Trim().Split(';');
        var id = parts[0];
        var requests = _storage.Container(Storage.RequestsContainer);
        var deltas = _storage.Container(Storage.DeltasContainer);

        if (parts.Length > 1 && parts[1] == "0")
        {
            Requests[id] = "Cancelled";
            await requests.GetBlobClient(id).DeleteIfExistsAsync(cancellationToken: token);
            await deltas.GetBlobClient(id).DeleteIfExistsAsync(cancellationToken: token);
            return;
        }

        if (parts.Length > 1 && parts[1] == "1")
        {
            Requests[id] = "Finished";
            return;
        }

        Requests[id] = "Pending";
        var list = XDocument.Parse((await requests.GetBlobClient(id).DownloadContentAsync(token)).Value.Content.ToString());

        var files = _storage.Container(Storage.FilesContainer);
        await files.CreateIfNotExistsAsync(cancellationToken: token);
        foreach (var file in list.Descendants().Where(e => e.Name.LocalName == "ComponentFile").ToList())
        {
            var md5 = file.Attribute("MD5")?.Value;
            if (!string.IsNullOrEmpty(md5) && (await files.GetBlobClient(md5).ExistsAsync(token)).Value)
                file.Remove();
        }

        await deltas.CreateIfNotExistsAsync(cancellationToken: token);
        await deltas.GetBlobClient(id).UploadAsync(BinaryData.FromString(list.ToString()), true, token);
        Requests[id] = "Delta";
    }
}
