// Stand-in for the Effekseer effect plug-in: each played effect is recorded, nothing drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Effekseer
{
    public class EffekseerEffectAsset : ScriptableObject { }

    public class PlayedEffect
    {
        public string asset;
        public Vector3 position;
        public Vector3 scale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;
    }

    public struct EffekseerHandle
    {
        readonly PlayedEffect effect;
        internal EffekseerHandle(PlayedEffect effect) { this.effect = effect; }
        public void SetScale(Vector3 scale) => effect.scale = scale;
        public void SetRotation(Quaternion rotation) => effect.rotation = rotation;
    }

    public static class EffekseerSystem
    {
        // Every effect played, for the host and the tests to read.
        public static readonly List<PlayedEffect> Played = new List<PlayedEffect>();

        // A null asset plays nothing visible but still returns a handle.
        public static EffekseerHandle PlayEffect(EffekseerEffectAsset effect, Vector3 location)
        {
            var played = new PlayedEffect { asset = effect != null ? effect.name : null, position = location };
            Played.Add(played);
            return new EffekseerHandle(played);
        }
    }
}
