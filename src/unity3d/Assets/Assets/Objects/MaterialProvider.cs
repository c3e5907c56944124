/*
 * Collects material loaders in two passes. First every provider appends to one shared list and
 * returns a name for the log. Then each loader runs in the order it was appended, so no loader
 * starts before all providers have added theirs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Gathers material loaders from its providers, then runs them.
public class MaterialProvider
{
    public const string TEXTURE_MAIN = "_MainTex";

    private readonly List<Func<List<Action>, string>> providers = new List<Func<List<Action>, string>>();

    public void Add(Func<List<Action>, string> provider)
    {
        providers.Add(provider);
    }

    public void Load()
    {
        List<Action> loaders = new List<Action>();
        foreach (Func<List<Action>, string> provider in providers)
        {
            string name = provider(loaders);
            Debug.Log($"MATERIAL_PROVIDER loaders from {name}");
        }
        foreach (Action loader in loaders)
        {
            loader();
        }
    }
}
