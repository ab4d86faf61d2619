// Stand-in for the Swrve Unity SDK's SwrveComponent, written from this project's calls.
using System;
using UnityEngine;
using SwrveUnity;

/// <summary>The Swrve SDK's scene component; Instance is the one in the scene.</summary>
public class SwrveComponent : MonoBehaviour
{
    public static SwrveComponent Instance;

    public SwrveSDK SDK;

    private void Awake()
    {
        Instance = this;
        SDK = new SwrveSDK();
    }
}

namespace SwrveUnity
{
    /// <summary>The SDK object: here only the user id, a new random id for each SDK instance.</summary>
    public class SwrveSDK
    {
        public SwrveSDK()
        {
            UserId = Guid.NewGuid().ToString();
        }

        public string UserId { get; private set; }
    }
}
