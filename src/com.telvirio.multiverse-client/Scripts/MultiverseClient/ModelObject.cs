/*
 * Spawns a networked world object whose content is a glTF model. After the base spawn setup it
 * attaches a glTFast loader to the content, resolves the synced model URL through the resource
 * cache using the user's token, and loads it. PostNetworkSpawn runs only once that load has
 * finished.
 */
using GLTFast;
using System;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
public class ModelObject : WorldObject
{
    [SerializeField]
    public NetworkVariable<FixedString512Bytes> modelURL;

    public override async void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();

        Debug.Log($"MODEL_OBJECT CLIENT loading model for {objectName.Value} from {modelURL.Value}");
        GltfBoundsAsset gltf = content.AddComponent<GltfBoundsAsset>();
        // Startup loading is off because the synced URL must be resolved first; the load is
        // started explicitly further down.
        gltf.LoadOnStartup = false;
        gltf.CreateBoxCollider = false;

        // We need to resolve the URI into an absolute URI first...
        System.Uri real_uri = await ClientServices.Get().ResourceCache().GetResourceURI(new Uri(modelURL.Value.ToString()), ClientServices.Get().User().GetToken(), null);

        gltf.InstantiationSettings = new InstantiationSettings();
        gltf.InstantiationSettings.Mask = ComponentType.Animation;
        await gltf.Load(real_uri.AbsoluteUri);

        PostNetworkSpawn();
    }
}
