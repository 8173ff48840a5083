/*
 * Fill only stores the idle animation URL and frame size into fields inherited from
 * CharacterCombatData.
 */
using Newtonsoft.Json;
using ScriptableObjects;
using UnityEngine;

namespace ScriptableObjects.Data
{
    public class MinionData : CharacterCombatData
    {
        public override void Fill(string idleAnimationURL, Vector2 frameSize)
        {
            _idleAnimationURL = idleAnimationURL;
            _frameSize = frameSize;
        }
    }
}
