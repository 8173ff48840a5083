using System;
using System.Collections;
using TelriVik.Core;
using TelriVik.GameServices;
using Extensions;
using UnityEngine;

namespace Gameplay.Combat
{
    /// <summary>
    /// What the combat scene keeps of one action: targeting and cost parsed from the server's
    /// CombatAction, plus the animation frames and icon cut from the downloaded sheets. URLs are
    /// bucket-relative paths, as the asset loader expects.
    /// </summary>
    public class CombatActionData
    {
        private readonly float _resourceCost;
        private readonly Enums.ETargetType _targetType;
        private readonly Enums.ETargetScope _targetScope;
        private readonly Enums.ETargetType? _secondaryTargetType;
        private readonly Enums.ETargetScope? _secondaryTargetScope;

        private string _animationSpriteURL;
        private string _iconSpriteURL;
        private Vector2 _spriteFrameSize = new Vector2(64, 64);

        private Sprite[] _animationSprites;
        private Sprite _icon;

        public Sprite[] AnimationSprites => _animationSprites;
        public Sprite Icon => _icon;
        public float ResourceCost => _resourceCost;
        public Enums.ETargetType TargetType => _targetType;
        public Enums.ETargetScope TargetScope => _targetScope;
        /// <summary>
        /// Null when the action has no secondary target.
        /// </summary>
        public Enums.ETargetType? SecondaryTargetType => _secondaryTargetType;
        public Enums.ETargetScope? SecondaryTargetScope => _secondaryTargetScope;

        /// <summary>
        /// Actions made on the client for effects carry no targeting; their type and scope stay 0,
        /// which matches no case (unknown strings parse to 0 too).
        /// </summary>
        public CombatActionData(CombatAction action)
        {
            _resourceCost = action.energyCost ?? 0;

            var target = action.targetTypeAndScope;
            if (target != null)
            {
                _targetType = target.type.ToEnum<Enums.ETargetType>();
                _targetScope = target.scope.ToEnum<Enums.ETargetScope>();
                if (target.secondaryTarget != null)
                {
                    _secondaryTargetType = target.secondaryTarget.type.ToEnum<Enums.ETargetType>();
                    _secondaryTargetScope = target.secondaryTarget.scope.ToEnum<Enums.ETargetScope>();
                }
            }
        }

        public void SetSpritesURL(string animationSpriteURL, string iconSpriteURL)
        {
            _animationSpriteURL = animationSpriteURL;
            _iconSpriteURL = iconSpriteURL;
        }

        public void SetAnimationSpriteURL(string animationSpriteURL)
        {
            _animationSpriteURL = animationSpriteURL;
        }

        public void SetIconSpriteURL(string iconSpriteURL)
        {
            _iconSpriteURL = iconSpriteURL;
        }

        public void SetCustomSpriteFrameSize(Vector2 frameSize)
        {
            _spriteFrameSize = frameSize;
        }

        /// <summary>
        /// Downloads whichever of the sheet and the icon has a URL, and calls onDone once both
        /// have arrived. A missing texture leaves its sprites null.
        /// </summary>
        public IEnumerator DownloadSprites(Action onDone)
        {
            bool animationDone = string.IsNullOrEmpty(_animationSpriteURL);
            bool iconDone = string.IsNullOrEmpty(_iconSpriteURL);

            if (!animationDone)
            {
                ServiceLocator.Get<AssetsLoader>().GetAssetTexture(_animationSpriteURL, tex =>
                {
                    ProcessAnimationSprites(tex);
                    animationDone = true;
                });
            }

            if (!iconDone)
            {
                ServiceLocator.Get<AssetsLoader>().GetAssetTexture(_iconSpriteURL, tex =>
                {
                    if (tex != null)
                    {
                        tex.filterMode = FilterMode.Point;
                        _icon = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    }
                    iconDone = true;
                });
            }

            yield return new WaitUntil(() => animationDone && iconDone);
            onDone?.Invoke();
        }

        /// <summary>
        /// Frames sit side by side in one row: a 256 px wide sheet with 64 px frames gives 4.
        /// </summary>
        private void ProcessAnimationSprites(Texture2D tex)
        {
            if (tex == null)
            {
                return;
            }

            tex.filterMode = FilterMode.Point;
            _animationSprites = new Sprite[(int)(tex.width / _spriteFrameSize.x)];

            Rect frame = new Rect(Vector2.zero, _spriteFrameSize);
            for (int i = 0; i < _animationSprites.Length; i++)
            {
                frame.x = _spriteFrameSize.x * i;
                _animationSprites[i] = Sprite.Create(tex, frame, new Vector2(0.5f, 0.5f), 50);
            }
        }
    }
}
