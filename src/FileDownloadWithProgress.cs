/*
 * Downloads a URL to a file in the background and reports through shared globals fields.
 * DownloadFile resets iDownloadProgress, makes a fresh cancellation source and starts
 * DownloadFileAsync without awaiting it, so it returns at once. The async method streams the body
 * to disk and keeps iDownloadProgress as a whole percentage. Success sets iDownloadStatus to 1 and
 * bumps iExIconChanges, which favourite_Icon polls to refresh its icons; an error sets status 2.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class FileDownloadWithProgress : MonoBehaviour
{
    private CancellationTokenSource _cts;

    public void DownloadFile(string sUrl, string sDestination)
    {
        // Progress starts at 0 until bytes arrive.
        globals.iDownloadProgress=0;

        _cts=new CancellationTokenSource();
        DownloadFileAsync(sUrl, sDestination, _cts.Token);
    }

    private async Task DownloadFileAsync(string url, string path, CancellationToken token)
    {
        bool bWriting=false;
        try
        {


            var httpClientHandler = new HttpClientHandler();
            using (var client = new HttpClient(httpClientHandler){ Timeout = TimeSpan.FromHours(1) })
            using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token))
            {
                // A non-success status throws here, before the file is opened, so the error path
                // sets status 2 without deleting anything.
                response.EnsureSuccessStatusCode();
                long totalBytes = response.Content.Headers.ContentLength ?? -1;

                using (var contentStream = await response.Content.ReadAsStreamAsync())
                using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, 819200, true))
                {
                    bWriting=true;
                    var buffer = new byte[819200];
                    long totalRead = 0;
                    int bytesRead;

                    while ((bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                    {
                        Debug.Log(bytesRead);
                        await fileStream.WriteAsync(buffer, 0, bytesRead, token);
                        totalRead += bytesRead;

                        // Update progress bar
                        Debug.Log(string.Format("FileDownloadWithProgress-Download progress: {0:P1}", (float)totalRead / totalBytes));
                        // Float math gives a whole percent: with 409600 of 819200 bytes read,
                        // 40960000 / 819200 = 50.
                        globals.iDownloadProgress=(int)((float)totalRead * 100 / totalBytes);
                    }
                }
            }

            Debug.Log("Download complete!");
            globals.iDownloadStatus=1;
            globals.iExIconChanges++;
        }
        catch (OperationCanceledException)
        {
            Debug.LogWarning("Download canceled.");
        }
        catch (Exception e)
        {
            Debug.LogError("Download failed: " + e.Message);
            globals.iDownloadStatus=2;
            // The file opened for writing holds only part of the download.
            if (bWriting) File.Delete(path);
        }
        // Only this download's own source: a later download may have replaced _cts.
        if (_cts != null && !_cts.IsCancellationRequested && _cts.Token == token)
        {
            _cts.Cancel();
            _cts.Dispose();
        }
    }

 
}
