/*
 * Holds the token response fields: identity, ID and refresh tokens, and expiresIn as a float.
 */
using UnityEngine;

public class UserToken
{
    public string kind, localId, email, displayName, idToken;
    public bool registered;
    public string refreshToken;
    public float expiresIn;
}
