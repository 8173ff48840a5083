/*
 * Extends ResultsInfoHandler with text fields for max floor, killed-by, boss HP and points.
 */
using TMPro;
using UnityEngine;

public class EndlessResultsInfoHandler : ResultsInfoHandler
{
    [SerializeField] public TMP_Text _maxFloor;
    [SerializeField] public TMP_Text _killedBy;
    [SerializeField] public TMP_Text _bossHP;
    [SerializeField] public TMP_Text _points;
}
