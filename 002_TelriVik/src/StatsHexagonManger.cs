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

    /// <summary>
    /// Must run before UpdateGraphStats, which writes into these arrays and this mesh.
    /// </summary>
    public void InitializeStatMesh()
    {
        angleIncrement = 60f;
        statRadarMesh = new Mesh();
        // Seven vertices: the centre at index 0 plus one tip for each of the six stats. Eighteen
        // indices make six triangles.
        vertices = new Vector3[7];
        vertices[0] = Vector3.zero;
        // UVs are left at zero and never changed.
        uv = new Vector2[7];
        triangles = new int[18];

        statMeshRenderer.SetMaterial(statRadarMaterial, null);
    }

    private float GetNormalizedStat(int raiderStat)
    {
        // Square-root scaling makes low stats stand out more. For example, 25 of a maximum 100
        // gives 0.5, and a stat equal to the maximum gives 1. CalcStatMaximum must run first, or
        // maxStat is 0.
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

        // The top gear stat plus raiderStats. For example, best gear stat 40 plus 60 gives a
        // maximum of 100.
        maxStat = statValues.Values.Max() + raiderStats;
    }

    public void UpdateGraphStats(Stats raiderTotalStats)
    {
        float radarSize = 125;
        int v1 = 0 + 1;
        int v2 = 1 + 1;
        int v3 = 2 + 1;
        int v4 = 3 + 1;
        int v5 = 4 + 1;
        int v6 = 5 + 1;

        // Axis k points -60·k degrees from up, so tips go clockwise: intelligence at the top, then
        // agility, wisdom, luck, charm, and strength at 60° left of up. Full scale is 125 units.
        UnityEngine.Vector3 stength = Quaternion.Euler(0, 0, -angleIncrement * (v6 - 1)) * Vector3.up * (radarSize * GetNormalizedStat(raiderTotalStats.strength));
        UnityEngine.Vector3 intelligence = Quaternion.Euler(0, 0, -angleIncrement * (v1 - 1)) * Vector3.up * (radarSize * GetNormalizedStat(raiderTotalStats.intelligence));
        UnityEngine.Vector3 agility = Quaternion.Euler(0, 0, -angleIncrement * (v2 - 1)) * Vector3.up * (radarSize * GetNormalizedStat(raiderTotalStats.agility));
        UnityEngine.Vector3 wisdom = Quaternion.Euler(0, 0, -angleIncrement * (v3 - 1)) * Vector3.up * (radarSize * GetNormalizedStat(raiderTotalStats.wisdom));
        UnityEngine.Vector3 luck = Quaternion.Euler(0, 0, -angleIncrement * (v4 - 1)) * Vector3.up * (radarSize * GetNormalizedStat(raiderTotalStats.luck));
        UnityEngine.Vector3 charm = Quaternion.Euler(0, 0, -angleIncrement * (v5 - 1)) * Vector3.up * (radarSize * GetNormalizedStat(raiderTotalStats.charm));

        vertices[6] = stength;
        vertices[1] = intelligence;
        vertices[2] = agility;
        vertices[3] = wisdom;
        vertices[4] = luck;
        vertices[5] = charm;

        // A fan of six triangles around centre vertex 0. The last one wraps from vertex 6 back to
        // 1 to close the hexagon.
        triangles[0] = 0;
        triangles[1] = v1;
        triangles[2] = v2;
        triangles[3] = 0;
        triangles[4] = v2;
        triangles[5] = v3;
        triangles[6] = 0;
        triangles[7] = v3;
        triangles[8] = v4;
        triangles[9] = 0;
        triangles[10] = v4;
        triangles[11] = v5;
        triangles[12] = 0;
        triangles[13] = v5;
        triangles[14] = v6;
        triangles[15] = 0;
        triangles[16] = v6;
        triangles[17] = v1;

        statRadarMesh.vertices = vertices;
        statRadarMesh.uv = uv;
        statRadarMesh.triangles = triangles;

        statMeshRenderer.SetMesh(statRadarMesh);
    }

}
