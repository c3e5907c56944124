/*
 * Networked scene object whose replicated settings (text, ownership, visibility, audio, collision
 * and proximity triggers) live in NetworkVariables and are applied on each client to the child
 * content object. OnNetworkSpawn hooks each variable's change event. Most hooks only notify
 * registered listeners; the visibility, audio, collider and proximity-distance hooks first push
 * the new value into Unity components. PostNetworkSpawn applies the current values once, so it has
 * to run after spawn for the initial state to show. The constructor builds two proximity zones,
 * content and audio, and exposes them through proximityZones. Audio settings act on the
 * AudioSource of content, so content must carry one.
 */
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WorldObject : NetworkBehaviour {

    /// <summary>
    /// The fixed-string sizes cap how many UTF-8 bytes each replicated text field can hold;
    /// objectText gets the largest buffer.
    /// </summary>
    [SerializeField] public NetworkVariable<FixedString64Bytes> objectUUID;
    [SerializeField] public NetworkVariable<FixedString64Bytes> objectName;
    [SerializeField] public NetworkVariable<FixedString4096Bytes> objectText;
    [SerializeField] public NetworkVariable<FixedString64Bytes> creator;
    [SerializeField] public NetworkVariable<FixedString64Bytes> owner;
    [SerializeField] public NetworkVariable<bool> locked;
    [SerializeField] public NetworkVariable<bool> invisible;

    [SerializeField] public NetworkVariable<FixedString512Bytes> audiosourceAssetCollectionURL;
    [SerializeField] public NetworkVariable<FixedString64Bytes> audiosourceAssetID;

    [SerializeField] public NetworkVariable<FixedString512Bytes> audiosourceURL;
    [SerializeField] public NetworkVariable<bool> loopPlayback;
    [SerializeField] public NetworkVariable<bool> audioAutoplay;
    [SerializeField] public NetworkVariable<float> volume;
    [SerializeField] public NetworkVariable<float> audioMinDistance;
    [SerializeField] public NetworkVariable<float> audioMaxDistance;

    [SerializeField] public NetworkVariable<bool> collidable;
    /// <summary>
    /// Stored as an int so it can be replicated, then cast to Colliderator.ColliderPolicy when
    /// collisions are rebuilt.
    /// </summary>
    [SerializeField] public NetworkVariable<int> colliderPolicy;

    [SerializeField] public NetworkVariable<bool> contentOnInteraction;
    [SerializeField] public NetworkVariable<bool> contentOnProximity;
    /// <summary>
    /// Copied into contentProximityZone.range by PostNetworkSpawn and again whenever it changes.
    /// </summary>
    [SerializeField] public NetworkVariable<float> contentOnProximityDistance;

    [SerializeField] public NetworkVariable<bool> audioOnInteraction;
    [SerializeField] public NetworkVariable<bool> audioOnProximity;
    [SerializeField] public NetworkVariable<float> audioOnProximityDistance;

    public DateTime time;

    /// <summary>
    /// Holds the AudioSource and the MeshRenderers that the Update methods change; each method
    /// looks the component up again on every call.
    /// </summary>
    [SerializeField] public GameObject content;
    [SerializeField] public GameObject handle;
    /// <summary>
    /// Built in the constructor; its enter and exit callbacks only log.
    /// </summary>
    private readonly ProximityZone contentProximityZone;

    /// <summary>
    /// Plays whatever clip is currently assigned, which may still be none if UpdateAudiosourceURL
    /// has not finished loading.
    /// </summary>
    public void StartAudioPlayback() {
        var audioSource = content.GetComponent<AudioSource>();
        audioSource.Play();
    }
    public void StopAudioPlayback() {
        var audioSource = content.GetComponent<AudioSource>();
        audioSource.Stop();
    }

    /// <summary>
    /// Only audioOnInteraction is checked here; contentOnInteraction is not consulted.
    /// </summary>
    public void OnObjectSelected() {
        Debug.Log("Object selected, " + name);
        if (audioOnInteraction.Value)
        {
            StartAudioPlayback();
        }
    }

    private readonly ProximityZone audioProximityZone;
    /// <summary>
    /// Invoked by the audio zone's enter callback. The flag is read at entry time, so toggling
    /// audioOnProximity takes effect without rebuilding the zone.
    /// </summary>
    protected void OnAudioProximityZoneEntered() {
        Debug.Log("Proximity zone enter, audio, " + name);
        if (audioOnProximity.Value)
        {
            StartAudioPlayback();
        }
    }
     
    /// <summary>
    /// Notified in the order they were added. Adding the same listener twice makes it notified
    /// twice, and one removal drops only the first occurrence.
    /// </summary>
    private readonly List<WorldObjectListener> listeners = new ();
    /// <summary>
    /// Holds the content zone first and the audio zone second.
    /// </summary>
    public readonly List<ProximityZone> proximityZones = new();
   
    /// <summary>
    /// The zones and their callbacks are created here, so proximityZones is filled as soon as the
    /// component exists. Their ranges are not set until PostNetworkSpawn.
    /// </summary>
    public WorldObject ()
    {
        contentProximityZone = new ProximityZone();
        contentProximityZone.tag = "content";
        contentProximityZone.onProximityZoneEnter = () => {
            Debug.Log("Proximity zone enter, content, " + name);
        };
        contentProximityZone.onProximityZoneExit = () => {
            Debug.Log("Proximity zone exit, content, " + name);
        };

        proximityZones.Add(contentProximityZone);

        audioProximityZone = new ProximityZone();
        audioProximityZone.tag = "audio";
        audioProximityZone.onProximityZoneEnter = () => OnAudioProximityZoneEntered();
        audioProximityZone.onProximityZoneExit = () => {
            Debug.Log("Proximity zone exit, audio, " + name);
        };
        proximityZones.Add(audioProximityZone);
    }

    public void OnMouseEnter() {
    }

    public void OnMouseExit() {
    }

    /// <summary>
    /// Renames the GameObject from objectName once; a later objectName change notifies listeners
    /// but does not rename it. Every call adds a fresh set of change handlers.
    /// </summary>
    public override void OnNetworkSpawn ()
    {
        base.OnNetworkSpawn();

        Debug.Log(string.Format("WORLD_OBJECT CLIENT NetworkSpawn {0} {1} {2} {3}",
                                objectUUID.Value, objectName.Value, creator.Value, owner.Value));

        gameObject.name = objectName.Value.ToString();

        objectUUID.OnValueChanged += (FixedString64Bytes previousValue, FixedString64Bytes newValue) => {
            FireWorldObjectChanged();
        };

        objectName.OnValueChanged += (FixedString64Bytes previousValue, FixedString64Bytes newValue) => {
            FireWorldObjectChanged();
        };

        objectText.OnValueChanged += (FixedString4096Bytes previousValue, FixedString4096Bytes newValue) => {
            FireWorldObjectChanged();
        };

        creator.OnValueChanged += (FixedString64Bytes previousValue, FixedString64Bytes newValue) => {
            FireWorldObjectChanged();
        };

        owner.OnValueChanged += (FixedString64Bytes previousValue, FixedString64Bytes newValue) => {
            FireWorldObjectChanged();
        };

        locked.OnValueChanged += (bool previousValue, bool newValue) => {
            FireWorldObjectChanged();
        };

        audiosourceAssetCollectionURL.OnValueChanged += (FixedString512Bytes previousValue, FixedString512Bytes newValue) => {
            FireWorldObjectChanged();
        };

        audiosourceAssetID.OnValueChanged += (FixedString64Bytes previousValue, FixedString64Bytes newValue) => {
            FireWorldObjectChanged();
        };

        contentOnInteraction.OnValueChanged += (bool previousValue, bool newValue) => {
            FireWorldObjectChanged();
        };

        contentOnProximity.OnValueChanged += (bool previousValue, bool newValue) => {
            FireWorldObjectChanged();
        };

        audioOnInteraction.OnValueChanged += (bool previousValue, bool newValue) => {
            FireWorldObjectChanged();
        };

        audioOnProximity.OnValueChanged += (bool previousValue, bool newValue) => {
            FireWorldObjectChanged();
        };

        // The range is updated before listeners are notified, so they already see the new value.
        // For example, a change from 5 to 8 makes the zone range 8 first.
        contentOnProximityDistance.OnValueChanged += (float previousValue, float newValue) => {
            contentProximityZone.range = newValue;
            FireWorldObjectChanged();
        };

        audioOnProximityDistance.OnValueChanged += (float previousValue, float newValue) => {
            audioProximityZone.range = newValue;
            FireWorldObjectChanged();
        };

        // Same order for the remaining hooks: apply the value to components, then notify
        // listeners.
        invisible.OnValueChanged += (bool previousValue, bool newValue) => {
            UpdateInvisible();
            FireWorldObjectChanged();
        };

        audiosourceURL.OnValueChanged += (FixedString512Bytes previousValue, FixedString512Bytes newValue) => {
            UpdateAudiosourceURL();
            FireWorldObjectChanged();
        };

        loopPlayback.OnValueChanged += (bool previousValue, bool newValue) => {
            UpdateLoopPlayback();
            FireWorldObjectChanged();
        };

        audioAutoplay.OnValueChanged += (bool previousValue, bool newValue) => {
            UpdateAudioAutoplay();
            FireWorldObjectChanged();
        };


        volume.OnValueChanged += (float previousValue, float newValue) => {
            UpdateVolume();
            FireWorldObjectChanged();
        };

        audioMinDistance.OnValueChanged += (float previousValue, float newValue) => {
            UpdateMinDistance();
            FireWorldObjectChanged();
        };

        audioMaxDistance.OnValueChanged += (float previousValue, float newValue) => {
            UpdateMaxDistance();
            FireWorldObjectChanged();
        };

        collidable.OnValueChanged += (bool previousValue, bool newValue) => {
            UpdateCollidability();
            FireWorldObjectChanged();
        };

        // Both collidable and colliderPolicy rerun UpdateCollidability, because Colliderify needs
        // both values together.
        colliderPolicy.OnValueChanged += (int previousValue, int newValue) => {
            UpdateCollidability();
            FireWorldObjectChanged();
        };

        
    }

    /// <summary>
    /// Nothing here is called from the spawn callback, so the caller must invoke it after spawning.
    /// It first builds non-colliding bounding-box colliders, and the final UpdateCollidability call
    /// then reapplies the stored policy and collidable flag.
    /// </summary>
    public virtual void PostNetworkSpawn ()
    {
        Colliderator.Colliderify(gameObject, Colliderator.ColliderPolicy.BoundingBoxes, false);

        contentProximityZone.range = contentOnProximityDistance.Value;
        audioProximityZone.range = audioOnProximityDistance.Value;

        UpdateInvisible();
        UpdateAudiosourceURL();
        UpdateLoopPlayback();
        UpdateAudioAutoplay();
        UpdateVolume();
        UpdateMinDistance();
        UpdateMaxDistance();
        UpdateCollidability();
    }

    public void AddWorldObjectListener(WorldObjectListener listener)
    {
        listeners.Add(listener);
    }

	public void RemoveWorldObjectListener(WorldObjectListener listener)
	{
        listeners.Remove(listener);
	}

	/// <summary>
	/// Iterates the live list, so a listener that adds or removes listeners inside
	/// OnWorldObjectChanged makes the enumeration throw InvalidOperationException.
	/// </summary>
	protected void FireWorldObjectChanged()
	{
		foreach (WorldObjectListener listener in listeners)
		{
			listener.OnWorldObjectChanged(this);
		}
    }

    /// <summary>
    /// An empty URL leaves the current clip untouched. Otherwise the URL goes through the resource
    /// cache with the user's token to get the address to load, and then the clip is loaded. A
    /// malformed string makes the Uri constructor throw, and because the method is async void its
    /// callers cannot catch that.
    /// </summary>
    protected async void UpdateAudiosourceURL()
    {
        Debug.Log(string.Format("WORLD_OBJECT CLIENT setting audio source for {0} to {1}", objectName.Value, audiosourceURL.Value));

        if (!audiosourceURL.Value.IsEmpty)
        {
            string uri_string = audiosourceURL.Value.ToString();
            Uri uri = new Uri(uri_string);
            Uri real_uri = await ClientServices.Get().ResourceCache().GetResourceURI(uri,
                                                                                     ClientServices.Get().User().GetToken(),
                                                                                     null);
            AudioClip clip = await ClientServices.Get().ResourceLoader().LoadAudioClip(real_uri);
            var audioSource = content.GetComponent<AudioSource>();
            audioSource.clip = clip;
            // Once the new clip is assigned, autoplay alone decides whether it starts playing or
            // stays stopped.
            if (audioAutoplay.Value)
                audioSource.Play();
            else
                audioSource.Stop();
        }
    }

    protected void UpdateLoopPlayback () 
    {
        Debug.Log(string.Format("WORLD_OBJECT CLIENT setting audio source looping for {0} to {1}", objectName.Value, loopPlayback.Value));
        var audioSource = content.GetComponent<AudioSource>();
        audioSource.loop = loopPlayback.Value;
    }

    protected void UpdateAudioAutoplay()
    {
        Debug.Log(string.Format("WORLD_OBJECT CLIENT setting audio autoplay for {0} to {1}", objectName.Value, audioAutoplay.Value));
        var audioSource = content.GetComponent<AudioSource>();
        // A source that is already playing is left alone rather than restarted from the beginning.
        if (audioAutoplay.Value)
        {
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }
        }
        else
        {
            audioSource.Stop();
        }
    }

    protected void UpdateVolume()
    {
        Debug.Log(string.Format("WORLD_OBJECT CLIENT setting audio source volume for {0} to {1}", objectName.Value, volume.Value));
        var audioSource = content.GetComponent<AudioSource>();
        audioSource.volume = volume.Value;
    }

    protected void UpdateMinDistance()
    {
        Debug.Log(string.Format("WORLD_OBJECT CLIENT setting audio source audioMinDistance for {0} to {1}", objectName.Value, audioMinDistance.Value));
        var audioSource = content.GetComponent<AudioSource>();
        audioSource.minDistance = audioMinDistance.Value;
    }
    protected void UpdateMaxDistance()
    {
        Debug.Log(string.Format("WORLD_OBJECT CLIENT setting audio source max distance for {0} to {1}", objectName.Value, audioMaxDistance.Value));
        var audioSource = content.GetComponent<AudioSource>();
        audioSource.maxDistance = audioMaxDistance.Value;
    }

    /// <summary>
    /// The int is cast to the policy enum with no range check.
    /// </summary>
    protected void UpdateCollidability() {
        Debug.Log(string.Format("WORLD_OBJECT CLIENT setting collidability for {0} to {1}/{2}",
                                objectName.Value, collidable.Value, (Colliderator.ColliderPolicy) colliderPolicy.Value));

        Colliderator.Colliderify(gameObject, (Colliderator.ColliderPolicy) colliderPolicy.Value, collidable.Value);
    }

    protected void UpdateInvisible()
    {
        Debug.Log(string.Format("WORLD_OBJECT CLIENT setting invisible for {0} to {1}", objectName.Value, invisible.Value));
        // GetComponentsInChildren skips inactive objects by default, so renderers on inactive
        // children keep their previous enabled state.
        foreach (MeshRenderer mesh in content.GetComponentsInChildren<MeshRenderer>()) {
            mesh.enabled = !invisible.Value;
        }
    }

    protected void OnCollisionEnter(Collision collision) {
    }

    protected void OnTriggerEnter(Collider other) {
    }
}
