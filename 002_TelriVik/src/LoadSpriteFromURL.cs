/*
 * Downloads an image by URL and shows it on whichever SpriteRenderer and UI Image this object has.
 * Start begins the download when a URL is set, and DownloadSprite can also be called directly with
 * success and error callbacks. The texture is used whole or, when _multiple is set, cut to one 24
 * by 32 frame chosen by _index.
 */
using UnityEngine;
using System;
using TelriVik.Core;
using TelriVik.GameServices;
using UnityEngine.UI;

public class LoadSpriteFromURL : MonoBehaviour
{
    /// <summary>
    /// Set to true after a texture arrives, and back to false when a download returns none.
    /// </summary>
    public bool isLoaded;
    public Action downloadCallback;

    [SerializeField]
    public string url {
        get {
            return _url;
        }
        set {
            _url = value;
        }
    }

    [SerializeField] private string _url;
    [SerializeField] Sprite downloadedTexture;
    [SerializeField] private static readonly Vector2Int _widthAndHeight = new Vector2Int(24, 32);
    [SerializeField] private bool _multiple;
    [SerializeField] private int _index;
    private SpriteRenderer _spriteRenderer;
    private Image _imageRenderer;
    
    private void Awake()
    {
        // Either renderer, both or neither may be present. A missing one stays null and is skipped
        // when sprites are assigned.
        TryGetComponent(out _spriteRenderer);
        TryGetComponent(out _imageRenderer);
    }

    private void Start()
    {
        TryGetComponent(out _spriteRenderer);
        TryGetComponent(out _imageRenderer);
        if (!string.IsNullOrWhiteSpace(url))
        {
            DownloadSprite(url, downloadCallback);
        }
    }

    public void DownloadSprite(string urlToDownload, Action callback = null, Action errorCallback = null)
    {
        if (!string.IsNullOrWhiteSpace(urlToDownload))
        {
            StartCoroutine(ServiceLocator.Get<PlayerData>().SendDownloadRequest(urlToDownload, 
            (tex) => 
            {
                // Unity's bool conversion is false for a null or destroyed texture, which takes
                // the error path.
                if(tex)
                {
                    // CreateSprite is called once per target, so each renderer gets its own Sprite
                    // built from the same texture.
                    downloadedTexture = CreateSprite(tex);
                    if (_spriteRenderer)
                    {
                        _spriteRenderer.sprite = CreateSprite(tex);
                    }

                    if (_imageRenderer)
                    {
                        _imageRenderer.sprite = CreateSprite(tex);
                    }
                    isLoaded = true;
                    callback?.Invoke();
                    return;
                }

                isLoaded = false;
                Debug.Log("No texture received from " + url);
                errorCallback?.Invoke();
                return;
            }
            , false));
        }
        else
        {
            Debug.Log("URL contains whitespace, or is null: " + urlToDownload);
        }
    }

    private Sprite CreateSprite(Texture2D tex)
    {   
        if(_multiple)
        {
            var rowWidth = tex.width / _widthAndHeight.x;
            var (row, column) = SpriteHelper.GetRowAndColumnWithIndex(_index, rowWidth);
            // Frames are counted from the top. A 96-wide texture has 4 frames per row, and if the
            // helper returns row 1, column 2, the rect starts at x 48, y height minus 64.
            return Sprite.Create(tex, new Rect(column * _widthAndHeight.x, tex.height - _widthAndHeight.y - row * _widthAndHeight.y, _widthAndHeight.x, _widthAndHeight.y), new Vector2(0.5f, 0.5f), 32f);
        }
        // All sprites here use 32 pixels per unit and a centred pivot.
        return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f), 32f);
    }
}
