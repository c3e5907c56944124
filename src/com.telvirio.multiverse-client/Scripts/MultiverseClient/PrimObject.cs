/*
 * Spawns a networked primitive shape whose type, color and texture URL are server-owned variables.
 * On spawn it hooks change handlers so that client-side changes fire FireWorldObjectChanged, gives
 * the content a new Standard material with the synced color, starts a texture load, picks a
 * built-in mesh for the primitive type, and then calls PostNetworkSpawn. Texture loading is
 * asynchronous, so the mesh and PostNetworkSpawn may be in place before the texture appears. Two
 * static helpers switch a Standard-shader material between opaque and alpha-blended rendering.
 */
using GLTFast;
using System;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
public class PrimObject : WorldObject
{
    /// <summary>
    /// Only the server can write these three variables; every client can read them.
    /// </summary>
    [SerializeField]
    public NetworkVariable<PrimitiveType> primType = new NetworkVariable<PrimitiveType>(
        default,
        NetworkVariableReadPermission.Everyone,
        NetworkVariableWritePermission.Server);
    [SerializeField]
    public NetworkVariable<Color> primColor = new NetworkVariable<Color>(
        default,
        NetworkVariableReadPermission.Everyone,
        NetworkVariableWritePermission.Server);
    [SerializeField]
    public NetworkVariable<FixedString512Bytes> primTextureURL = new NetworkVariable<FixedString512Bytes>(
        default,
        NetworkVariableReadPermission.Everyone,
        NetworkVariableWritePermission.Server);

    [SerializeField]
    public NetworkVariable<FixedString512Bytes> textureAssetCollectionURL;

    [SerializeField]
    public NetworkVariable<FixedString64Bytes> textureAssetID;



    // Attach to listeners for relevant traits
    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();

        // Listen for prim-specific network changes
        textureAssetCollectionURL.OnValueChanged += (oldValue, newValue) => FireWorldObjectChanged();
        textureAssetID.OnValueChanged += (oldValue, newValue) => FireWorldObjectChanged();
        primColor.OnValueChanged += (oldValue, newValue) => FireWorldObjectChanged();
        // A texture URL change is the only change that also reloads the texture; the other three
        // handlers only fire the change notification.
        primTextureURL.OnValueChanged += (oldValue, newValue) =>
        {
            UpdateTexture();
            FireWorldObjectChanged();
        };

        // Now add 3D object renderer
        Debug.Log($"PRIM_OBJECT CLIENT adding mesh for {objectName.Value} from {primType.Value}");

        // Get a rendering surface attached to the content
        MeshRenderer renderer = content.GetComponent<MeshRenderer>();
        // A new material is created for each prim, so the color and texture set on it affect this
        // prim only.
        renderer.material = new Material(Shader.Find("Standard"));
        renderer.material.color = primColor.Value;

        // Not awaited: this runs up to its first await, then spawn setup continues while the
        // texture loads.
        UpdateTexture();
        MeshFilter filter = content.GetComponent<MeshFilter>();

        // Only Cube, Sphere and Cylinder are mapped; any other PrimitiveType value leaves the
        // MeshFilter's existing mesh unchanged.
        switch (primType.Value)
        {
            case PrimitiveType.Cube:
                filter.mesh = Resources.GetBuiltinResource<Mesh>("Cube.fbx");
                break;

            case PrimitiveType.Sphere:
                filter.mesh = Resources.GetBuiltinResource<Mesh>("Sphere.fbx");
                break;

            case PrimitiveType.Cylinder:
                filter.mesh = Resources.GetBuiltinResource<Mesh>("Cylinder.fbx");
                break;
        }

        PostNetworkSpawn();
    }

    protected void Update()
    {
    }

    /// <summary>
    /// Resolves the texture URL to a cached resource URI, loads that file as a Texture2D, and then
    /// sets it as the main texture of the content's material.
    /// </summary>
    protected async void UpdateTexture()
    {
        Debug.Log($"PRIM_OBJECT CLIENT setting texture for {objectName.Value} to {primTextureURL.Value}");

        // An empty URL skips loading, leaving whatever texture the material already has.
        if (!primTextureURL.Value.IsEmpty)
        {
            String uri_string = primTextureURL.Value.ToString();
            // Uri(string) throws for a string that is not a well-formed absolute URI.
            Uri uri = new Uri(uri_string);

            // We need to resolve the URI into an absolute URI first...
            System.Uri real_uri = await ClientServices.Get().ResourceCache().GetResourceURI(uri, ClientServices.Get().User().GetToken(), null);

            // ... so we can load that file from disk into a texture
            Texture2D tex = await ClientServices.Get().ResourceLoader().LoadTexture2D(real_uri);

            // The renderer is looked up after both awaits, at the point where the loaded texture
            // is applied.
            MeshRenderer r = content.GetComponent<MeshRenderer>();
            r.material.mainTexture = tex;
        }
    }



    // Support methods for changing non-network state
    public static void MakeOpaque(Material material)
    {
        // Puts a Standard-shader material into opaque mode (_Mode 0): a source factor of One and a
        // destination factor of Zero write fragments without blending, depth writes are on, and
        // all alpha keywords are off.
        material.SetOverrideTag("RenderType", "");
        material.SetFloat("_Mode", 0.0f);
        material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
        material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
        material.SetInt("_ZWrite", 1);
        material.DisableKeyword("_ALPHATEST_ON");
        material.DisableKeyword("_ALPHABLEND_ON");
        material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
        // A render queue of -1 makes Unity use the shader's own default queue.
        material.renderQueue = -1;
    }

    /// <summary>
    /// Transparent mode (_Mode 3) blends as src*alpha + dst*(1-alpha). Depth writes are off so that
    /// objects behind still draw, and queue 3000 makes it render after opaque geometry.
    /// </summary>
    public static void MakeTransparent(Material material)
    {
        material.SetOverrideTag("RenderType", "Transparent");
        material.SetFloat("_Mode", 3.0f);
        material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
        material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
        material.SetInt("_ZWrite", 0);
        material.DisableKeyword("_ALPHATEST_ON");
        material.EnableKeyword("_ALPHABLEND_ON");
        material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
        material.renderQueue = 3000;
    }

}
