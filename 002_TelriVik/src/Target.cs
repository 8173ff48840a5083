/*
 * Describes a primary target's type and scope, plus a secondary target with the same two fields.
 */
using TelriVik.Data;
using Newtonsoft.Json;
using UnityEngine;

public class PrimaryTargetTypeAndScope
{
    public readonly string type, scope;
    public readonly TargetTypeAndScope secondaryTarget;
}

public class TargetTypeAndScope
{
    public readonly string type, scope;
}
