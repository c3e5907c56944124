using System;
using System.Collections.Generic;
using UnityEngine;

// Loads an audio clip by URL and hands it to its consumers; where that fails, each gets its current clip back.
public class AudioManager
{
    private readonly List<(Action<AudioClip> consumer, AudioClip current)> consumers = new List<(Action<AudioClip>, AudioClip)>();

    public void Add(Action<AudioClip> consumer, AudioClip current)
    {
        consumers.Add((consumer, current));
    }

    public async void Load(string url)
    {
        AudioClip clip = null;
        try
        {
            Uri uri = await ClientServices.Get().ResourceCache().GetResourceURI(new Uri(url), ClientServices.Get().User().GetToken(), null);
            clip = await ClientServices.Get().ResourceLoader().LoadAudioClip(uri);
        }
        catch (Exception e)
        {
            ClientServices.Get().Notifications().Error($"Cannot load audio {url}: {e.Message}");
        }
        foreach ((Action<AudioClip> consumer, AudioClip current) in consumers)
        {
            consumer(clip == null ? current : clip);
        }
    }
}
