/*
 * Runs HTTP GET and POST requests through System.Net.Http.HttpClient while exposing members shaped
 * like UnityWebRequest, so callers can drive it as a coroutine. A factory method builds the
 * request and its body. The caller may replace downloadHandler and adjust timeout or retryCount,
 * then yields SendWebRequest. Afterwards, result, error, responseCode, downloadedBytes and the
 * handler's text or data hold the outcome of the last attempt. Each attempt creates and disposes
 * its own client, and the coroutine waits on each task by polling it every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class HttpClientRequest : IDisposable
{
    #region Download Handler

    /// <summary>
    /// Base for the two result holders. SendWebRequest chooses how to read the body by testing the
    /// handler's runtime type, so a handler of any other subclass gets no body read.
    /// </summary>
    public abstract class DownloadHandlerBase
    {
        public virtual string text { get; set; }
        public virtual byte[] data { get; set; }

        protected DownloadHandlerBase() { }
    }

    public class DownloadHandlerText : DownloadHandlerBase
    {
        public override string text { get; set; }
        public override byte[] data { get; set; }

        /// <summary>
        /// Internal, so only this assembly creates handlers. Both properties start empty rather
        /// than null, and SendWebRequest fills only text for this type, leaving data empty.
        /// </summary>
        internal DownloadHandlerText()
        {
            text = string.Empty;
            data = Array.Empty<byte>();
        }
    }

    public class DownloadHandlerBuffer : DownloadHandlerBase
    {
        public override byte[] data { get; set; }
        public override string text { get; set; }

        /// <summary>
        /// Both properties start empty. SendWebRequest fills only data for this type, so text stays
        /// empty after a download.
        /// </summary>
        internal DownloadHandlerBuffer()
        {
            data = Array.Empty<byte>();
            text = string.Empty;
        }
    }

    #endregion

    #region Public Field

    public string error { get; private set; }

    public UnityWebRequest.Result result { get; private set; }

    public bool isNetworkError { get => result == UnityWebRequest.Result.ConnectionError; }

    /// <summary>
    /// Also true after a failed body read, which SendWebRequest reports as DataProcessingError.
    /// </summary>
    public bool isHttpError { get => (result == UnityWebRequest.Result.ProtocolError) || (result == UnityWebRequest.Result.DataProcessingError); }

    /// <summary>
    /// Set from the status code before the success check, so it keeps values such as 404 when
    /// result is ProtocolError.
    /// </summary>
    public long responseCode { get; private set; }

    public ulong downloadedBytes { get; private set; }

    // Default Timeout
    public int timeout = 8;
    // Timeout & retry count
    public int retryCount = 3;
    // Download Handler
    public DownloadHandlerBase downloadHandler { get; set; }

    #endregion

    #region Constructor & Instancing

    private readonly string url;
    private readonly HttpMethod method;
    private readonly HttpContent postContent;
    /// <summary>
    /// Every request starts with a text handler, so replace downloadHandler before sending if raw
    /// bytes are wanted.
    /// </summary>
    private HttpClientRequest(string url, HttpMethod method, HttpContent content = null)
    {
        this.url = url;
        this.method = method;
        postContent = content;
        downloadHandler = new DownloadHandlerText();
        downloadedBytes = 0;
    }

    public static HttpClientRequest Get(string url)
    {
        return new HttpClientRequest(url, HttpMethod.Get);
    }

    /// <summary>
    /// Copies the form's encoded bytes and headers into the body. Content-Type goes through the
    /// typed property and is parsed, so a malformed value throws FormatException; every other
    /// header is added without validation.
    /// </summary>
    public static HttpClientRequest Post(string url, WWWForm form)
    {
        HttpContent postContent = new ByteArrayContent(form.data);
        foreach (var header in form.headers)
        {
            if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
            {
                postContent.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
            }
            else
            {
                postContent.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
        }
        return new HttpClientRequest(url, HttpMethod.Post, postContent);
    }

    /// <summary>
    /// Builds a multipart body. File sections keep their bytes, content type and file name, while
    /// every other section is decoded as UTF-8 and sent as a string part under its section name.
    /// </summary>
    public static HttpClientRequest Post(string url, List<IMultipartFormSection> formData)
    {
        var content = new MultipartFormDataContent();

        foreach (var formSection in formData)
        {
            if (formSection is MultipartFormFileSection file)
            {
                var fileContent = new ByteArrayContent(file.sectionData);
                // The MediaTypeHeaderValue constructor throws if contentType is null or not a
                // valid media type.
                fileContent.Headers.ContentType = new MediaTypeHeaderValue(file.contentType);
                content.Add(fileContent, file.sectionName, file.fileName);
            }
            else
            {
                string utf8String = Encoding.UTF8.GetString(formSection.sectionData);
                var stringContent = new StringContent(utf8String);
                content.Add(stringContent, formSection.sectionName);
            }

        }

        return new HttpClientRequest(url, HttpMethod.Post, content);
    }

    #endregion

    #region Unified Send Interface

    /// <summary>
    /// Returns the same coroutine as SendWebRequest.
    /// </summary>
    public IEnumerator Send()
    {
        return SendWebRequest();
    }

    // Unified Interface, internal exception handling
    public IEnumerator SendWebRequest()
    {
        // Post-decrement gives retryCount attempts in total. With 3, the loop runs while the value
        // is 3, 2 and 1 and leaves the field at -1, so a later send on the same object makes no
        // attempt. With 0 or less, no request is sent and result keeps its default value.
        while (retryCount-- > 0)
        {
            HttpClientHandler handler = null;
            HttpClient httpClient = null;
            try
            {
                handler = new HttpClientHandler();
                // A fresh handler and client for each attempt. The finally block disposes both
                // when the loop moves to the next attempt, when the coroutine finishes, or when
                // the enumerator is disposed.
                httpClient = new HttpClient(handler);

                httpClient.Timeout = TimeSpan.FromSeconds(this.timeout);
                // GET completes once the headers arrive, so its body is read later in the handler
                // branch. POST uses PostAsync's default completion, which buffers the whole
                // response first.
                var requestTask = (this.method == HttpMethod.Get) ? 
                    httpClient.GetAsync(this.url, HttpCompletionOption.ResponseHeadersRead) : httpClient.PostAsync(this.url, this.postContent);

                // Polls the task every frame instead of blocking the main thread.
                yield return new WaitUntil(() => requestTask.IsCompleted);
                if (requestTask.IsFaulted || requestTask.IsCanceled)   // the timeout cancels
                {
                    // A timeout cancels the task without an exception, so the null path supplies
                    // the fixed message. A fault reports the innermost exception's message.
                    this.error = requestTask.Exception?.GetBaseException().Message ?? "Request timeout";
                    this.result = UnityWebRequest.Result.ConnectionError;
                    continue;
                }

                var response = requestTask.Result;

                this.responseCode = (int)response.StatusCode;
                // Any non-2xx status counts as a failed attempt and is retried. With the default
                // of 3, a steady 500 is requested three times before the coroutine ends with
                // ProtocolError.
                if (!response.IsSuccessStatusCode)
                {
                    this.error = $"HTTP Error: {(int)response.StatusCode} {response.ReasonPhrase}";
                    this.result = UnityWebRequest.Result.ProtocolError;
                    continue;
                }

                var baseHandler = this.downloadHandler;
                // A handler of neither type skips the body, and the request still ends as Success
                // with downloadedBytes unchanged.
                if (baseHandler is DownloadHandlerBuffer handlerBuffer)
                {
                    var bytesTask = response.Content.ReadAsByteArrayAsync();
                    yield return new WaitUntil(() => bytesTask.IsCompleted);
                    if (bytesTask.IsFaulted)
                    {
                        this.error = bytesTask.Exception.GetBaseException().Message;
                        this.result = UnityWebRequest.Result.DataProcessingError;
                        continue;
                    }

                    handlerBuffer.data = bytesTask.Result;
                    // Raw length of the body bytes.
                    this.downloadedBytes = (ulong)handlerBuffer.data.Length;
                }
                else if (baseHandler is DownloadHandlerText handlerStr)
                {
                    var strTask = response.Content.ReadAsStringAsync();
                    yield return new WaitUntil(() => strTask.IsCompleted);
                    if (strTask.IsFaulted)
                    {
                        this.error = strTask.Exception.GetBaseException().Message;
                        this.result = UnityWebRequest.Result.DataProcessingError;
                        continue;
                    }

                    handlerStr.text = strTask.Result;
                    // Counts the decoded string re-encoded as UTF-8, so the value can differ from
                    // the bytes received; a body decoded to "é" counts 2.
                    this.downloadedBytes = (ulong)Encoding.UTF8.GetByteCount(handlerStr.text);
                }

                this.result = UnityWebRequest.Result.Success;
                // Success ends the retry loop, and the finally block still disposes this attempt's
                // client and handler.
                yield break;

            }
            finally
            {
                httpClient?.Dispose();
                handler?.Dispose();
            }

        }

    }

    #endregion

    #region Dispose Function

    /// <summary>
    /// Performs no work; the per-attempt clients and handlers are released inside SendWebRequest.
    /// </summary>
    public void Dispose()
    {
    }

    #endregion

}
