// Stand-in for Unity's Netcode for GameObjects (Unity.Netcode): this process is the host, so spawning is local and an RPC is a plain call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public ulong OwnerClientId => GetComponentInParent<NetworkObject>().OwnerClientId;

        public virtual void OnNetworkSpawn()
        {
        }
    }

    public class NetworkObject : MonoBehaviour
    {
        public ulong OwnerClientId { get; private set; }

        public bool IsSpawned { get; private set; }

        public void SpawnWithOwnership(ulong clientId)
        {
            OwnerClientId = clientId;
            IsSpawned = true;
            foreach (NetworkBehaviour behaviour in GetComponentsInChildren<NetworkBehaviour>())
            {
                behaviour.OnNetworkSpawn();
            }
        }

        public void Despawn()
        {
            IsSpawned = false;
            Destroy(gameObject);
        }
    }

    public enum NetworkVariableReadPermission
    {
        Everyone
    }

    public enum NetworkVariableWritePermission
    {
        Server
    }

    [Serializable]
    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);

        public OnValueChangedDelegate OnValueChanged;

        [SerializeField] private T internalValue;

        public NetworkVariable()
        {
        }

        /// <summary>
        /// This stub ignores both permission arguments, whereas the real variable enforces its
        /// write permission.
        /// </summary>
        public NetworkVariable(T value, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
                               NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            internalValue = value;
        }

        public T Value
        {
            get => internalValue;
            set
            {
                if (EqualityComparer<T>.Default.Equals(internalValue, value))
                {
                    return;
                }
                T previousValue = internalValue;
                internalValue = value;
                OnValueChanged?.Invoke(previousValue, value);
            }
        }
    }

    public struct NetworkObjectReference
    {
        private readonly NetworkObject networkObject;

        /// <summary>
        /// This stub holds the object itself, whereas the real reference stores only its network id
        /// and TryGet looks that id up among spawned objects.
        /// </summary>
        public NetworkObjectReference(NetworkObject networkObject)
        {
            this.networkObject = networkObject;
        }

        public bool TryGet(out NetworkObject networkObject)
        {
            networkObject = this.networkObject;
            return networkObject != null;
        }

        public static implicit operator NetworkObjectReference(NetworkObject networkObject) => new NetworkObjectReference(networkObject);

        public static implicit operator NetworkObjectReference(GameObject gameObject) => new NetworkObjectReference(gameObject.GetComponent<NetworkObject>());

        public static implicit operator GameObject(NetworkObjectReference reference) => reference.networkObject == null ? null : reference.networkObject.gameObject;

        public override string ToString() => networkObject == null ? "none" : networkObject.name;
    }

    public enum SendTo
    {
        Server
    }

    public enum RpcInvokePermission
    {
        Everyone
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RpcAttribute : Attribute
    {
        public RpcAttribute(SendTo target)
        {
        }

        public RpcInvokePermission InvokePermission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }
}

namespace Unity.Netcode.Components
{
    public class NetworkTransform : NetworkBehaviour
    {
        // States received from the authority, waiting to be interpolated; the host receives none.
        private readonly List<Vector3> m_InboundInterpolationBuffer = new List<Vector3>();
    }
}
