/*
 * Turns local files named by file URIs into Unity textures and audio clips; the providers first
 * resolve a URL to such a URI through the resource cache. Files that cannot be decoded throw
 * InvalidDataException.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using NAudio.Wave;
using UnityEngine;

// Loads resolved resource files into engine objects.
public class ResourceLoader
{
    public async Task<Texture2D> LoadTexture2D(Uri uri)
    {
        byte[] data = await File.ReadAllBytesAsync(uri.LocalPath);
        // The 2×2 size is only a starting size; LoadImage gives the texture the image's own size.
        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(data))
        {
            throw new InvalidDataException($"Cannot decode image {uri.LocalPath}");
        }
        texture.name = Path.GetFileName(uri.LocalPath);
        return texture;
    }

    public async Task<AudioClip> LoadAudioClip(Uri uri)
    {
        (float[] samples, WaveFormat format) = await Task.Run(() => DecodeWave(uri.LocalPath));
        // The samples are interleaved, so the length in frames is the count divided by the
        // channels. For example, 88,200 stereo samples give 44,100 frames, which is one second at
        // 44,100 Hz.
        AudioClip clip = AudioClip.Create(Path.GetFileName(uri.LocalPath), samples.Length / format.Channels, format.Channels, format.SampleRate, false);
        clip.SetData(samples, 0);
        return clip;
    }

    private static (float[], WaveFormat) DecodeWave(string path)
    {
        try
        {
            using WaveFileReader reader = new WaveFileReader(path);
            float[] samples = new float[reader.SampleCount * reader.WaveFormat.Channels];
            reader.ToSampleProvider().Read(samples);
            return (samples, reader.WaveFormat);
        }
        catch (Exception e)
        {
            throw new InvalidDataException($"Cannot decode audio {path}: {e.Message}", e);
        }
    }
}
