/*
 * Places one tile, cut from a tileset texture, at this object's cell in a tilemap. Start creates
 * the tile with or without a grid collider, then requests the texture. SetTile cuts a square of
 * _width pixels chosen by _index, counting rows from the texture's top.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using TelriVik.Core;
using TelriVik.GameServices;

public class LoadAndSetTile : MonoBehaviour
{
    [SerializeField] private Tilemap _targetTilemap;
    [SerializeField] private int _index;
    [SerializeField] private int _width;
    [SerializeField] private bool _hasCollider;

    private Tile _newTile;
    private void Start()
    {
        _newTile = ScriptableObject.CreateInstance<Tile>();
        if (_hasCollider)
        {
            _newTile.colliderType = Tile.ColliderType.Grid;
        }
        else
        {
            _newTile.colliderType = Tile.ColliderType.None;
        }
        ServiceLocator.Get<AssetsLoader>().GetAssetTexture("tilesets/hogger-tileset-play_extruded.png", SetTile);
    }

    private void SetTile(Texture2D tex)
    {
        var rowWidth = tex.width / _width;
        var (row, column) = SpriteHelper.GetRowAndColumnWithIndex(_index, rowWidth);
        // Example: a 256 by 256 texture with _width 32 has 8 tiles per row. If the helper returns
        // row 1, column 2, the rect starts at (64, 192). Pixels per unit equals _width, so the
        // tile spans one unit.
        _newTile.sprite = Sprite.Create(tex, new Rect(column * _width, tex.height -  _width- row * _width, _width, _width), new Vector2(.5f, .5f), _width);
        _targetTilemap.SetTile(_targetTilemap.WorldToCell(transform.position), _newTile);
    }
}
