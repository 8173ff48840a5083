/*
 * Shows an idle animation for the actor at the end of a room. DownloadNpcActorSprite maps a name
 * to a sprite-sheet path and asks AssetsLoader for it. The callback maps the same name to a frame
 * size and count, slices the sheet, marks the actor processed and starts a looping animation.
 */
using System.Collections;
using System.Collections.Generic;
using TelriVik.Core;
using TelriVik.GameServices;
using UnityEngine;

public class EndOfRoomActor : MonoBehaviour
{
    public bool ActorProcessed { get; private set; }

    [SerializeField]
    private SpriteRenderer _actorRenderer;

    Sprite[] _actorSprites;

    string _npcName;

    /// <summary>
    /// Downloads the corresponding spritesheet according to asset number
    /// </summary>
    /// <param name="npcName"></param>
    public void DownloadNpcActorSprite(string npcName)
    {
        //temporal
        ActorProcessed = false; 

        // The name is stored because OnActorDownloaded reads it when the texture arrives, so the
        // dimensions used match the most recent name passed in.
        _npcName = npcName;

        string url = "";
        switch (_npcName)
        {
            case "Cauldron":
                url = "battle/cauldron_kids_strip13.png";
                break;
            case "Wolf":
                url = "mobs/sprite_sheets/idle/MOB_WOLF_4_IDLE.png";
                break;
            default:
                break;
        }
        // An unknown name is only logged; the request is still made with the empty path.
        if (url == "") Debug.Log("Couldnt get NPC actor image " + npcName);

        ServiceLocator.Get<AssetsLoader>().GetAssetTexture(url, OnActorDownloaded);
    }

    private class TemporalActorDimensions
    {
        public Vector3 ActorScale { get; }

        public int ActorFrames { get; }

        public float XFrameDimension { get; }

        public float YFrameDimension { get; }

        public TemporalActorDimensions(Vector3 actorScale, int actorFrames, float xFrameDimension, float yFrameDimension)
        {
            ActorScale = actorScale;
            ActorFrames = actorFrames;
            XFrameDimension = xFrameDimension;
            YFrameDimension = yFrameDimension;
        }
    }

    void OnActorDownloaded (Texture2D actorTex)
    {
        // A null texture leaves ActorProcessed false and starts no animation.
        if (actorTex != null)
        {
            actorTex.filterMode = FilterMode.Point;

            TemporalActorDimensions actorDimensions = null;

            switch (_npcName)
            {
                case "Cauldron":
                    // The cauldron sheet is cut into 13 frames of 64 by 64 pixels and the wolf
                    // sheet into 6, both shown at 1.5 times scale.
                    actorDimensions = new TemporalActorDimensions(new Vector3(1.5f, 1.5f, 1), 13, 64, 64);
                    break;
                case "Wolf":
                    actorDimensions = new TemporalActorDimensions(new Vector3(1.5f, 1.5f, 1), 6, 64, 64);
                    break;
                default:
                    Debug.LogError("NPC - " + _npcName + " not supported.");
                    break;
            }

            _actorRenderer.transform.localScale = actorDimensions.ActorScale; //temporal scale

            _actorSprites = new Sprite[actorDimensions.ActorFrames];
            for (int i = 0; i < _actorSprites.Length; i++)
            {
                // Frame i is taken from x = 64 * i on the bottom row, so the 13 cauldron frames
                // cover the first 832 pixels.
                _actorSprites[i] = Sprite.Create
                (
                    actorTex,
                    new Rect(actorDimensions.XFrameDimension * i, 0, actorDimensions.XFrameDimension, actorDimensions.YFrameDimension),
                    new Vector2(.5f, .5f),
                    50f
                );
            }

            ActorProcessed = true;
            StartCoroutine(PlayActorIdle());
        }
    }


    IEnumerator PlayActorIdle()
    {
        _actorRenderer.sprite = _actorSprites[0];
        // A single-frame sheet shows that frame and stops. Otherwise the frames advance every 0.25
        // seconds and wrap, looping until the coroutine is stopped.
        if (_actorSprites.Length > 1)
        {
            float framesPerSecond = 4;
            float timeToChange = 1 / framesPerSecond;

            float currentTime = 0;
            int currentId = 0;

            while (true)
            {
                yield return null;
                currentTime += Time.deltaTime;
                if (currentTime >= timeToChange)
                {
                    currentTime = 0;
                    currentId = (currentId + 1) % _actorSprites.Length;
                    _actorRenderer.sprite = _actorSprites[currentId];
                }
            }
        }     
    }

}
