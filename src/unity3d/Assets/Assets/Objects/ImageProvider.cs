/*
 * Loads one image through the resource cache and loader, then passes it as a one-element list to
 * every consumer added beforehand. Each consumer returns a name, which is used only for logging.
 * When the load fails, the failure is logged, the list holds a null wrapper, and the consumers
 * still run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Loads an image by URL and hands the texture, or null where it failed, to its consumers.
public class ImageProvider
{
    public class TextureWrapper
    {
        private readonly Texture texture;

        public TextureWrapper(Texture texture)
        {
            this.texture = texture;
        }

        public static implicit operator TextureWrapper(Texture texture) => new TextureWrapper(texture);

        /// <summary>
        /// The null-conditional operator lets a null wrapper convert to a null texture instead of
        /// throwing.
        /// </summary>
        public static implicit operator Texture(TextureWrapper wrapper) => wrapper?.texture;
    }

    private readonly List<Func<List<TextureWrapper>, string>> consumers = new List<Func<List<TextureWrapper>, string>>();

    public void Add(Func<List<TextureWrapper>, string> consumer)
    {
        consumers.Add(consumer);
    }

    public async void Load(string url)
    {
        TextureWrapper texture = null;
        try
        {
            Uri uri = await ClientServices.Get().ResourceCache().GetResourceURI(new Uri(url), ClientServices.Get().User().GetToken(), null);
            texture = await ClientServices.Get().ResourceLoader().LoadTexture2D(uri);
        }
        catch (Exception e)
        {
            Debug.LogError($"IMAGE_PROVIDER cannot load {url}: {e.Message}");
        }
        // All consumers share this one list, so a consumer that changes it changes what the next
        // consumer gets.
        List<TextureWrapper> textures = new List<TextureWrapper> { texture };
        foreach (Func<List<TextureWrapper>, string> consumer in consumers)
        {
            string name = consumer(textures);
            Debug.Log($"IMAGE_PROVIDER loaded {url} for {name}");
        }
    }
}
