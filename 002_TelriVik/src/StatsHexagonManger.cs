/*
 * Draws a six-axis stat radar as a mesh on a CanvasRenderer: one center vertex plus one vertex per
 * stat, spaced 60 degrees apart, each at a distance that grows with the square root of the stat's
 * share of a maximum. Calls must come in order: InitializeStatMesh (mesh, arrays, material), then
 * CalcStatMaximum (sets maxStat), then UpdateGraphStats. The last can be repeated to redraw new
 * values into the same mesh and arrays.
 */
using UnityEngine;
using UnityEngine.UI;
using TelriVik.Data;
using System.Collections.Generic;
using System.Linq;

public class StatsHexagonManger : MonoBehaviour
{
    [SerializeField] private Mesh statRadarMesh;
    [SerializeField] private float angleIncrement;
    [SerializeField] Vector3[] vertices;
    [SerializeField] Vector2[] uv;
    [SerializeField] int[] triangles;
    [SerializeField] CanvasRenderer statMeshRenderer;
    [SerializeField] Material statRadarMaterial;
    [SerializeField] Texture2D statRadarTexture;
    private int maxStat;

    public void InitializeStatMesh()
    {
        // Six axes over 360 degrees. This overwrites any value set in the inspector.
        angleIncrement = 60f;
        statRadarMesh = new Mesh();
        vertices = new Vector3[7];
        // Vertex 0 is the center shared by all six triangles; 18 indices hold 6 triangles of 3
        // indices each.
        vertices[0] = Vector3.zero;
        uv = new Vector2[7];
        triangles = new int[18];

        statMeshRenderer.SetMaterial(statRadarMaterial, null);
    }

    private float GetNormalizedStat(int raiderStat)
    {
        // The square root softens the scale. With maxStat 100, a stat of 25 gives 0.5, a radius of
        // 62.5 at size 125. A stat above maxStat gives more than 1 and reaches past the radar
        // size. A maxStat of 0 makes the float division produce NaN or infinity.
        return (float)System.Math.Sqrt(raiderStat / (float)maxStat);
    }

    public void CalcStatMaximum(Stats gearStats, int raiderStats)
    {
        Dictionary<string, int> statValues = new Dictionary<string, int>()
        {
            { "strength", gearStats.strength },
            { "intelligence", gearStats.intelligence },
            { "agility", gearStats.agility },
            { "wisdom", gearStats.wisdom },
            { "charm", gearStats.charm },
            { "luck", gearStats.luck }
        };

        // Largest single gear stat plus the raider value: a gear maximum of 12 with raiderStats 30
        // gives 42. The dictionary keys serve only as labels; only the values are read.
        maxStat = statValues.Values.Max() + raiderStats;
    }

    public void UpdateGraphStats(Stats raiderTotalStats)
    {
        // Radius in canvas units for a normalized value of 1.
        float radarSize = 125;
        int intelligenceVertex = 1;
        int agilityVertex = 2;
        int wisdomVertex = 3;
        int luckVertex = 4;
        int charmVertex = 5;
        int strengthVertex = 6;

        // A negative z rotation turns clockwise from up, giving intelligence 0°, agility 60°,
        // wisdom 120°, luck 180° (straight down), charm 240° and strength 300°.
        UnityEngine.Vector3 strength = Quaternion.Euler(0, 0, -angleIncrement * (strengthVertex - 1)) * Vector3.up * (radarSize * GetNormalizedStat(raiderTotalStats.strength));
        UnityEngine.Vector3 intelligence = Quaternion.Euler(0, 0, -angleIncrement * (intelligenceVertex - 1)) * Vector3.up * (radarSize * GetNormalizedStat(raiderTotalStats.intelligence));
        UnityEngine.Vector3 agility = Quaternion.Euler(0, 0, -angleIncrement * (agilityVertex - 1)) * Vector3.up * (radarSize * GetNormalizedStat(raiderTotalStats.agility));
        UnityEngine.Vector3 wisdom = Quaternion.Euler(0, 0, -angleIncrement * (wisdomVertex - 1)) * Vector3.up * (radarSize * GetNormalizedStat(raiderTotalStats.wisdom));
        UnityEngine.Vector3 luck = Quaternion.Euler(0, 0, -angleIncrement * (luckVertex - 1)) * Vector3.up * (radarSize * GetNormalizedStat(raiderTotalStats.luck));
        UnityEngine.Vector3 charm = Quaternion.Euler(0, 0, -angleIncrement * (charmVertex - 1)) * Vector3.up * (radarSize * GetNormalizedStat(raiderTotalStats.charm));

        vertices[6] = strength;
        vertices[1] = intelligence;
        vertices[2] = agility;
        vertices[3] = wisdom;
        vertices[4] = luck;
        vertices[5] = charm;

        // Six fan triangles from the center, each joining two neighboring axes; the last runs from
        // strength back to intelligence to close the hexagon.
        triangles[0] = 0;
        triangles[1] = intelligenceVertex;
        triangles[2] = agilityVertex;
        triangles[3] = 0;
        triangles[4] = agilityVertex;
        triangles[5] = wisdomVertex;
        triangles[6] = 0;
        triangles[7] = wisdomVertex;
        triangles[8] = luckVertex;
        triangles[9] = 0;
        triangles[10] = luckVertex;
        triangles[11] = charmVertex;
        triangles[12] = 0;
        triangles[13] = charmVertex;
        triangles[14] = strengthVertex;
        triangles[15] = 0;
        triangles[16] = strengthVertex;
        triangles[17] = intelligenceVertex;

        // Vertices are assigned before triangles so that indices 1 to 6 are already in range when
        // the triangles are set.
        statRadarMesh.vertices = vertices;
        statRadarMesh.uv = uv;
        statRadarMesh.triangles = triangles;

        // Hands the rebuilt mesh to the renderer so the canvas draws the new shape.
        statMeshRenderer.SetMesh(statRadarMesh);
    }

}
