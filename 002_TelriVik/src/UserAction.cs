/*
 * Empty class with only a parameterless constructor, so it carries no data.
 */
using UnityEngine;

public class UserAction
{
    public UserAction() { }
}
