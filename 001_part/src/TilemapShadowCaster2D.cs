/*
 * Builds 2D shadow casters from a CompositeCollider2D's outline paths. Each existing child of the
 * collider's object is destroyed, then one caster child is made per collider path, holding that
 * path's points. The extension methods write ShadowCaster2D's non-public shape path and hash
 * fields through reflection. The static generator adds a new component to bare GameObjects, while
 * the MonoBehaviour clones a prefab and then activates the children in per-frame batches, calling
 * each caster's Update directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;
 
public static class ShadowCaster2DExtensions
{
    public static void SetPathCustom(this ShadowCaster2D shadowCaster, Vector3[] path)
    {
        // GetField returns null if the field name is absent, and SetValue on that null then throws
        // a NullReferenceException.
        typeof(ShadowCaster2D).GetField("m_ShapePath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(shadowCaster, path);
    }
 
    public static void SetPathHashCustom(this ShadowCaster2D shadowCaster, int hash)
    {
        typeof(ShadowCaster2D).GetField("m_ShapePathHash", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(shadowCaster, hash);
    }
}
 
public class ShadowCaster2DGeneratorCustom
{
    public static void GenerateTilemapShadowCasters (CompositeCollider2D collider, bool selfShadows)
    {
        int pathCount = 0;
        var points = new List<Vector2>();
        var shape = new List<Vector3>();
 
        // Destroy is deferred to the end of the frame, so the children still exist while this loop
        // and the code after it run.
        for (int i = collider.transform.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(collider.transform.GetChild(i).gameObject);
        }
 
        pathCount = collider.pathCount;
        points = new List<Vector2>();
        shape = new List<Vector3>();
        for (int i = 0; i < pathCount; i++)
        {
            // GetPath fills the reused list with the vertices of path i.
            collider.GetPath(i, points);
            GameObject shadowCaster2D = new GameObject("ShadowCaster2D");
            shadowCaster2D.isStatic = true;
            // Passing false keeps the child at the parent's local origin, so the collider's path
            // points need no offset.
            shadowCaster2D.transform.SetParent(collider.transform, false);
            for (int j = 0; j < points.Count; j++)
            {
                // Each Vector2 converts implicitly to a Vector3 with z set to 0.
                shape.Add (points[j]);
            }
           
            ShadowCaster2D shadowCaster = shadowCaster2D.AddComponent<ShadowCaster2D>();
            shadowCaster.SetPathCustom(shape.ToArray());
            // Each caster gets a new random hash stored with its new path.
            shadowCaster.SetPathHashCustom(Random.Range(int.MinValue, int.MaxValue));
            shadowCaster.selfShadows = selfShadows;
            // Both lists are emptied so the next path starts from nothing.
            points.Clear();
            shape.Clear();
        }
    }
}
 
public class TilemapShadowCaster2D : MonoBehaviour
{
    [SerializeField] protected CompositeCollider2D _tilemapCollider;
    [SerializeField] protected bool _selfShadows = true;
    [SerializeField] private GameObject _shadowCasterPrefab;
    [SerializeField] private int _maxConcurrentGenerations;
 
    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor, filling the collider
    /// from the same object.
    /// </summary>
    protected virtual void Reset ()
    {
        _tilemapCollider = GetComponent<CompositeCollider2D>();
    }
 
    public IEnumerator StartGeneratingShadows ()
    {
        // Wrapping the worker coroutine lets callers yield on this until every batch has been
        // activated.
        yield return StartCoroutine (GenerateTilemapShadowCasters());
    }
 
    private IEnumerator GenerateTilemapShadowCasters ()
    {
        int pathCount = 0;
        var points = new List<Vector2>();
        var shape = new List<Vector3>();
 
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
 
        pathCount = _tilemapCollider.pathCount;
        points = new List<Vector2>();
        shape = new List<Vector3>();
        for (int i = 0; i < pathCount; i++)
        {
            _tilemapCollider.GetPath(i, points);
            GameObject shadowCaster2D = Instantiate (_shadowCasterPrefab, transform);
           
            for (int j = 0; j < points.Count; j++)
            {
                shape.Add (points[j]);
            }
           
            ShadowCaster2D shadowCaster = shadowCaster2D.GetComponent<ShadowCaster2D>();
            shadowCaster.SetPathCustom(shape.ToArray());
            shadowCaster.SetPathHashCustom(Random.Range(int.MinValue, int.MaxValue));
            shadowCaster.selfShadows = _selfShadows;
            points.Clear();
            shape.Clear();
        }
 
        // Casters are activated in batches of _maxConcurrentGenerations per frame; zero activates
        // them all without waiting.
        for (int i = 0; i < transform.childCount; i++)
        {
            // With 10, the loop waits before children 0, 10 and 20, so 25 casters take three
            // frames; a negative value also skips waiting.
            if (_maxConcurrentGenerations > 0 && i % _maxConcurrentGenerations == 0)
            {
                yield return new WaitForEndOfFrame ();
            }
            transform.GetChild(i).gameObject.SetActive(true);
            // Update is called here directly, right after activation, instead of being left to the
            // frame loop.
            transform.GetChild(i).GetComponent<ShadowCaster2D>().Update();
        }
    }
}
