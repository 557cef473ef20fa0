/*
 * Plays an explosion sound and an Effekseer effect, loaded from Resources in Start, at a given
 * position with this object's rotation, at normal scale or doubled for big explosions.
 */
using UnityEngine;
using Effekseer;

public class Destroyer : MonoBehaviour
{

    EffekseerEffectAsset effect;

    // Start is called before the first frame update
    void Start()
    {
        effect = Resources.Load<EffekseerEffectAsset>("ResourcesX/bakuhatsu");
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Destroyed(Vector3 pos)
    {
        this.GetComponent<AudioSource>().Play();
        var handle = EffekseerSystem.PlayEffect(effect, pos);

        // 大きさを設定
        handle.SetScale(Vector3.one);
        handle.SetRotation(transform.rotation);
    }

    public void BigDestroyed(Vector3 pos)
    {
        // The lowered volume stays on the AudioSource, so later Destroyed calls also play at 0.8.
        this.GetComponent<AudioSource>().volume = 0.8f;
        this.GetComponent<AudioSource>().Play();
        var handle = EffekseerSystem.PlayEffect(effect, pos);

        // 大きさを設定
        handle.SetScale(Vector3.one*2);
        handle.SetRotation(transform.rotation);
    }
}
