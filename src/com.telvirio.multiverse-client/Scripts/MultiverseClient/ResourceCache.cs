/*
 * Turns a resource URI into a local file URI. File URIs pass straight through, and other URIs are
 * fetched once over HTTP into a temp cache folder; later calls find the file there and skip the
 * download.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

public class ResourceCache
{
    private readonly HttpClient client = new HttpClient();
    private readonly string folder = Path.Combine(Path.GetTempPath(), "multiverse-client-cache");

    // Resolves a resource into a local file: http(s) resources are downloaded once into the cache folder,
    // with the token only when they are on the server it was issued for.
    public async Task<Uri> GetResourceURI(Uri uri, string token, Action<float> progress)
    {
        if (uri.IsFile)
        {
            return uri;
        }

        // The file name is the SHA-256 hex of the full URI plus the path's extension. So a path
        // ending in .glb gives 64 hex digits followed by .glb, and URIs that differ only in their
        // query get separate files.
        string key = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(uri.AbsoluteUri)));
        string path = Path.Combine(folder, key + Path.GetExtension(uri.AbsolutePath));
        if (!File.Exists(path))
        {
            Debug.Log($"RESOURCE_CACHE downloading {uri}");
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, uri);
            if (!string.IsNullOrEmpty(token) && Uri.Compare(uri, ClientServices.Get().User().GetServer(), UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            using HttpResponseMessage response = await client.SendAsync(request);
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException($"Download of {uri} failed with {(int)response.StatusCode} {response.StatusCode}", null, response.StatusCode);
            }
            byte[] data = await response.Content.ReadAsByteArrayAsync();
            Directory.CreateDirectory(folder);
            // The data is written to a uniquely named .part file that is then moved over the cache
            // path, so the path never holds a half-written file, even when two downloads of the
            // same URI run at once.
            string part = path + "." + Guid.NewGuid() + ".part";
            await File.WriteAllBytesAsync(part, data);
            File.Move(part, path, true);
        }
        progress?.Invoke(1.0f);
        return new Uri(path);
    }
}
