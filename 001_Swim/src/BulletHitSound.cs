using UnityEngine;

/// <summary>
/// Carries no fields or logic; both Unity message methods are empty.
/// </summary>
public class BulletHitSound : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
