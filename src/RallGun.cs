using UnityEngine;

public class RallGun : MonoBehaviour
{
    private Effekseer.EffekseerEffectAsset effect;
    // Start is called before the first frame update
    void Start()
    {
       // Loaded once so each shot reuses the asset.
       effect = Resources.Load<Effekseer.EffekseerEffectAsset>("ResourcesX/railgun");
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Needs an AudioSource on this object. The effect spawns here, aligned to this object's
    /// rotation.
    /// </summary>
    public void RallFire()
    {
        GetComponent<AudioSource>().Play();
        Effekseer.EffekseerHandle handle = Effekseer.EffekseerSystem.PlayEffect(effect, transform.position);
        handle.SetRotation(transform.rotation);
        Debug.Log("FIRE");
    }
}
