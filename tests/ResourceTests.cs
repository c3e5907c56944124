/*
 * Checks resource fetching and decoding, plus two small component behaviours. The HTTP test runs a
 * local HttpListener on a free loopback port that logs each request's path and Authorization
 * header, then asks the ResourceCache for resources on that server and on another host name. It
 * expects caching, a bearer token sent only to the signed-in server, and a 404 that surfaces as an
 * exception. Loaders given the wrong kind of file must name the file in their error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Unity.Netcode.Components;
using UnityEngine;
using Xunit;

public class ResourceTests
{
    [Fact]
    public async Task HttpResourceIsDownloadedOnceWithTheTokenOnlyFromItsServer()
    {
        // Binding to port 0 lets the OS pick a free port, which is read and then released so
        // HttpListener can take it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string prefix = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        using HttpListener server = new HttpListener();
        server.Prefixes.Add(prefix);
        // The same port under another host name lets the test reach this server as if it were a
        // different one.
        server.Prefixes.Add(prefix.Replace("127.0.0.1", "localhost"));
        server.Start();
        List<string> requests = new List<string>();
        // Runs in the background for the life of the listener; the PNG is written as the body even
        // for a 404.
        _ = Task.Run(async () =>
        {
            while (server.IsListening)
            {
                HttpListenerContext context = await server.GetContextAsync();
                requests.Add(context.Request.Url.AbsolutePath + " " + context.Request.Headers["Authorization"]);
                byte[] body = Convert.FromBase64String(World.PNG);
                context.Response.StatusCode = context.Request.Url.AbsolutePath.EndsWith(".png") ? 200 : 404;
                context.Response.OutputStream.Write(body);
                context.Response.Close();
            }
        });

        // Signing in with a token and this server's address makes it the server whose requests
        // carry the bearer token.
        ClientServices.Get().User().SignIn("alice@example.com", "secret", AccessControl.Role.Creator, new Uri(prefix));
        ResourceCache cache = ClientServices.Get().ResourceCache();
        Uri url = new Uri(prefix + Guid.NewGuid() + ".png");
        Uri first = await cache.GetResourceURI(url, "secret", null);
        // The second call is answered from the cache, so the server sees the url only once.
        Uri second = await cache.GetResourceURI(url, "secret", null);
        Assert.Equal(first, second);
        Uri elsewhere = new Uri(prefix.Replace("127.0.0.1", "localhost") + Guid.NewGuid() + ".png");
        await cache.GetResourceURI(elsewhere, "secret", null);
        // The signed-in server gets "Bearer secret", while the localhost request arrives with an
        // empty header.
        Assert.Equal(new[] { url.AbsolutePath + " Bearer secret", elsewhere.AbsolutePath + " " }, requests);
        Assert.Equal(3, (await ClientServices.Get().ResourceLoader().LoadTexture2D(first)).height);

        // With no .png suffix the server answers 404, which is expected as an HttpRequestException
        // carrying that status.
        HttpRequestException failure = await Assert.ThrowsAsync<HttpRequestException>(() => cache.GetResourceURI(new Uri(prefix + "missing"), null, null));
        Assert.Equal(HttpStatusCode.NotFound, failure.StatusCode);
    }

    [Fact]
    public async Task UndecodableFilesFailNamingTheFile()
    {
        Uri wav = new Uri(World.Wav());
        // Each loader, given the wrong kind of file, throws InvalidDataException naming that file.
        InvalidDataException image = await Assert.ThrowsAsync<InvalidDataException>(() => ClientServices.Get().ResourceLoader().LoadTexture2D(wav));
        Assert.Contains("beep.wav", image.Message);
        InvalidDataException audio = await Assert.ThrowsAsync<InvalidDataException>(() => ClientServices.Get().ResourceLoader().LoadAudioClip(new Uri(World.Png())));
        Assert.Contains("red.png", audio.Message);
    }

    [Fact]
    public void ClearInternalBufferEmptiesTheInboundBuffer()
    {
        NetworkTransform networkTransform = new GameObject("Object").AddComponent<NetworkTransform>();
        // The private buffer is read by reflection so its contents can be checked after the call.
        List<Vector3> buffer = (List<Vector3>)typeof(NetworkTransform).GetField("m_InboundInterpolationBuffer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(networkTransform);
        buffer.Add(Vector3.one);
        networkTransform.ClearInternalBuffer();
        Assert.Empty(buffer);
    }

    [Fact]
    public void TransparentAndOpaqueMaterialModes()
    {
        Material material = new Material(Shader.Find("Standard"));
        PrimObject.MakeTransparent(material);
        // 3000 is Unity's Transparent queue; -1 makes the material fall back to its shader's
        // queue.
        Assert.Equal(3000, material.renderQueue);
        PrimObject.MakeOpaque(material);
        Assert.Equal(-1, material.renderQueue);
    }
}
