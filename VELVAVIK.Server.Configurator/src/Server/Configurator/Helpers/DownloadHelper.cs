namespace VELVAVIK.Server.Configurator.Helpers;

using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

public static class DownloadHelper
{
    /// <summary>
    /// Downloads into a new folder of its own under the temp path, keeping the file name of the
    /// link, because several setups share one name. Reports the percentage done when the server
    /// sends a length, and returns the full path of the file.
    /// </summary>
    public static async Task<string> DownloadFileAsync(string url, IProgress<int> progress, CancellationToken cancellationToken)
    {
        string downloadFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(downloadFolder);
        string filePath = Path.Combine(downloadFolder, Path.GetFileName(new Uri(url).LocalPath));

        using (var httpClient = new HttpClient())
        using (HttpResponseMessage response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
        {
            response.EnsureSuccessStatusCode();
            long? totalBytes = response.Content.Headers.ContentLength;

            using (Stream source = await response.Content.ReadAsStreamAsync(cancellationToken))
            using (FileStream target = File.Create(filePath))
            {
                byte[] buffer = new byte[81920];
                long readBytes = 0;
                int lastPercent = -1;
                int read;
                while ((read = await source.ReadAsync(buffer, cancellationToken)) > 0)
                {
                    await target.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
                    readBytes += read;

                    if (totalBytes > 0)
                    {
                        int percent = (int)(readBytes * 100 / totalBytes.Value);
                        if (percent != lastPercent)
                        {
                            lastPercent = percent;
                            progress.Report(percent);
                        }
                    }
                }
            }
        }

        return filePath;
    }
}
